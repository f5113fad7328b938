/*
 * Loads real level scenes and drives the PlatformerCharacter2D and level objects through their
 * public handlers. Each test moves the runner onto fixed x positions where triggers lie, advances
 * with StandIn.Step and asserts on sprites, animator parameters, the Rigidbody2D, layers, audio
 * and reported achievements. Run brings a level from load to a running character, using the same
 * order of calls the start-button test checks. MoveTo teleports the runner so triggers at those
 * positions fire. Reports reads the achievement keys collected by the SignedOutPlatform held in
 * Social.Active, so tests compare both which achievements were sent and in what order.
 */
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;
using UnityStandardAssets._2D;
using Xunit;
using Zenrovan;
using Zenrovan.Audio;

namespace Game.Tests
{
    /// <summary>The character and the level's objects as a level holds them (04).</summary>
    public class CharacterTests : EngineTest
    {
        /// <summary>
        /// The key under which these tests look music up in AudioManager; the slide sound below is
        /// keyed the same way by its own name.
        /// </summary>
        private static readonly int MusicKey = "Music".GetHashCode();
        /// <summary>
        /// The cast fails if Social.Active is any other platform type; keys come back in report
        /// order, with repeats kept.
        /// </summary>
        private static string[] Reports() { return ((SignedOutPlatform)Social.Active).Reports.Select(r => r.Key).ToArray(); }
        /// <summary>
        /// Finds the character anew on each call, so the helpers keep working after a Load replaces
        /// the scene.
        /// </summary>
        private static PlatformerCharacter2D Runner() { return Object.FindObjectOfType<PlatformerCharacter2D>(); }
        /// <summary>
        /// Transform.Find looks a child up by name; a missing child ends in a
        /// NullReferenceException here.
        /// </summary>
        private static GameObject Part(string name) { return Runner().transform.Find(name).gameObject; }
        private static Animator Side() { return Part("Side").GetComponent<Animator>(); }
        private static Renderer Sprite(string name) { return Part(name).GetComponent<Renderer>(); }
        private static Rigidbody2D Body() { return Runner().GetComponent<Rigidbody2D>(); }

        /// <summary>Loads a level, lets the character leave its portal and presses the start button until the run starts.</summary>
        private static PlatformerCharacter2D Run(string level = "C1Level1")
        {
            Load(level);
            // The first test shows the side sprite on by step 62, so 70 steps leave time for the
            // portal exit to start.
            StandIn.Step(70);
            // Portal exit, start press, two steps, end of the waiting animation, then two more
            // steps.
            Runner().OnExitPortal();
            Runner().OnStartMoveButton(null);
            StandIn.Step(2);
            Runner().OnWaitingAnimationComplete();
            StandIn.Step(2);
            return Runner();
        }

        /// <summary>Moves the character to x on the ground line and runs a fixed step or two so triggers see it.</summary>
        private static void MoveTo(float x, float y = 0f)
        {
            // Sets the position directly, leaving the velocity as it was.
            Runner().transform.position = new Vector3(x, y, 0f);
            StandIn.Step(2);
        }

        [Fact]
        public void TheCharacterLeavesItsPortalInALevelAndStandsIdleInThePrologue()
        {
            Load("C1Level1");
            // Both sprites are hidden at load; after 62 steps the side sprite shows the portal
            // exit, and the front sprite shows only after OnExitPortal.
            Assert.False(Sprite("Side").enabled);
            Assert.False(Sprite("Front").enabled);
            StandIn.Step(62);
            Assert.True(Sprite("Side").enabled);
            Assert.True(Side().GetBool("ExitingPortal"));
            Runner().OnExitPortal();
            Assert.True(Sprite("Front").enabled);
            // The standing radius is 0.45; once running it is 0.15, as the next test checks.
            Assert.Equal(0.45f, Runner().GetComponent<CircleCollider2D>().radius);
            // In the prologue the front sprite shows straight away, with the glow child off.
            Load("PrologueLevel");
            Assert.True(Sprite("Front").enabled);
            Assert.False(Part("Glow").activeSelf);
        }

        [Fact]
        public void TheStartButtonWaitsForTheWaitingAnimationThenRunsWithMusic()
        {
            Load("C1Level1");
            StandIn.Step(70);
            Runner().OnExitPortal();
            Runner().OnStartMoveButton(null);
            // GameObject.Find gives null for a removed or inactive object, and a null object
            // converts to false, so the start press has taken TapControl away at once.
            Assert.False(GameObject.Find("TapControl"));
            StandIn.Step(10);
            Assert.True(Part("Front").GetComponent<Animator>().GetBool("Waiting"));
            Assert.False(Sprite("Side").enabled);
            // Music starts on the press, while the waiting animation is still running.
            Assert.True(AudioManager.Instance.IsPlaying(MusicKey));
            Assert.Equal(GameScenes.Music, AudioManager.Instance.GetAudioSource(MusicKey).clip);
            // Only the end of the waiting animation starts the run: side sprite shown, body
            // dynamic, collider child on, radius down to 0.15 and a speed of 4 to the right.
            Runner().OnWaitingAnimationComplete();
            StandIn.Step(2);
            Assert.True(Sprite("Side").enabled);
            Assert.False(Body().isKinematic);
            Assert.True(Part("Collider").activeSelf);
            Assert.Equal(0.15f, Runner().GetComponent<CircleCollider2D>().radius);
            Assert.True(Part("Running").GetComponent<ParticleSystem>().isEmitting);
            Assert.Equal(4f, Body().velocity.x);
            Assert.True(Side().GetBool("Ground"));
            Assert.Equal(1f, Side().GetFloat("Speed"));
        }

        [Fact]
        public void AStuckRunnerIsRewoundToItsStartAndIdle()
        {
            Run();
            // Left at x 0.5 for 190 steps, the runner is reported stuck and reset to the origin in
            // its idle state with TapControl back; the test that moves the runner every 60 steps
            // gets no such report.
            Runner().transform.position = new Vector3(0.5f, 0f, 0f);
            StandIn.Step(60 * 3 + 10);
            Assert.Contains("ACH_STUCK", Reports());
            Assert.Equal(Vector3.zero, Runner().transform.position);
            Assert.True(Body().isKinematic);
            Assert.False(Part("Collider").activeSelf);
            Assert.True(GameObject.Find("TapControl").activeSelf);
            Assert.True(Sprite("Front").enabled);
        }

        [Fact]
        public void LeavingTheGroundTurnsOnFallingModeUntilTheRewind()
        {
            Run();
            // Five units up leaves the ground: the runner and its collider child go to the falling
            // layer and the reverse trigger goes off, until the rewind event puts them back.
            MoveTo(0f, 5f);
            Assert.Equal(GameScenes.FallingLayer, Runner().gameObject.layer);
            Assert.Equal(GameScenes.FallingLayer, Part("Collider").layer);
            Assert.False(Part("ReverseTrigger").activeSelf);
            GameScenes.RewindEvent.InvokeGlobal();
            Assert.Equal(GameScenes.PlayerLayer, Runner().gameObject.layer);
            Assert.True(Part("ReverseTrigger").activeSelf);
        }

        [Fact]
        public void AFallDeathFlingsTheCharacterAndRewindsTwoSecondsLater()
        {
            Run();
            // The fall death sets a downward velocity of 4.9 with gravity at 0; after 60 steps the
            // fall has slowed to between 1.6 and 2.1.
            Runner().OnFallDeath(5f);
            Assert.Equal(new Vector2(0f, -4.9f), Body().velocity);
            Assert.Equal(0f, Body().gravityScale);
            Assert.True(Side().GetBool("FallDeath"));
            Assert.True(Part("FallDeathEffects").activeSelf);
            // The effects' first child is mirrored on x.
            Assert.Equal(-1f, Part("FallDeathEffects").transform.GetChild(0).localScale.x);
            StandIn.Step(60);
            Assert.InRange(Body().velocity.y, -2.1f, -1.6f);
            // Distinct lets the same achievement be reported more than once during the 60 steps,
            // but no other achievement.
            Assert.Equal(new[] { "ACH_DEATH_BY_GRAVITY" }, Reports().Distinct());
            Assert.False(AudioManager.Instance.IsPlaying(MusicKey));
            // 130 steps after the death the level is rewound: TapControl is back, the death state
            // cleared and gravity 1 again.
            StandIn.Step(70);
            Assert.True(GameObject.Find("TapControl").activeSelf);
            Assert.False(Side().GetBool("FallDeath"));
            Assert.False(Part("FallDeathEffects").activeSelf);
            Assert.Equal(1f, Body().gravityScale);
        }

        [Fact]
        public void EachDeathKindLeavesItsMarkAndTwoBeforeARewindAreADoubleWipeOut()
        {
            Run();
            // The vine death freezes the body at once, while its animator flag is on only by step
            // 30.
            Runner().OnVineDeath();
            Assert.True(Part("DeathVine").activeSelf);
            Assert.True(Body().isKinematic);
            StandIn.Step(30);
            Assert.True(Side().GetBool("VineDeath"));
            // A second death before any rewind adds ACH_DOUBLE_WIPE_OUT after the vine death's
            // ACH_STRANGLED.
            Runner().OnSquashDeath();
            Assert.True(Side().GetBool("SquashDeath"));
            Assert.Equal(new[] { "ACH_STRANGLED", "ACH_DOUBLE_WIPE_OUT" }, Reports());
            Runner().OnRewind();
            Run();
            // After a rewind and a fresh run, a single wrong-portal death hides both sprites and
            // adds no report, leaving the count at 2.
            Runner().OnWrongPortalDeath();
            Assert.False(Sprite("Side").enabled);
            Assert.False(Sprite("Front").enabled);
            Assert.Equal(2, Reports().Length);
        }

        [Fact]
        public void SwitchingGravityFlipsTheCharacterAndTheFifteenthSwitchReportsPortalBuddies()
        {
            Run();
            // Fourteen switches, an even number, bring gravity back to 1 without a report; the
            // fifteenth leaves it at -1 and reports once.
            for (int i = 0; i < 14; i++)
            {
                Runner().SwitchDimension();
            }
            Assert.Empty(Reports());
            Assert.Equal(1f, Body().gravityScale);
            Runner().SwitchDimension();
            Assert.Equal(new[] { "ACH_PORTAL_BUDDIES" }, Reports());
            Assert.Equal(-1f, Body().gravityScale);
            // The runner is turned upside down by a y scale of -1, and the dirt particles' gravity
            // is inverted too.
            Assert.Equal(-1f, Runner().transform.localScale.y);
            Assert.Equal(-1f, Part("Dirt").GetComponent<ParticleSystem>().main.gravityModifier.constant);
            // Reverse turns the runner left: velocity -4 and x scale -1 one step later.
            Runner().Reverse();
            StandIn.Step();
            Assert.Equal(-4f, Body().velocity.x);
            Assert.Equal(-1f, Runner().transform.localScale.x);
        }

        [Fact]
        public void APortalPrewarmSlowsTheRunToAStopThenRestoresTheSpeed()
        {
            Run();
            // The prewarm stops the running particles and slows the body to 0 within 15 steps,
            // then restores 4 within 20 more.
            Runner().PortalPrewarm();
            Assert.True(Side().GetBool("EnteringPortal"));
            Assert.False(Part("Running").GetComponent<ParticleSystem>().isEmitting);
            StandIn.Step(15);
            Assert.Equal(0f, Body().velocity.x, 3);
            StandIn.Step(20);
            Assert.Equal(4f, Body().velocity.x, 3);
            // The last prewarm freezes the side animator by step 30; Portal sets its speed back to
            // 1, and 60 steps later the body has stopped.
            Runner().LastPortalPrewarm();
            StandIn.Step(30);
            Assert.Equal(0f, Side().speed);
            Runner().Portal();
            Assert.Equal(1f, Side().speed);
            StandIn.Step(60);
            Assert.Equal(0f, Body().velocity.x);
        }

        [Fact]
        public void TheSkinFollowsTheChapterOnlyFromLevelFortyOn()
        {
            Load("PrologueLevel");
            Animator side = Side();
            RuntimeAnimatorController normal = side.runtimeAnimatorController;
            // With default progress the chapter-4 skin is not applied; after unlocking level 40
            // the same call swaps the side controller and shows the glow, and chapter 3 hides the
            // glow again.
            Runner().OnHubChangeChapter(4);
            Assert.Same(normal, side.runtimeAnimatorController);
            LevelUnlocker.SetUnlockedLevel(40);
            Runner().OnHubChangeChapter(4);
            Assert.NotSame(normal, side.runtimeAnimatorController);
            Assert.True(Part("Glow").activeSelf);
            Runner().OnHubChangeChapter(3);
            Assert.False(Part("Glow").activeSelf);
        }

        [Fact]
        public void CharacterSoundsPlayFromTheSideSprite()
        {
            Load("C1Level1");
            var sounds = Part("Side").GetComponent<PlatformerCharacterEvents>();
            StandIn.Step();
            // Footsteps play from an AudioSource under the side sprite, while the slide goes
            // through AudioManager and is gone within 150 steps of the stop call.
            sounds.PlayFootstepAudio();
            AudioSource step = Part("Side").GetComponentInChildren<AudioSource>();
            Assert.True(step.isPlaying);
            int slide = "CharacterSlide".GetHashCode();
            sounds.PlaySlideAudio();
            Assert.True(AudioManager.Instance.IsPlaying(slide));
            sounds.StopSlideAudio();
            StandIn.Step(150);
            Assert.False(AudioManager.Instance.IsPlaying(slide));
            // The events component forwards the portal exit, so the front sprite shows just as
            // with the character's own call.
            sounds.OnExitPortal();
            Assert.True(Sprite("Front").enabled);
        }

        [Fact]
        public void RunningThroughThePortalOpensTheMaskFacingTheCharacter()
        {
            Run();
            // At x 2.6 the right mask opens only after a delay of up to 15 steps; a later test
            // puts the character at x 4 and gets the left mask at once from the non-delayed call.
            MoveTo(2.6f);
            var portal = Object.FindObjectOfType<PortalController>();
            Assert.False(portal.maskRight.activeSelf);
            StandIn.Step(15);
            Assert.True(portal.maskRight.activeSelf);
            Assert.False(portal.maskLeft.activeSelf);
            portal.Reset();
            Assert.False(portal.maskRight.activeSelf);
        }

        [Fact]
        public void TheSpringFloorThrowsTheRunnerOnce()
        {
            Run();
            // At x 6 the spring gives upward velocity and, being set to trigger once, disables its
            // own collider; the test that clears triggerOnceOnly sees the collider stay enabled.
            MoveTo(6f);
            Assert.True(Body().velocity.y > 0f);
            Assert.False(GameObject.Find("SpringFloor").GetComponent<Collider2D>().enabled);
        }

        [Fact]
        public void LeavingTheFallingPlatformsTriggerDropsThePlatform()
        {
            Run();
            var trigger = GameObject.Find("FallingPlatformTrigger").GetComponent<FallingPlatformTrigger>();
            var seen = new List<string>();
            trigger.OnTriggerEntered.AddListener(c => seen.Add("enter"));
            trigger.OnTriggerExited.AddListener(c => seen.Add("exit"));
            // x 8 is inside the trigger and x 9.5 outside it; the platform gets a Rigidbody2D and
            // stops being static only on the exit, and the trigger switches itself off.
            MoveTo(8f);
            GameObject platform = GameObject.Find("FallingPlatform");
            Assert.Null(platform.GetComponent<Rigidbody2D>());
            MoveTo(9.5f);
            Assert.Equal(new[] { "enter", "exit" }, seen);
            Assert.NotNull(platform.GetComponent<Rigidbody2D>());
            Assert.False(platform.isStatic);
            Assert.False(trigger.gameObject.activeSelf);
        }

        [Fact]
        public void ReachingTheLevelsEndFinishesItAndOpensTheNext()
        {
            Run();
            // At x 12 the level end is reached; 140 steps later the next level is the active scene
            // and the unlocked level reads 9.
            MoveTo(12f);
            StandIn.Step(140);
            Assert.Equal("C1Level2", SceneManager.GetActiveScene().name);
            Assert.Equal(9, LevelUnlocker.GetUnlockedLevel());
        }

        [Fact]
        public void TheHubCharacterStandsOnTheFirstVisitFallsOutLaterAndEntersPortals()
        {
            // With the flag cleared, the hub character is a menu character standing with its front
            // sprite shown.
            FirstTimeInHubController.DeleteFirstTimeInHub(false);
            Load("Hub");
            Assert.True(Runner().IsMenuCharacter);
            Assert.True(Sprite("Front").enabled);
            // After saving FirstTimeInHub as 0 and clearing again, the next hub load starts with
            // the front sprite hidden, then shows it with the FallOut flag by step 50.
            Singleton<GameSaveManager>.Instance.SetInt("FirstTimeInHub", 0);
            FirstTimeInHubController.DeleteFirstTimeInHub(false);
            Load("Hub");
            Assert.False(Sprite("Front").enabled);
            StandIn.Step(50);
            Assert.True(Sprite("Front").enabled);
            Assert.True(Part("Front").GetComponent<Animator>().GetBool("FallOut"));
            // Entering a hub portal sets EnterHubPortal within 7 steps.
            Runner().OnEnterHubPortal();
            StandIn.Step(7);
            Assert.True(Part("Front").GetComponent<Animator>().GetBool("EnterHubPortal"));
            // Clears the flag again, so later hub loads start the same way.
            FirstTimeInHubController.DeleteFirstTimeInHub(false);
        }

        [Fact]
        public void TheHubPortalFallAndGetInPlayTheirSoundsAndEffects()
        {
            Load("Hub");
            var events = Part("Front").GetComponent<HubCharacterEvents>();
            // The fall-out shows the portal mask for under 20 steps, then the landing sound plays
            // within 8 more.
            events.OnHubPortalFallOut();
            Assert.True(events.portalMask.activeSelf);
            StandIn.Step(20);
            Assert.False(events.portalMask.activeSelf);
            StandIn.Step(8);
            Assert.True(AudioManager.Instance.IsPlaying(events.fallLandAudio.GetInstanceID()));
            // Getting up shows the dust effect and plays its sound within 40 steps.
            events.OnHubPortalFallGetUp();
            StandIn.Step(40);
            Assert.True(events.dustOffEffect.activeSelf);
            Assert.True(AudioManager.Instance.IsPlaying(events.dustOffAudio.GetInstanceID()));
            // The glow is started by hand so that stopping it can be seen.
            events.mirrorCharacterGlowEffect.Play();
            events.OnHubPortalGetInto();
            StandIn.Step(40);
            Assert.False(events.mirrorCharacterGlowEffect.isEmitting);
            // Disabling the component on its own switches the dust effect off.
            events.enabled = false;
            Assert.False(events.dustOffEffect.activeSelf);
        }

        [Fact]
        public void ThePortalsOpeningPlaysItsSoundAndItsClosingResetsTheMasks()
        {
            Run();
            // Reaching the portal plays its opening sound, keyed by the Footsteps clip's instance
            // ID; PortalClose then shuts the mask that opened 15 steps later.
            MoveTo(2.6f);
            var sounds = Object.FindObjectOfType<PortalAnimationEventHandler>();
            Assert.True(AudioManager.Instance.IsPlaying(GameScenes.Footsteps.GetInstanceID()));
            StandIn.Step(15);
            sounds.PortalClose();
            Assert.False(Object.FindObjectOfType<PortalController>().maskRight.activeSelf);
        }

        [Fact]
        public void TheUFOAbductsTheGoodCharacterInChapterFiveOnly()
        {
            Load("C5Level2");
            var ufo = Object.FindObjectOfType<UFOController>();
            Spine.Bone caw = ufo.skeletonRenderer.skeleton.FindBone("caw");
            // In chapter five the good character is active, and after the first step the caw bone
            // is squashed to a y scale of 0.0001.
            Assert.True(ufo.goodZee.gameObject.activeSelf);
            StandIn.Step();
            Assert.Equal(0.0001f, caw.ScaleY);
            // Moves the bone off zero so that Interrupt can be seen resetting it to 0, with the
            // particle shown.
            caw.Y = 3f;
            ufo.EnableInterrupt();
            Assert.True(ufo.tapTrigger.activeSelf);
            ufo.Interrupt();
            StandIn.Step();
            Assert.Equal((0f, true), (caw.Y, ufo.particle.activeSelf));
            AudioSource beam = ufo.GetComponentInChildren<AudioSource>();
            // The beam is started by hand; DisableInterrupt hides the tap trigger and stops the
            // beam.
            beam.Play();
            ufo.DisableInterrupt();
            Assert.Equal((false, false), (ufo.tapTrigger.activeSelf, beam.isPlaying));
            // At y 39 the good character is switched off after one step.
            ufo.goodZee.position = new Vector3(0f, 39f, 0f);
            StandIn.Step();
            Assert.False(ufo.goodZee.gameObject.activeSelf);
            // In chapter six the good character starts off, and the caw bone keeps its full scale.
            Load("C6Level2");
            Assert.False(Object.FindObjectOfType<UFOController>().goodZee.gameObject.activeSelf);
            Assert.Equal(1f, Object.FindObjectOfType<UFOController>().skeletonRenderer.skeleton.FindBone("caw").ScaleY);
        }

        [Fact]
        public void SpineAnimationsAndTheWaveMaterialFollowTheirInspectorCalls()
        {
            Load("C5Level2");
            var spine = Object.FindObjectOfType<SpineAnimationExtension>();
            StandIn.Step();
            // The looping and one-shot calls both replace track 0, the second with Loop false.
            spine.SetAnimationLoop("Beam");
            Spine.TrackEntry track = spine.GetComponent<Spine.Unity.SkeletonAnimation>().AnimationState.GetCurrent(0);
            Assert.Equal(("Beam", true), (track.Animation.Name, track.Loop));
            spine.SetAnimation("Leave");
            track = spine.GetComponent<Spine.Unity.SkeletonAnimation>().AnimationState.GetCurrent(0);
            Assert.Equal(("Leave", false), (track.Animation.Name, track.Loop));
            var wave = Object.FindObjectOfType<MaterialPropertyModifier>();
            // The value is pushed to the material's _Wave on the next step.
            wave.value = 0.7f;
            StandIn.Step();
            Assert.Equal(0.7f, wave.material.GetFloat("_Wave"));
        }

        [Fact]
        public void TheWaveGrabsTheScreenOnceAndTheWatcherIsDrawnWithTheLevelsTint()
        {
            Load("C1Level1");
            StandIn.Step(2);
            // Assert.Single also checks that exactly one buffer is attached at AfterEverything
            // after two steps, so repeated steps have not added more.
            UnityEngine.Rendering.CommandBuffer grab = Assert.Single(Camera.main.GetCommandBuffers(UnityEngine.Rendering.CameraEvent.AfterEverything));
            int copy = Shader.PropertyToID("_ScreenCopyTexture");
            Assert.Equal("Grab screen", grab.name);
            // The commands copy the current target into a temporary texture named by the
            // _ScreenCopyTexture property ID and publish it as the global _CommandGrabTexture.
            Assert.Equal(new[] { "GetTemporaryRT #" + copy + " -1 -1 0 Trilinear", "Blit CurrentActive #" + copy, "SetGlobalTexture _CommandGrabTexture #" + copy }, grab.Commands);
            var tint = Object.FindObjectOfType<ChangeSpineMaterial>();
            // The watcher's renderer holds only the chosen material.
            Assert.Equal(new[] { tint.meterialIWantToUse }, tint.meshRenderer.sharedMaterials);
            // Disabling the wave removes its buffer from the camera.
            Object.FindObjectOfType<CommandBufferWave>().enabled = false;
            Assert.Empty(Camera.main.GetCommandBuffers(UnityEngine.Rendering.CameraEvent.AfterEverything));
        }

        private static Vector2 Eye(SpineBoneFollowMouse look)
        {
            Spine.Bone eye = look.skeletonRenderer.skeleton.FindBone("eye");
            return new Vector2(eye.X, eye.Y);
        }

        /// <summary>The watcher's eye bone lies its radius from the watcher, towards the target.</summary>
        private static void AssertLooksAt(SpineBoneFollowMouse look, Vector3 target)
        {
            // For a watcher at (-4, -3) and a target at the origin, the direction is (4, 3)/5, so
            // the eye should sit at (0.8, 0.6) times the radius; the comparison allows 0.001.
            Vector2 aim = ((Vector2)(target - look.transform.position)).normalized * look.radius;
            Assert.True(Vector2.Distance(aim, Eye(look)) < 0.001f, Eye(look).ToString());
        }

        [Fact]
        public void TheWatchersEyeFollowsTheTappedCharacterUntilTheRewind()
        {
            Load("C1Level1");
            var look = Object.FindObjectOfType<SpineBoneFollowMouse>();
            StandIn.Step(70);
            // Before the run starts, the eye rests at zero.
            Assert.Equal(Vector2.zero, Eye(look));
            Runner().OnExitPortal();
            Runner().OnStartMoveButton(null);
            StandIn.Step(5);
            AssertLooksAt(look, Runner().transform.position);
            Vector2 last = Eye(look);
            // After the rewind event, the eye keeps its last offset even when the character moves
            // to y 8.
            GameScenes.RewindEvent.InvokeGlobal();
            StandIn.Step();
            Runner().transform.position = new Vector3(0f, 8f, 0f);
            StandIn.Step(5);
            Assert.Equal(last, Eye(look));
        }

        [Fact]
        public void BelowTheLineTheEyeFollowsTheEvilCharacterAndASelectedBlockComesFirst()
        {
            var evil = new GameObject("Evil") { tag = "Player Evil" };
            evil.transform.position = new Vector3(2f, -8f, 0f);
            // Kept with DontDestroyOnLoad so the object made before Load survives the scene change
            // and the watcher finds it at y -8.
            Object.DontDestroyOnLoad(evil);
            Load("C1Level2");
            var look = Object.FindObjectOfType<SpineBoneFollowMouse>();
            look.transform.position = new Vector3(-4f, -3f, 0f);
            // With the watcher at (-4, -3) and the evil character at (2, -8), the eye should lie
            // along (6, -5) scaled to the radius.
            look.SetMoving(true);
            StandIn.Step(5);
            AssertLooksAt(look, evil.transform.position);
            // The mouse is placed over world point (5, 7.13) before the block button gets its
            // pointer-down, and the block this selects takes over as the eye's target.
            Input.SetMousePosition(Camera.main.WorldToScreenPoint(new Vector3(5f, 7.13f, 0f)));
            Input.SetButton("Fire1", true);
            ExecuteEvents.Execute(Object.FindObjectOfType<BlockButtonController>().gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerDownHandler);
            StandIn.Step(5);
            AssertLooksAt(look, BlockController.AllBlockControllers.Single(b => b.IsSelected).transform.position);
        }

        [Fact]
        public void CombiningMergesTheChildMeshesWhereTheyStandAndHidesThem()
        {
            // One right triangle with its corner at the origin, shared by both children.
            var triangle = new Mesh { vertices = new[] { Vector3.zero, Vector3.right, Vector3.up }, triangles = new[] { 0, 1, 2 } };
            CombineMesh rocks = new GameObject("Rocks").AddComponent<CombineMesh>();
            rocks.transform.position = new Vector3(1f, 0f, 0f);
            var parts = new GameObject[2];
            for (int i = 0; i < parts.Length; i++)
            {
                (parts[i] = new GameObject("Rock" + i, typeof(MeshFilter))).transform.SetParent(rocks.transform, false);
                // The children sit 0 and 3 units up inside a parent at x 1, so in world space
                // their triangles start at (1, 0) and (1, 3).
                parts[i].transform.localPosition = new Vector3(0f, 3f * i, 0f);
                parts[i].GetComponent<MeshFilter>().sharedMesh = triangle;
            }
            rocks.combineNow = true;
            // OnValidate is sent by hand to run the combine, which clears combineNow.
            rocks.SendMessage("OnValidate");
            Assert.False(rocks.combineNow);
            // Combined vertices are stored in the parent's local space; turned back to world
            // space, they give the two triangles where the children stood, in child order.
            Assert.Equal(new[] { new Vector3(1f, 0f, 0f), new Vector3(2f, 0f, 0f), new Vector3(1f, 1f, 0f), new Vector3(1f, 3f, 0f), new Vector3(2f, 3f, 0f), new Vector3(1f, 4f, 0f) },
                rocks.GetComponent<MeshFilter>().sharedMesh.vertices.Select(rocks.transform.TransformPoint));
            // The children are switched off, while the parent and its combined mesh stay active.
            Assert.All(parts, p => Assert.False(p.activeSelf));
            Assert.True(rocks.gameObject.activeSelf);
        }

        [Fact]
        public void AChaptersLastLevelGrowsItsVinesAtTheEnd()
        {
            Run("C2Level8");
            // Searched with inactive objects included, since the vine controller starts switched
            // off.
            var vines = Object.FindObjectsOfType<EndChapterVineController>(true).Single();
            Assert.False(vines.gameObject.activeSelf);
            // Reaching the end at x 12 starts the first vine and its particles at once, and the
            // second vine 4 steps later.
            MoveTo(12f);
            Assert.True(vines.gameObject.activeSelf);
            Assert.True(vines.particles[0].activeSelf);
            Assert.True(vines.vineAnimators[0].GetBool("Start"));
            Assert.False(vines.vineAnimators[1].GetBool("Start"));
            StandIn.Step(4);
            Assert.True(vines.vineAnimators[1].GetBool("Start"));
        }

        [Fact]
        public void ABeachBallKickedHighEnoughEarnsGoodAirOnce()
        {
            Load("C1Level1");
            var ball = Object.FindObjectOfType<BeachBall>();
            // A local height of 19.9 gives no report; 20 gives one, only once over three steps,
            // and the ball component then switches itself off.
            ball.transform.localPosition = new Vector3(2f, 19.9f, 0f);
            StandIn.Step();
            Assert.Empty(Reports());
            ball.transform.localPosition = new Vector3(2f, 20f, 0f);
            StandIn.Step(3);
            Assert.Equal(new[] { "ACH_GOOD_AIR" }, Reports());
            Assert.False(ball.enabled);
        }

        [Fact]
        public void TappingTheBackgroundEmitsSparksWhereItWasTapped()
        {
            Load("C1Level1");
            var touch = Object.FindObjectOfType<ParticleTouch>();
            int clicks = 0;
            touch.onClick.AddListener(() => clicks++);
            // The click reports a world position of (3, 4, 0); three sparks appear at (3, 4, 5)
            // and onClick fires once, while the local-space test further down gets (3, 4, 0).
            var data = new PointerEventData(EventSystem.current) { pointerCurrentRaycast = new RaycastResult { worldPosition = new Vector3(3f, 4f, 0f) } };
            ExecuteEvents.Execute(touch.gameObject, data, ExecuteEvents.pointerClickHandler);
            var particles = new ParticleSystem.Particle[10];
            int count = touch._particleSystem.GetParticles(particles);
            Assert.Equal((1, 3), (clicks, count));
            Assert.All(particles.Take(count), p => Assert.Equal(new Vector3(3f, 4f, 5f), p.position));
        }

        [Fact]
        public void TheEndingCollapsesTheGridAndRaisesTheWaves()
        {
            Load(GameScenes.LevelScene(9, 8));
            var ending = Object.FindObjectOfType<EndingController>();
            AudioSource waves = GameObject.Find("Music Loop").GetComponent<AudioSource>();
            ending.StartEnding();
            // By step 70 the collapse sound plays; by step 120 the top blocks are at -1.1 and the
            // bottom ones at 1.1, with three dust clones spawned.
            StandIn.Step(70);
            Assert.True(AudioManager.Instance.IsPlaying(GameScenes.Footsteps.GetInstanceID()));
            StandIn.Step(50);
            Assert.Equal(-1.1f, ending.topBlocks[0].localPosition.y, 3);
            Assert.Equal(-1.1f, ending.topBlocks[1].localPosition.y, 3);
            Assert.Equal(1.1f, ending.bottomBlocks[0].localPosition.y, 3);
            Assert.Equal(3, Object.FindObjectsOfType<Transform>(true).Count(t => t.name == "Dust(Clone)"));
            // 240 more steps raise the waves to 0.6, and the fade-out brings them to 0 within 70
            // steps.
            StandIn.Step(60 * 4);
            Assert.Equal(0.6f, waves.volume, 3);
            ending.FadeOutWaveVolume();
            StandIn.Step(70);
            Assert.Equal(0f, waves.volume, 3);
        }

        [Fact]
        public void TheCreatureDrawCoversEveryPrefabAndNone()
        {
            var drawn = new HashSet<int>();
            // Seeds the random generator differently for each load until all six outcomes are
            // seen, giving up after 40 seeds, so the final check fails if any outcome never
            // appears.
            for (int seed = 0; seed < 40 && drawn.Count < 6; seed++)
            {
                Random.InitState(seed);
                Load("C1Level1");
                GameObject[] clones = Object.FindObjectsOfType<Transform>(true).Select(t => t.gameObject).Where(g => g.name.StartsWith("Creature") && g.name.EndsWith("(Clone)")).ToArray();
                Assert.True(clones.Length <= 1);
                // Outcome 0 means no creature; otherwise it is the digit after the 8 letters of
                // Creature, so for Creature3(Clone) name[8] is '3' and '3' - '0' is 3.
                drawn.Add(clones.Length == 0 ? 0 : clones[0].name[8] - '0');
                Assert.All(clones, c => Assert.Equal(new Vector3(5f, 4f, 0f), c.transform.position));
            }
            Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, drawn.OrderBy(d => d));
        }

        [Fact]
        public void AnInverseCharacterWearsTheInverseSkinAndKeepsItsGlowUntilThePortalAndAfterTheRewind()
        {
            Load("C1Level1");
            GameObject good = Runner().gameObject;
            Part("Glow").SetActive(true); // as an inverse character's scene holds it
            // Instantiate copies the tag, so the clone made while the original is tagged Player
            // Evil comes up as the inverse character; the original gets its tag back straight
            // after.
            good.tag = "Player Evil";
            PlatformerCharacter2D inverse = Object.Instantiate(good).GetComponent<PlatformerCharacter2D>();
            good.tag = "Player Good";
            // Get reads the named fields, so these checks compare the clone's animators with its
            // inverse controllers.
            Assert.Same(inverse.Get("inverseSideController"), inverse.SideCharacterRenderer.GetComponent<Animator>().runtimeAnimatorController);
            Assert.Same(inverse.Get("inverseFrontController"), inverse.FrontCharacter.GetComponent<Animator>().runtimeAnimatorController);
            var glow = (ParticleSystem)inverse.Get("inverseGlowEffect");
            Assert.True(glow.gameObject.activeSelf);
            // Portal stops the glow.
            inverse.Portal();
            Assert.False(glow.isEmitting);
            inverse.Reset(); // the rewind restarts the glow
            Assert.True(glow.isEmitting);
        }

        [Fact]
        public void TheMenuCharacterRunsWithoutMusicPhysicsOrFalling()
        {
            Load("Hub");
            // In the hub, TryMove starts no music and no waiting animation, and leaves no
            // TapControl.
            Runner().TryMove();
            StandIn.Step(5);
            Assert.False(GameObject.Find("TapControl"));
            Assert.False(AudioManager.Instance.IsPlaying(MusicKey));
            Assert.False(Part("Front").GetComponent<Animator>().GetBool("Waiting"));
            // After the move start event the menu character shows its side sprite but stays
            // kinematic with its collider off, and five units up it keeps the player layer, unlike
            // a level's runner.
            GameScenes.MoveStartEvent.InvokeGlobal();
            MoveTo(0f, 5f);
            Assert.True(Sprite("Side").enabled);
            Assert.True(Body().isKinematic);
            Assert.False(Part("Collider").activeSelf);
            Assert.Equal(GameScenes.PlayerLayer, Runner().gameObject.layer);
        }

        [Fact]
        public void TheRunWaitsUntilEveryBlockIsStable()
        {
            Load("C1Level1");
            Rigidbody2D block = Place(0, 1f, 1.13f).GetComponent<Rigidbody2D>();
            // A kinematic block holds the run back: ending the waiting animation leaves the side
            // sprite hidden.
            block.isKinematic = true;
            Runner().OnExitPortal();
            Runner().OnStartMoveButton(null);
            StandIn.Step(2);
            Runner().OnWaitingAnimationComplete();
            StandIn.Step(5);
            Assert.False(Sprite("Side").enabled);
            // Once the block is dynamic again, the next end of the waiting animation starts the
            // run.
            block.isKinematic = false;
            Runner().OnWaitingAnimationComplete(); // the waiting animation replays while a block is unstable
            StandIn.Step(2);
            Assert.True(Sprite("Side").enabled);
        }

        [Fact]
        public void ARunnerThatKeepsLeavingItsBoxIsNeverStuck()
        {
            Run();
            for (int i = 1; i <= 4; i++)
            {
                // Moves 1.5 further left every 60 steps, to -1.5, -3, -4.5 and -6; over 240 steps,
                // more than the 190 after which a still runner is reported stuck, nothing is
                // reported and the body stays dynamic.
                MoveTo(-1.5f * i);
                StandIn.Step(60);
            }
            Assert.Empty(Reports());
            Assert.False(Body().isKinematic);
        }

        [Fact]
        public void WarpingTogglesTheBalloonMirrorsWithoutTurningAndTheProloguePortalStopsTheRun()
        {
            Run();
            // Each call toggles the Warping flag, and WarpingOff clears it whatever its state.
            Runner().Warping();
            Assert.True(Side().GetBool("Warping"));
            Runner().Warping();
            Assert.False(Side().GetBool("Warping"));
            Runner().Warping();
            Runner().WarpingOff();
            Assert.False(Side().GetBool("Warping"));
            // Catching the balloon mirrors the x scale to -1 while the velocity stays +4, to the
            // right.
            Runner().CatchBalloonReverse();
            StandIn.Step();
            Assert.Equal((-1f, 4f), (Runner().transform.localScale.x, Body().velocity.x));
            // The prologue portal prewarm stops the body within one step.
            Runner().ProloguePortalPrewarm();
            StandIn.Step();
            Assert.True(Side().GetBool("EnteringProloguePortal"));
            Assert.Equal(0f, Body().velocity.x);
        }

        [Fact]
        public void ATargetRightOfThePortalOpensItsLeftMaskAndAResetCancelsAPendingOpening()
        {
            Load("C1Level1");
            var portal = Object.FindObjectOfType<PortalController>();
            var sounds = portal.GetComponent<PortalAnimationEventHandler>();
            Runner().transform.position = new Vector3(4f, 0f, 0f);
            // The character stands at x 4 for the immediate mask call, which opens the left mask
            // only.
            portal.EnablePortalMaskBasedOnTargetPosition(Runner());
            Assert.Equal((true, false), (portal.maskLeft.activeSelf, portal.maskRight.activeSelf));
            // With both clips null, opening plays no sound and closing still shuts the mask.
            sounds.portalOpenAudio = sounds.portalCloseAudio = null;
            sounds.PortalOpen();
            sounds.PortalClose();
            Assert.False(portal.maskLeft.activeSelf);
            Assert.False(AudioManager.Instance.IsPlaying(GameScenes.Footsteps.GetInstanceID()));
            // The delayed opening is cancelled by a Reset 5 steps in; 20 steps later the left mask
            // is still shut.
            portal.EnablePortalMaskBasedOnTargetPositionDelay(Runner());
            StandIn.Step(5);
            portal.Reset();
            StandIn.Step(20);
            Assert.False(portal.maskLeft.activeSelf);
        }

        [Fact]
        public void ASpringFloorNotSetToOnceStaysArmed()
        {
            Run();
            GameObject.Find("SpringFloor").GetComponent<SpringFloorTrigger>().Set("triggerOnceOnly", false);
            MoveTo(6f);
            Assert.True(Body().velocity.y > 0f);
            Assert.True(GameObject.Find("SpringFloor").GetComponent<Collider2D>().enabled);
        }

        [Fact]
        public void TheUFOLeavesTheGoodCharacterAloneInLevelFortyEight()
        {
            Load("C5Level8");
            var ufo = Object.FindObjectOfType<UFOController>();
            StandIn.Step();
            // Even in chapter five, this level leaves the good character off and the caw bone
            // unscaled.
            Assert.False(ufo.goodZee.gameObject.activeSelf);
            Assert.Equal(1f, ufo.skeletonRenderer.skeleton.FindBone("caw").ScaleY);
        }

        [Fact]
        public void SparksOfALocalSystemAreMovedIntoItsSpace()
        {
            Load("C1Level1");
            var touch = Object.FindObjectOfType<ParticleTouch>();
            // With the system's own transform in use, the spark lands at the click's point (3, 4,
            // 0) rather than at z 5 as in the default case.
            touch.useParticleSystemTransform = true;
            var data = new PointerEventData(EventSystem.current) { pointerCurrentRaycast = new RaycastResult { worldPosition = new Vector3(3f, 4f, 0f) } };
            ExecuteEvents.Execute(touch.gameObject, data, ExecuteEvents.pointerClickHandler);
            var particles = new ParticleSystem.Particle[10];
            Assert.All(particles.Take(touch._particleSystem.GetParticles(particles)), p => Assert.Equal(new Vector3(3f, 4f, 0f), p.position));
        }

        [Fact]
        public void TheEndingFreezesThePlacedBlocksAndDropsThemAfterTheirMirrors()
        {
            Load(GameScenes.LevelScene(9, 8));
            BlockController block = Place(0, 1f, 1.13f);
            Transform mirror = block.MirroredRenderer.transform;
            Object.FindObjectOfType<EndingController>().StartEnding();
            // After 32 steps the block and its mirror are both frozen with zero gravity and the
            // mirror is unparented; 60 steps later both are off and the block sits back at local y
            // 0.
            StandIn.Step(32);
            Assert.All(new[] { block.transform, mirror }, t => Assert.Equal((true, 0f), (t.GetComponent<Rigidbody2D>().isKinematic, t.GetComponent<Rigidbody2D>().gravityScale)));
            Assert.Null(mirror.parent);
            StandIn.Step(60);
            Assert.False(mirror.gameObject.activeSelf);
            Assert.False(block.gameObject.activeSelf);
            Assert.Equal(0f, block.transform.localPosition.y);
        }
    }
}
