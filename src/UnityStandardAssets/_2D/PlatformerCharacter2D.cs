/*
 * Drives a 2D runner character through a small state machine. The MonoBehaviour owns one instance
 * each of the idle, move, exit-portal, fall-out and hub-portal states, forwards FixedUpdate to
 * whichever state is current, and switches states only through ChangeState, so every Exit runs
 * before the next Enter. Awake picks the starting state from the menu flag, the first hub visit
 * and the scene's chapter. Gameplay callbacks such as deaths, portals, gravity switches and
 * balloons go to the move state, which holds the Rigidbody2D, speed and layer data. A death fires
 * the rewind event two seconds later, and OnRewind restores the snapshot recorded in OnMoveStart
 * and returns to idle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using Zenrovan;
using Zenrovan.AnalyticData;
using Zenrovan.Audio;
using Zenrovan.Events;
using Zenrovan.Recording;
using Zenrovan.SceneUtility;

namespace UnityStandardAssets._2D
{
    public class PlatformerCharacter2D : MonoBehaviour, IStartMoveButtonHandler
    {
        /// <summary>
        /// Radius of the overlap circle while idle. The move state shrinks it to the default 0.15
        /// while running.
        /// </summary>
        private const float IdleOverlappingColliderRadius = 0.45f;
        private const float defaultOverlapingColliderRadius = 0.15f;

        [SerializeField]
        private bool isMenuCharacter;
        [SerializeField]
        private GameObject tapControlObject;
        [SerializeField]
        private GameObject frontCharacter;
        [SerializeField]
        private Renderer frontCharacterRenderer;
        [SerializeField]
        private Renderer sideCharacterRenderer;
        [SerializeField]
        private RuntimeAnimatorController inverseSideController;
        [SerializeField]
        private RuntimeAnimatorController inverseFrontController;
        [SerializeField]
        private RuntimeAnimatorController sideController;
        [SerializeField]
        private RuntimeAnimatorController frontController;
        [SerializeField]
        private ParticleSystem inverseGlowEffect;
        [SerializeField]
        private CircleCollider2D overlapingCollider;
        [SerializeField]
        private CustomAnalytics deathAnalytics;

        [SerializeField]
        private GlobalEvent moveEvent;
        [SerializeField]
        private GlobalEvent moveStartEvent;
        [SerializeField]
        private GlobalEvent rewindEvent;

        [SerializeField]
        private SceneControls sceneControls;

        [SerializeField]
        private Zenrovan.Audio.AudioPlayer audioPlayer;
        [SerializeField]
        private AudioCollection fallAudio;

        public AudioClip PlayMusic
        {
            get; set;
        }

        public bool IsMenuCharacter
        {
            get
            {
                return isMenuCharacter;
            }
        }
        public GameObject FrontCharacter
        {
            get
            {
                return frontCharacter;
            }
        }
        public Renderer FrontCharacterRenderer
        {
            get
            {
                return frontCharacterRenderer;
            }
        }
        public Renderer SideCharacterRenderer
        {
            get
            {
                return sideCharacterRenderer;
            }
        }

        private ComponentSnapshot componentSnapshot;

        private BaseCharacterState currentState;
        [SerializeField]
        private CharacterIdleState characterIdleState;
        [SerializeField]
        private CharacterMoveState characterMoveState;
        [SerializeField]
        private CharacterExitPortalState characterExitPortalState;
        [SerializeField]
        private CharacterFallOutState characterFallOutState;
        [SerializeField]
        private CharacterEnterHubPortalState characterEnterHubPortalState;

        /// <summary>
        /// Number of gravity switches needed before the portal achievement is reported. Every
        /// switch from the fifteenth on reports it again, until OnRewind clears warpCount.
        /// </summary>
        private const int warpCountRequired = 15;
        /// <summary>
        /// Static, so deaths of every character instance add to one count. If a good and an inverse
        /// character both die before a rewind, the count reaches 2 and the double wipe-out
        /// achievement is reported. Awake and OnRewind reset it.
        /// </summary>
        private static int wipeCount = 0;
        private int warpCount;

        private void Awake()
        {
            // Clears the static count left over from an earlier scene load.
            wipeCount = 0;

            componentSnapshot = GetComponent<ComponentSnapshot>();

            overlapingCollider = GetComponent<CircleCollider2D>();

            frontCharacterRenderer = frontCharacter.GetComponent<Renderer>();
            // Both sprites start hidden; the first state's Enter, or its delayed coroutine,
            // decides which one is shown.
            sideCharacterRenderer.enabled = false;
            frontCharacterRenderer.enabled = false;

            Animator sideAnimator = sideCharacterRenderer.GetComponent<Animator>();
            Animator frontAnimator = frontCharacter.GetComponent<Animator>();

            // Characters tagged "Player Good" keep the serialized controllers and lose the glow.
            // Any other tag gets the inverse animator controllers and keeps the glow active.
            if (gameObject.CompareTag("Player Good"))
            {
                inverseGlowEffect.gameObject.SetActive(false);
            }
            else
            {
                sideAnimator.runtimeAnimatorController = inverseSideController;
                frontAnimator.runtimeAnimatorController = inverseFrontController;
            }

            characterIdleState.Initialize(this, frontAnimator);
            characterMoveState.Initialize(this, sideAnimator);
            characterExitPortalState.Initialize(this, sideAnimator);
            // Only the menu character initializes the fall-out and hub-portal states. It starts
            // idle on the first hub visit and with the fall-out animation otherwise.
            if (isMenuCharacter)
            {
                characterFallOutState.Initialize(this, frontAnimator);
                characterEnterHubPortalState.Initialize(this, frontAnimator);
                if (FirstTimeInHubController.IsFirstTimeInHub())
                {
                    currentState = characterIdleState;
                }
                else
                {
                    currentState = characterFallOutState;
                }

            }
            else if (sceneControls == null || sceneControls.GetSceneProperty<int>(sceneControls.CurrentScene, "Chapter") != 0)
            {
                // Without scene controls, or in any scene whose Chapter property is not 0, the
                // character starts by leaving a portal; chapter 0 scenes start idle.
                currentState = characterExitPortalState;
            }
            else
            {
                currentState = characterIdleState;
            }


            // Enter is called directly here because there is no previous state to exit.
            currentState.Enter();

            SetXboxLivePresence();
        }

        void SetXboxLivePresence()
        {
        }

        public void OnExitPortal()
        {
            ChangeState(characterIdleState);
        }

        private void FixedUpdate()
        {
            currentState.FixedUpdate();
        }

        public void MoveToTag(string tag)
        {
            // If no object carries the tag, FindWithTag returns null and the property access
            // throws.
            transform.position = GameObject.FindWithTag(tag).transform.position;
        }

        public void Reverse()
        {
            characterMoveState.Reverse();
        }

        public void Warping()
        {
            characterMoveState.Warping();
        }

        public void WarpingOff()
        {
            characterMoveState.WarpingOff();
        }

        public void SwitchDimension()
        {
            warpCount++;
            if (warpCount >= warpCountRequired)
            {
                Social.ReportProgress(SocialPlatformManager.AchievementID.ACH_PORTAL_BUDDIES.ToString(), 100.0d, null);
            }
            // The move state inverts gravity and mirrors the sprite vertically.
            characterMoveState.SwitchDimension();
        }

        public void InvokeRewindEventNow()
        {
            rewindEvent.InvokeGlobal();
        }

        /// <summary>
        /// Shared by every death path in the move state: it counts the death, fades the music and
        /// schedules the rewind event for two seconds later.
        /// </summary>
        public void Death()
        {
            deathAnalytics.Increment(1);
            StopMusic();

            rewindEvent.InvokeGlobalAfter(2f);
        }

        public void Reset()
        {
            // Turning the glow object off and on restarts its particles after Portal or a fall
            // death stopped them.
            if (!gameObject.CompareTag("Player Good"))
            {
                inverseGlowEffect.gameObject.SetActive(false);
                inverseGlowEffect.gameObject.SetActive(true);

            }
            tapControlObject.SetActive(true);
            // When the character was moving, returning to idle makes the move state's Exit restore
            // physics, layers and speed.
            ChangeState(characterIdleState);
        }

        public void Portal()
        {
            characterMoveState.Portal();
            inverseGlowEffect.Stop();
        }

        public void PortalPrewarm()
        {
            characterMoveState.PortalPrewarm();
        }

        public void LastPortalPrewarm()
        {
            characterMoveState.LastPortalPrewarm();
        }

        public void ProloguePortalPrewarm()
        {
            characterMoveState.ProloguePortalPrewarm();
        }

        public void BalloonSlowdown()
        {
            characterMoveState.BalloonSlowdown();
        }

        /// <summary>
        /// Mirrors the character without touching the move state's isFacingRight, so the next
        /// FixedUpdate does not flip it back.
        /// </summary>
        public void CatchBalloonReverse()
        {
            Vector3 scale = transform.localScale;
            scale.x *= -1;
            transform.localScale = scale;
        }

        public void TryMove()
        {
            characterIdleState.TryMove(moveEvent, moveStartEvent);
        }

        public void OnWaitingAnimationComplete()
        {
            characterIdleState.OnWaitingAnimationComplete();
        }

        public void FadeInMusic()
        {
            // The string hash is a fixed id for the music track, so FadeOutMusic and StopMusic
            // address the clip started here.
            audioPlayer.FadeAudio(PlayMusic, 0f, 1f, Zenrovan.Audio.AudioPlayer.AudioSpace.LOCAL, "Music".GetHashCode());
        }

        public void FadeOutMusic()
        {
            audioPlayer.FadeAudio("Music".GetHashCode(), 0f);
        }

        public void StopMusic()
        {
            audioPlayer.FadeAudio("Music".GetHashCode(), 0f);
        }

        public void SetMoveCharacterColliderRadius()
        {
            overlapingCollider.radius = defaultOverlapingColliderRadius;
        }

        public void SetIdleCharacterColliderRadius()
        {
            overlapingCollider.radius = IdleOverlappingColliderRadius;
        }

        public void Go()
        {
            ChangeState(characterMoveState);
        }

        public void Stop()
        {
            ChangeState(characterIdleState);
        }

        public void OnMove()
        {
            tapControlObject.SetActive(false);
        }

        public void OnMoveStart()
        {
            // Records the component snapshot before the run starts, so a later rewind restores the
            // state at the start of this attempt.
            componentSnapshot.Record();
            Go();
        }

        public void OnLevelFinished()
        {
            StopMusic();
        }

        public void OnVineDeath()
        {
            DoubleWipeOutCheck();
            characterMoveState.OnVineDeath();
            Social.ReportProgress(SocialPlatformManager.AchievementID.ACH_STRANGLED.ToString(), 100.0d, null);

        }
        public void OnSquashDeath()
        {
            DoubleWipeOutCheck();
            characterMoveState.OnSquashDeath();
        }

        public void OnFallDeath(float force)
        {
            DoubleWipeOutCheck();
            inverseGlowEffect.Stop();

            characterMoveState.OnFallDeath(force);
            Social.ReportProgress(SocialPlatformManager.AchievementID.ACH_DEATH_BY_GRAVITY.ToString(), 100.0d, null);
        }

        public void OnWrongPortalDeath()
        {
            DoubleWipeOutCheck();
            characterMoveState.OnWrongPortalDeath();
        }

        private void DoubleWipeOutCheck()
        {
            wipeCount++;
            if (wipeCount >= 2)
            {
                Social.ReportProgress(SocialPlatformManager.AchievementID.ACH_DOUBLE_WIPE_OUT.ToString(), 100.0d, null);
            }
        }

        public void OnRewind()
        {
            // Clears both achievement counters, restores the recorded snapshot, then calls Reset,
            // which returns to idle.
            warpCount = 0;
            wipeCount = 0;
            StopMusic();
            componentSnapshot.Rewind();
            Reset();
        }

        public void OnStartMoveButton(BaseEventData eventData)
        {
            // Turns the start-move button into a synthetic click on the tap control object, so
            // both inputs go through the same click handler.
            PointerEventData pointerEventData = new PointerEventData(EventSystem.current);
            ExecuteEvents.Execute(tapControlObject, pointerEventData, ExecuteEvents.pointerClickHandler);
        }

        public void OnEnterHubPortal()
        {
            ChangeState(characterEnterHubPortalState);
        }

        public void OnFallout()
        {
            ChangeState(characterFallOutState);
        }

        public void OnHubChangeChapter(int chapter)
        {
            // Does nothing until LevelUnlocker reports level 40 or more. After that, chapter 4
            // switches to the inverse controllers with glow, and every other chapter switches to
            // the normal ones.
            int unlockedLevel = LevelUnlocker.GetUnlockedLevel();
            if (unlockedLevel < 40)
            {
                return;
            }

            Animator sideAnimator = SideCharacterRenderer.GetComponent<Animator>();
            Animator frontAnimator = FrontCharacter.GetComponent<Animator>();

            if (chapter == 4)
            {
                sideAnimator.runtimeAnimatorController = inverseSideController;
                frontAnimator.runtimeAnimatorController = inverseFrontController;
                inverseGlowEffect.gameObject.SetActive(true);
            }
            else
            {
                sideAnimator.runtimeAnimatorController = sideController;
                frontAnimator.runtimeAnimatorController = frontController;
                inverseGlowEffect.gameObject.SetActive(false);
            }

        }

        private void ChangeState(BaseCharacterState state)
        {
            // Re-entering the current state is ignored, so repeated Go or Stop calls do not rerun
            // Enter or Exit side effects such as the move state's Reset.
            if (currentState != state)
            {
                currentState.Exit();
                currentState = state;
                currentState.Enter();
            }
        }
    }

    /// <summary>
    /// States have no MonoBehaviour of their own. Initialize gives each one the controller, which
    /// also runs its coroutines, and the animator it drives. The default FixedUpdate, Enter and
    /// Exit do nothing.
    /// </summary>
    public abstract class BaseCharacterState
    {
        protected PlatformerCharacter2D characterController;
        protected Animator stateAnimator;

        public virtual void Initialize(PlatformerCharacter2D characterController, Animator stateAnimator)
        {
            this.characterController = characterController;
            this.stateAnimator = stateAnimator;
        }

        public virtual void FixedUpdate()
        {
        }

        public virtual void Enter()
        {
        }

        public virtual void Exit()
        {
        }
    }

    /// <summary>
    /// Shows the front sprite with the larger overlap radius, and holds back the start of a run
    /// until the waiting animation has ended and the blocks are stable.
    /// </summary>
    [System.Serializable]
    public class CharacterIdleState : BaseCharacterState
    {
        private bool isWaiting;

        public override void Enter()
        {
            characterController.SideCharacterRenderer.enabled = false;
            characterController.FrontCharacterRenderer.enabled = true;

            characterController.SetIdleCharacterColliderRadius();
        }

        public override void Exit()
        {
            
        }

        public void TryMove(GlobalEvent moveEvent, GlobalEvent moveStartEvent)
        {
            // The menu character only raises moveEvent. The game character also starts the wait
            // coroutine and fades the music in.
            if (characterController.IsMenuCharacter)
            {
                moveEvent.InvokeGlobal();
            }
            else
            {
                moveEvent.InvokeGlobal();

                characterController.StopCoroutine(WaitForAllBlocksStable(moveStartEvent));
                characterController.StartCoroutine(WaitForAllBlocksStable(moveStartEvent));

                characterController.FadeInMusic();
            }
        }

        /// <summary>
        /// Runs once per frame until BlockController.AllBlocksStable is true and
        /// OnWaitingAnimationComplete has cleared isWaiting. The Waiting trigger is set only while
        /// isWaiting is false, so a wait already in progress is not restarted. The do-while means
        /// at least one frame always passes before moveStartEvent fires.
        /// </summary>
        private IEnumerator WaitForAllBlocksStable(GlobalEvent moveStartEvent)
        {
            do
            {
                if (!isWaiting)
                {
                    isWaiting = true;
                    stateAnimator.SetTrigger("Waiting");
                }

                yield return null;
            }
            while (!BlockController.AllBlocksStable || isWaiting);

            moveStartEvent.InvokeGlobal();
        }

        public void OnWaitingAnimationComplete()
        {
            isWaiting = false;
        }
    }

    /// <summary>
    /// Hides the side sprite for one second, then shows it and triggers ExitingPortal. The
    /// controller's OnExitPortal later returns to idle.
    /// </summary>
    [System.Serializable]
    public class CharacterExitPortalState : BaseCharacterState
    {
        public override void Enter()
        {
            characterController.SideCharacterRenderer.enabled = false;

            characterController.StartCoroutine(DelayExitPortal());
        }

        public override void Exit()
        {
            
        }

        private IEnumerator DelayExitPortal()
        {
            yield return new WaitForSeconds(1f);

            characterController.SideCharacterRenderer.enabled = true;

            stateAnimator.SetTrigger("ExitingPortal");
        }

    }

    /// <summary>
    /// Hides both sprites for 0.8 seconds, then shows the front sprite and triggers FallOut.
    /// </summary>
    [System.Serializable]
    public class CharacterFallOutState : BaseCharacterState
    {
        public override void Enter()
        {
            characterController.SideCharacterRenderer.enabled = false;
            characterController.FrontCharacterRenderer.enabled = false;

            characterController.StartCoroutine(DelayFallOut());
        }

        public override void Exit()
        {
            
        }

        private IEnumerator DelayFallOut()
        {
            yield return new WaitForSeconds(0.8f);

            characterController.FrontCharacterRenderer.enabled = true;

            stateAnimator.SetTrigger("FallOut");
        }

    }

    /// <summary>
    /// Shows the front sprite and triggers EnterHubPortal after 0.1 seconds.
    /// </summary>
    [System.Serializable]
    public class CharacterEnterHubPortalState : BaseCharacterState
    {
        public override void Enter()
        {
            characterController.SideCharacterRenderer.enabled = false;
            characterController.FrontCharacterRenderer.enabled = true;

            characterController.StartCoroutine(DelayEnterPortal());
        }

        public override void Exit()
        {

        }

        private IEnumerator DelayEnterPortal()
        {
            yield return new WaitForSeconds(0.1f);

            stateAnimator.SetTrigger("EnterHubPortal");
        }

    }

    /// <summary>
    /// Runs the character at a set horizontal speed while physics handles vertical motion. It
    /// detects leaving the ground and handles every death, slowdown and gravity switch. Outside the
    /// menu, Exit makes the body kinematic and calls Reset, so each run starts from the same
    /// layers, speed and facing.
    /// </summary>
    [System.Serializable]
    public class CharacterMoveState : BaseCharacterState
    {
        private const float GroundedRadius = .4f;
        private const float CeilingRadius = .01f;

        [SerializeField]
        private LayerMask whatIsGround;
        [SerializeField]
        private Transform groundCheck;
        [SerializeField]
        private GameObject reverseTrigger;
        [SerializeField]
        private GameObject colliderObject;
        [SerializeField]
        private ParticleSystem[] runningEffects;
        [SerializeField]
        private ParticleSystem dirtEffect;
        [SerializeField]
        private Transform[] fallDeathEffects;
        [SerializeField]
        private GameObject deathVineObject;
        /// <summary>
        /// Layer given to the character and its collider object once it leaves the ground. Reset
        /// restores the layers saved in Initialize.
        /// </summary>
        [SerializeField]
        private int fallingLayer;

        private int normalLayer;
        private int colliderObjectNormalLayer;
        private Rigidbody2D rbody2D;
        private float movement;
        [SerializeField]
        private float maxSpeed = 4f;
        private bool isFacingRight = true;
        private bool isGrounded;
        private bool isFalling;
        private float positionStayTimer;
        [SerializeField]
        private float positionTimeout = 3f;
        private static readonly Vector3 positionCheckBuffer = new Vector3(1f, 1f , 1f);
        private Vector3 lastPosition;

        /// <summary>
        /// Speed restored after a slowdown or freeze. Each slowdown path overwrites it with the
        /// current maxSpeed when it begins.
        /// </summary>
        private float defaultSpeed;
        private Coroutine portalEffect;

        public override void Initialize(PlatformerCharacter2D characterController, Animator stateAnimator)
        {
            base.Initialize(characterController, stateAnimator);

            rbody2D = characterController.GetComponent<Rigidbody2D>();

            ParticleSystem.MainModule dirtMain = dirtEffect.main;
            // Sets the dirt gravity to the sign of the body's gravity, so the dirt falls the same
            // way as the character. For example, a gravityScale of -2 gives -1.
            dirtMain.gravityModifier = rbody2D.gravityScale / Mathf.Abs(rbody2D.gravityScale);
            normalLayer = characterController.gameObject.layer;
            colliderObjectNormalLayer = colliderObject.layer;

            // Remembers the inspector speed so Portal and Reset can restore it.
            defaultSpeed = maxSpeed;
        }

        public override void Enter()
        {
            characterController.FrontCharacterRenderer.enabled = false;
            characterController.SideCharacterRenderer.enabled = true;
            // Movement is always 1 on entry, so every run starts to the right; Reverse negates it.
            movement = 1f;

            ToggleRunningEffects(true);
            characterController.SetMoveCharacterColliderRadius();

            if (!characterController.IsMenuCharacter)
            {
                rbody2D.isKinematic = false;
                colliderObject.SetActive(true);
            }
        }

        public override void Exit()
        {
            movement = 0;
            stateAnimator.SetFloat("Speed", 0f);
            // Keeps the vertical velocity, so an airborne character keeps falling while horizontal
            // motion stops.
            rbody2D.velocity = new Vector2(0f, rbody2D.velocity.y);

            ToggleRunningEffects(false);
            
            if (!characterController.IsMenuCharacter)
            {
                rbody2D.isKinematic = true;
                colliderObject.SetActive(false);
                Reset();
            }
        }

        public override void FixedUpdate()
        {
            // Once the character is falling, the ground check is skipped. isGrounded then stays
            // false and the animator's Ground flag keeps its last value until Reset clears
            // isFalling.
            isGrounded = false;

            if (!isFalling)
            {
                // The player is grounded if a circlecast to the groundcheck position hits anything designated as ground
                // This can be done using layers instead but Sample Assets will not overwrite your project settings.
                Collider2D[] colliders = Physics2D.OverlapCircleAll(groundCheck.position, GroundedRadius, whatIsGround);
                for (int i = 0; i < colliders.Length; i++)
                {
                    // Neither the character's own object nor trigger colliders count as ground.
                    if (colliders[i].gameObject != characterController.gameObject && !colliders[i].isTrigger)
                    {
                        isGrounded = true;
                    }
                }
                stateAnimator.SetBool("Ground", isGrounded);

                // A single physics step without ground switches to falling mode, and only Reset
                // leaves it.
                if (!isGrounded)
                {
                    EnableFallingMode();
                }
            }


            // Set the vertical animation
            float vSpeed = rbody2D.velocity.y * Mathf.Clamp(rbody2D.gravityScale, -1f, 1f);
            // Gives the vertical speed relative to gravity. With gravityScale -1, an upward
            // velocity of 3 becomes -3, so the animator sees the same sign as under normal
            // gravity. Scales of magnitude below 1 also shrink the value.
            stateAnimator.SetFloat("vSpeed", vSpeed);

            stateAnimator.SetFloat("Speed", Mathf.Abs(movement));
            // Horizontal velocity is set every step; for example, movement 1 and maxSpeed 4 give 4
            // units per second. Physics keeps control of the vertical part.
            rbody2D.velocity = new Vector2(movement * maxSpeed, rbody2D.velocity.y);

            // If the input is moving the player right and the player is facing left...
            if (movement > 0 && !isFacingRight)
            {
                // ... flip the player.
                Flip();
            }
                // Otherwise if the input is moving the player left and the player is facing right...
            else if (movement < 0 && isFacingRight)
            {
                // ... flip the player.
                Flip();
            }

            CheckMovement();
        }

        private void CheckMovement()
        {
            // A stopped character never counts as stuck.
            if (movement == 0)
            {
                positionStayTimer = 0f;
                return;
            }

            // Small moves stay inside the box and keep the timer running. Leaving the box restarts
            // the timer and re-anchors lastPosition. This runs from FixedUpdate, so Time.deltaTime
            // is the fixed step here.
            if (characterController.transform.position.IsInRange(lastPosition - positionCheckBuffer, lastPosition + positionCheckBuffer))
            {
                positionStayTimer += Time.deltaTime;
                if (positionStayTimer > positionTimeout)
                {
                    // After more than positionTimeout seconds inside the box, the level is rewound
                    // and the stuck achievement is reported.
                    characterController.InvokeRewindEventNow();
                    Social.ReportProgress(SocialPlatformManager.AchievementID.ACH_STUCK.ToString(), 100.0d, null);
                }
            }
            else
            {
                positionStayTimer = 0f;
                lastPosition = characterController.transform.position;
            }
        }

        public void Reverse()
        {
            // Negating movement makes the next FixedUpdate flip the sprite to match. The whole
            // velocity is cleared, including its vertical part.
            movement = -movement;
            rbody2D.velocity = Vector3.zero;
        }


        private void Flip()
        {
            // Switch the way the player is labelled as facing.
            isFacingRight = !isFacingRight;

            // Multiply the player's x local scale by -1.
            Transform transform = characterController.transform;
            Vector3 theScale = transform.localScale;
            theScale.x *= -1;
            transform.localScale = theScale;
        }

        public void Warping()
        {
            // Toggles rather than sets, so two calls restore the original value.
            stateAnimator.SetBool("Warping", !stateAnimator.GetBool("Warping"));
        }

        public void WarpingOff()
        {
            stateAnimator.SetBool("Warping", false);
        }

        public void SwitchDimension()
        {
            // Gravity, the sprite's vertical scale and the dirt gravity are all inverted together,
            // so they keep pointing the same way.
            rbody2D.gravityScale *= -1;

            Transform transform = characterController.transform;
            transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y * -1, transform.localScale.z);

            ParticleSystem.MainModule dirtMain = dirtEffect.main;
            // Reads the constant mode, which Initialize set.
            dirtMain.gravityModifier = dirtMain.gravityModifier.constant * -1f;
        }

        public void EnableFallingMode()
        {
            // The menu character never enters falling mode.
            if (characterController.IsMenuCharacter)
            {
                return;
            }
            isFalling = true;
            colliderObject.layer = fallingLayer;
            characterController.gameObject.layer = fallingLayer;

            // The reverse trigger is disabled and the music is stopped once the character is
            // falling.
            reverseTrigger.SetActive(false);
            characterController.StopMusic();
        }

        private void ToggleRunningEffects(bool on)
        {
            for (int i = 0; i < runningEffects.Length; i++)
            {
                // An effect is played or stopped only when its emitting state differs, so repeated
                // calls do not restart particles.
                bool isPlaying = runningEffects[i].isEmitting;
                if (on && !isPlaying)
                {
                    runningEffects[i].Play();
                }
                else if (!on && isPlaying)
                {
                    runningEffects[i].Stop();
                }
            }

        }

        public void SlowMovement()
        {
            characterController.StartCoroutine(Slow(rbody2D));
        }

        /// <summary>
        /// Turns gravity off and, for 30 physics steps, pushes against the current velocity to damp
        /// the body.
        /// </summary>
        private IEnumerator Slow(Rigidbody2D rb)
        {
            rb.gravityScale = 0f;

            for (int i = 0; i < 30; i++)
            {
                yield return new WaitForFixedUpdate();
                rb.AddForce(-rb.velocity);
            }
        }

        /// <summary>
        /// Cancels any running slowdown and stops horizontal motion, restoring defaultSpeed and
        /// full animator speed.
        /// </summary>
        public void Portal()
        {
            if (portalEffect != null)
            {
                characterController.StopCoroutine(portalEffect);
            }
            movement = 0;
            maxSpeed = defaultSpeed;
            stateAnimator.speed = 1f;
        }

        public void ProloguePortalPrewarm()
        {
            stateAnimator.SetBool("EnteringProloguePortal", true);
            // Saves the current speed as defaultSpeed before zeroing it, so Portal or Reset can
            // put it back.
            defaultSpeed = maxSpeed;
            maxSpeed = 0;
            ToggleRunningEffects(false);
        }

        public void PortalPrewarm()
        {
            stateAnimator.SetBool("EnteringPortal", true);
            Slowdown(false, 4);
            ToggleRunningEffects(false);
        }

        public void LastPortalPrewarm()
        {
            stateAnimator.SetBool("EnteringPortal", true);
            ToggleRunningEffects(false);
            characterController.StartCoroutine(LastPortalSlowdown());
        }

        /// <summary>
        /// Freezes both animation and movement for 0.8 seconds, then resumes them and starts the
        /// four-step slowdown.
        /// </summary>
        private IEnumerator LastPortalSlowdown()
        {
            defaultSpeed = maxSpeed;
            stateAnimator.speed = 0f;
            maxSpeed = 0f;
            yield return new WaitForSeconds(0.8f);
            stateAnimator.speed = 1f;
            maxSpeed = defaultSpeed;

            Slowdown(false, 4);
        }

        public void BalloonSlowdown()
        {
            stateAnimator.SetBool("CatchingBalloon", true);
            Slowdown(false, 5);
            ToggleRunningEffects(false);
        }

        private void Slowdown(bool slowAnimation, int animFrames)
        {
            portalEffect = characterController.StartCoroutine(PortalSlowdown(slowAnimation, animFrames));
        }

        /// <summary>
        /// Splits the speed into animFrames equal steps 0.05 seconds apart. For example, speed 4
        /// over 4 steps gives 3, 2, 1 and 0 over 0.2 seconds. After a further 0.25 seconds, full
        /// speed and animator speed return. The animator is slowed the same way only when
        /// slowAnimation is true.
        /// </summary>
        private IEnumerator PortalSlowdown(bool slowAnimation, int animFrames)
        {
            // The speed captured here is the one restored at the end.
            defaultSpeed = maxSpeed;
            float animDecrement = stateAnimator.speed / animFrames;
            float speedDecrement = defaultSpeed / animFrames;

            while (animFrames > 0)
            {
                maxSpeed -= speedDecrement;
                if (slowAnimation)
                {
                    stateAnimator.speed -= animDecrement;
                }
                animFrames--;
                yield return new WaitForSeconds(0.05f);
            }

            yield return new WaitForSeconds(0.25f);
            maxSpeed = defaultSpeed;
            stateAnimator.speed = 1f;
        }

        public void OnVineDeath()
        {
            // Death counts the death, stops the music and schedules the rewind. The rest freezes
            // the body and shows the vine; 0.4 seconds later the coroutine plays VineDeath and
            // halts all motion.
            characterController.Death();

            ToggleRunningEffects(false);
            SlowMovement();
            rbody2D.isKinematic = true;
            colliderObject.SetActive(false);
            deathVineObject.SetActive(true);

            characterController.StartCoroutine(VineDeathDelay());
        }

        private IEnumerator VineDeathDelay()
        {
            yield return new WaitForSeconds(.4f);
            stateAnimator.SetBool("VineDeath", true);
            rbody2D.velocity = Vector2.zero;
            movement = 0;
        }

        public void OnWrongPortalDeath()
        {
            characterController.Death();

            ToggleRunningEffects(false);
            movement = 0;
            rbody2D.isKinematic = true;
            colliderObject.SetActive(false);
            // The character vanishes: both sprites are hidden and the body becomes kinematic with
            // its collider object off.
            characterController.FrontCharacterRenderer.enabled = false;
            characterController.SideCharacterRenderer.enabled = false;
        }

        public void OnSquashDeath()
        {
            characterController.Death();

            ToggleRunningEffects(false);

            stateAnimator.SetBool("SquashDeath", true);
            movement = 0;
            rbody2D.isKinematic = true;
            colliderObject.SetActive(false);
        }

        public void OnFallDeath(float force)
        {
            characterController.Death();

            ToggleRunningEffects(false);
            stateAnimator.SetBool("FallDeath", true);
            movement = 0;

            // Needs at least one fall-death effect; their shared parent is shown.
            fallDeathEffects[0].parent.gameObject.SetActive(true);
            characterController.SideCharacterRenderer.enabled = false;
            colliderObject.SetActive(false);
            Transform transform = characterController.transform;
            for (int i = 0; i < fallDeathEffects.Length; i++)
            {
                // Each effect's x scale is minus the sign of the character's x scale. For example,
                // a character facing right with scale 1 gives effects at -1.
                fallDeathEffects[i].localScale = new Vector3(transform.localScale.x / Mathf.Abs(transform.localScale.x) * -1, 1f, 1f);
            }
           
            // The force points along gravity. With gravityScale 1 and force 5 the velocity becomes
            // (0, -5); with gravityScale -1 it becomes (0, 5). Gravity is then turned off.
            rbody2D.velocity = new Vector2(0f, -force * rbody2D.gravityScale);
            rbody2D.gravityScale = 0f;

            characterController.StartCoroutine(FallDeathDelay());
        }

        /// <summary>
        /// Multiplies the velocity by 0.98 for 50 physics steps, which leaves about 0.36 of it; for
        /// example, 5 units per second slows to about 1.8.
        /// </summary>
        private IEnumerator FallDeathDelay()
        {
            int count = 50;
            while (count > 0)
            {
                count--;
                rbody2D.velocity *= 0.98f;
                yield return new WaitForFixedUpdate();
            }
        }

        public void Reset()
        {
            // Rebind returns animator parameters, such as the death and portal flags, to their
            // defaults. Toggling the side sprite object restarts it. The lines after restore
            // falling, facing, speed, layers and the objects changed by deaths.
            stateAnimator.Rebind();
            characterController.SideCharacterRenderer.gameObject.SetActive(false);
            characterController.SideCharacterRenderer.gameObject.SetActive(true);
            isFalling = false;
            isFacingRight = true;
            maxSpeed = defaultSpeed;
            colliderObject.layer = colliderObjectNormalLayer;
            characterController.gameObject.layer = normalLayer;
            reverseTrigger.SetActive(true);
            deathVineObject.SetActive(false);
            fallDeathEffects[0].parent.gameObject.SetActive(false);
        }

    }
}
