/*
 * Runs one placeable block in a grid puzzle with a mirrored twin body, handling its selection,
 * physics settling, dissolving and controller or pointer movement. A single static list of every
 * live controller is shared for global checks such as overall stability, nearest-block navigation
 * and hiding all blocks. Behaviour is split across four serialized state objects (selected,
 * unselected, rewinding, hint): Awake initializes them and starts in the selected state, the
 * update hooks forward to the current state, and ChangeState swaps between them with Exit then
 * Enter. Once a block becomes a hint, ChangeState no longer moves it out of that state.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Zenrovan.Animations;
using Zenrovan.Audio;
using Zenrovan.AnalyticData;
using Zenrovan.Collections.InventorySystem;
using Zenrovan.Events;
using Zenrovan.FauxPhysics.Triggers;
using Zenrovan.Recording;
using Zenrovan.Utility;
using Zenrovan.UserInput;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace Zenrovan
{
	public class BlockController : FastBehaviour,
		IEventSystemHandler,
		IMoveHandler,
		IRotateBlockHandler,
		IConfirmButtonHandler,
		IDismissButtonHandler,
		IDropHandler,
		ISwapBlockHandler,
		ISpawnable
	{
		/// <summary>
		/// Grid cells sit 2 units apart, so on y the centres are ±1.13, ±3.13, ±5.13 and ±7.13, and
		/// on x they are the odd values ±1 to ±9.
		/// </summary>
		public const float GridMaxY = 7.13f;
		public static float GridMaxX = 9f;

		public const float GridStepSize = 2f;
		/// <summary>
		/// Extra vertical gap added when a move crosses y = 0, so the two cells either side of the
		/// mirror line are 2.26 apart rather than 2.
		/// </summary>
		public const float GridMirrorLineSize = 0.26f;

		public static float GridMinX = -9f;
		public static float GridMinY = -7.13f;

		[HideInInspector]
		public MatchTarget matchTarget;

		/// <summary>
		/// Shared by every instance: Awake adds to it, OnDestroyBlock and OnDestroyHint remove from
		/// it, and AllBlocksStable prunes entries Unity has destroyed.
		/// </summary>
		private static List<BlockController> controllers = new List<BlockController>();

		public enum BlockBehaviour
		{
			Mirrored,
			Linked,
			Inverse
		}

		[Tooltip("The block type")]
		[SerializeField]
		private BlockBehaviour blockType;

		[Tooltip("The dissolve sound effects to play")]
		[SerializeField]
		private AudioCollection dissolveAudio;

		[Tooltip("The destroy sound effects to play")]
		[SerializeField]
		private AudioCollection destroyeAudio;

		[Tooltip("Blocks Inventory")]
		[SerializeField]
		private Inventory inventory;

		[Tooltip("PrefabConnection for this block")]
		[SerializeField]
		private PrefabConnection prefabConnection;

		[Tooltip("Missplacement Analytics data")]
		[SerializeField]
		private CustomAnalytics missplacementAnalytics;

		[Tooltip("Rotations Analytics data")]
		[SerializeField]
		private CustomAnalytics rotationsAnalytics;

		[Tooltip("The max rotation from a right angle that the block can sit at")]
		[SerializeField]
		private float rotationErrorThreshold = 10f;

		[Tooltip("The max rotation from a right angle that the block can sit at")]
		[SerializeField]
		private float positionErrorThreshold = 0.1f;

		[Tooltip("The force that triggers full volume sounds")]
		[SerializeField]
		private float fullVolumeForce = 10f;

		[Tooltip("The error object to display")]
		[SerializeField]
		private GameObject originalErrorState;

		[Tooltip("The error object to display")]
		[SerializeField]
		private GameObject mirrorErrorState;

		[Tooltip("Block sprite renderer")]
		[SerializeField]
		private SpriteRenderer blockRenderer;

		[Tooltip("Mirrored block sprite renderer")]
		[SerializeField]
		private SpriteRenderer mirroredRenderer;

		[Tooltip("MirrorTransform component on mirrored block")]
		[SerializeField]
		private MirrorTransform mirrorTransform;

		[Tooltip("Material for dissolve effect")]
		[SerializeField]
		private Material dissolveMaterial;

		[Tooltip("CrossPlatformUserInput for snapping the block to user finger on spawn")]
		[SerializeField]
		private CrossPlatformUserInput userInput;

		[Tooltip("UI Control Transform")]
		[SerializeField]
		private Transform uiControlTransform;

		[Tooltip("DotweenRotation for rotating clockwise")]
		[SerializeField]
		private DotweenRotation rotateClockwise;

		[Tooltip("DotweenRotation for rotating anti-clockwise")]
		[SerializeField]
		private DotweenRotation rotateAntiClockwise;

		[Tooltip("The collection of sounds to play when we collide")]
		[SerializeField]
		private AudioCollection collisionSounds;

		[Tooltip("The options to use for collision sounds")]
		[SerializeField]
		private AudioSetting collisionAudioSetting;

		[Tooltip("Methods to invoke when spawned")]
		[SerializeField]
		private UnityEvent onSpawned;

		[Tooltip("Methods to invoke when destroyed")]
		[SerializeField]
		private UnityEvent onDestroy;

		[Tooltip("Methods to invoke when deselected")]
		[SerializeField]
		private UnityEvent onDeselect;

		/// <summary>
		/// Static, so a position stored by OnSwapBlock on one block is used by the next block's
		/// OnSpawn. Vector3.zero means no position is stored.
		/// </summary>
		private static Vector3 spawnPosition;
		private Rigidbody2D rBody;
		private Rigidbody2D mirrorRBody;
		private Destroy destroy;
		private Animator animator;
		private DotweenAnimator dotweenAnimator;
		private Trigger[] triggers;
		/// <summary>
		/// True while the last CheckBlockStability sample found the block barely moving. IsUnstable
		/// and IsStable both depend on it.
		/// </summary>
		private bool isSleeping;
		/// <summary>
		/// Set once by ForceDissolve so the dissolve runs only once and IsUnstable stops reporting
		/// afterwards.
		/// </summary>
		private bool dead;
		/// <summary>
		/// Position and rotation from the previous CheckBlockStability call. The next call compares
		/// against them to decide whether the block has settled.
		/// </summary>
		private Vector3 previousPosition;
		private float previousRotation;
		private Vector3 previousMirroredPosition;
		private float previousMirroredRotation;
		private ComponentSnapshot componentSnapshot;
		private ParticleSystem originalErrorStateParticleSystem;
		private ParticleSystem mirrorErrorStateParticleSystem;
		private GameObject eventTriggerObject;

		private BaseBlockState currentState;
		[SerializeField]
		private BlockSelectedState blockSelectedState;
		[SerializeField]
		private BlockUnselectedState blockUnselectedState;
		[SerializeField]
		private BlockRewindingState blockRewindingState;
		[SerializeField]
		private BlockHintState blockHintState;

		/// <summary>
		/// Returns true when the list is empty or every non-hint block is both non-kinematic and
		/// sleeping. Destroyed entries are removed first, iterating backwards so RemoveAt does not
		/// skip items.
		/// </summary>
		public static bool AllBlocksStable
		{
			get
			{
				// Remove any null references first
				for (int i = controllers.Count - 1; i >= 0; --i)
				{
					if (controllers[i] == null)
					{
						controllers.RemoveAt(i);
					}
				}
				// Then check to see if the remaining controllers are stable
				for (int i = 0; i < controllers.Count; ++i)
				{
					if (controllers[i] != null && controllers[i].IsHint() == false && controllers[i].IsStable() == false)
					{
						return false;
					}
				}
				return true;
			}
		}

		/// <summary>
		/// Scans the shared list in order and returns the GameObjects of all Rigidbody2D components
		/// under the first block whose own body is kinematic. Returns null when no block is
		/// kinematic. Blocks without a body only log a warning.
		/// </summary>
		public List<GameObject> IgnoreList
		{
			get
			{
				bool isKinematic;
				for (int i = 0; i < controllers.Count; ++i)
				{
					if (controllers[i] != null)
					{
						if (controllers[i].rBody)
						{
							isKinematic = controllers[i].rBody.isKinematic;
							if (isKinematic)
							{
								return controllers[i].GetComponentsInChildren<Rigidbody2D>()
									.Select(item => item.gameObject).ToList();
							}
						}
						else
						{
							Debug.LogWarning(controllers[i].name + " does not have a rigidbody component");
						}
					}
				}
				return null;
			}
		}

		public bool IsSelected
		{
			get
			{
				return currentState == blockSelectedState;
			}
		}


		public BlockBehaviour BlockType
		{
			get
			{
				return blockType;
			}
		}

		public Inventory Inventory
		{
			get
			{
				return inventory;
			}
		}

		public PrefabConnection PrefabConnection
		{
			get
			{
				return prefabConnection;
			}
		}

		public GameObject OriginalErrorState
		{
			get
			{
				return originalErrorState;
			}
		}

		public GameObject MirrorErrorState
		{
			get
			{
				return mirrorErrorState;
			}
		}

		public SpriteRenderer BlockRenderer
		{
			get
			{
				return blockRenderer;
			}
		}

		public SpriteRenderer MirroredRenderer
		{
			get
			{
				return mirroredRenderer;
			}
		}

		public MirrorTransform MirrorTransform
		{
			get
			{
				return mirrorTransform;
			}
		}

		public Transform UIControlTransform
		{
			get
			{
				return uiControlTransform;
			}
		}

		public UnityEvent OnDestroyEvent
		{
			get
			{
				return onDestroy;
			}
		}

		public static List<BlockController> AllBlockControllers
		{
			get
			{
				return controllers;
			}
		}

		/// <summary>
		/// originalErrorState and a child EventTrigger must both exist, because they are
		/// dereferenced without null checks. The state objects are initialized before the first
		/// Enter.
		/// </summary>
		void Awake()
		{
			rBody = GetComponent<Rigidbody2D>();
			destroy = GetComponent<Destroy>();
			animator = GetComponent<Animator>();
			triggers = GetComponentsInChildren<Trigger>(true);

			componentSnapshot = GetComponent<ComponentSnapshot>();
			originalErrorStateParticleSystem = originalErrorState.GetComponent<ParticleSystem>();
			eventTriggerObject = (GetComponentInChildren<EventTrigger>(true)).gameObject;

			dotweenAnimator = GetComponent<DotweenAnimator>();
			if (mirrorErrorState != null)
			{
				mirrorErrorStateParticleSystem = mirrorErrorState.GetComponent<ParticleSystem>();
			}

			// The second Rigidbody2D found under this object becomes the mirror body. With only
			// one, mirrorRBody stays null and the mirror checks in the stability code are skipped.
			var allRigidbodies = GetComponentsInChildren<Rigidbody2D>(true);
			if (allRigidbodies.Length > 1)
			{
				mirrorRBody = allRigidbodies[1];
			}

			controllers.Add(this);

			blockSelectedState.Initialize(this, rBody, mirrorRBody);
			blockUnselectedState.Initialize(this);
			blockRewindingState.Initialize(this);
			blockHintState.Initialize(this);

			// Default to selected state
			currentState = blockSelectedState;
			currentState.Enter();
		}

		protected override void IntervalUpdate()
		{
			currentState.IntervalUpdate();
		}

		protected override void NewUpdate()
		{
			currentState.NewUpdate();
		}

		void OnDestroy()
		{
			currentState.OnDestroy();
		}

		/// <summary>
		/// Only collisions with objects on the same layer and with more than 1 unit of force make a
		/// sound. Volume scales linearly up to fullVolumeForce: with the default 10, a force of 5
		/// plays at 0.5 and a force of 25 clamps to 1.
		/// </summary>
		void OnCollisionEnter2D(Collision2D collision)
		{
			if (collision.gameObject.layer == gameObject.layer &&
				collision.GetForce(rBody, null) > 1f)
			{
				var volume = Mathf.Clamp01(collision.GetForce(rBody, null) / fullVolumeForce);

				var audioSource = Singleton<AudioManager>.Instance.PlayWorldAudio(collisionSounds.RandomClip,
					transform.position, collisionAudioSetting);
				if (audioSource != null)
				{
					audioSource.volume = volume;
				}
			}
		}

		/// <summary>
		/// GetNextBlock skips blocks whose "Showing" flag is false, so after this call keyboard or
		/// pad navigation finds no blocks.
		/// </summary>
		public static void HideAllBlocks()
		{
			for (int i = 0; i < controllers.Count; i++)
			{
				controllers[i].animator.SetBool("Showing", false);
			}
		}

		/// <summary>
		/// Takes the block out of the shared list, returns its prefab to the inventory so it can be
		/// placed again, fires the destroy event, and then refreshes hint status.
		/// </summary>
		public void OnDestroyBlock()
		{
			controllers.Remove(this);
			inventory.AddItem(prefabConnection);
			onDestroy.Invoke();

			HintsManager.UpdateHintsStatus();
		}

		/// <summary>
		/// Hints only leave the shared list. Nothing is returned to the inventory.
		/// </summary>
		public void OnDestroyHint()
		{
			controllers.Remove(this);
		}

		/// <summary>
		/// Sets the hint state directly, without calling Exit on the previous state and without the
		/// guard in ChangeState. After this, ChangeState and OnDeselect have no effect.
		/// </summary>
		public void SetAsHint()
		{
			currentState = blockHintState;
			currentState.Enter();
		}

		public void HintBlockFadeIn()
		{
			animator.SetBool("HintBlockFadeIn", true);
		}

		public void HintBlockFadeOut()
		{
			animator.SetBool("HintBlockFadeIn", false);
		}

		/// <summary>
		/// Activates the mirror body. The fade-in animation is skipped for hints, but the fade-out
		/// in OnMirrorExited always runs.
		/// </summary>
		public void OnMirrorEntered()
		{
			if (mirrorRBody != null)
			{
				mirrorRBody.gameObject.SetActive(true);
			}

			if (currentState != blockHintState)
			{
				animator.SetBool("MirrorBlockFadeIn", true);
			}
		}

		public void OnMirrorExited()
		{
			if (mirrorRBody != null)
			{
				mirrorRBody.gameObject.SetActive(false);
			}

			animator.SetBool("MirrorBlockFadeIn", false);
		}

		/// <summary>
		/// Only a non-kinematic body, one left to physics, can dissolve through this path.
		/// ForceDissolve skips the kinematic check and the sound.
		/// </summary>
		public void TryDissolve()
		{
			if (rBody.isKinematic == false)
			{
				ForceDissolve();
				dissolveAudio.PlayRandomClip();
			}
		}

		public void ForceDissolve()
		{
			if (dead == true)
			{
				return;
			}
			dead = true;
			if (blockRenderer != null)
			{
				blockRenderer.sharedMaterial = dissolveMaterial;
			}
			if (mirroredRenderer != null)
			{
				mirroredRenderer.sharedMaterial = dissolveMaterial;
				// The mirrored copy also gets a semi-transparent white tint, with alpha of about
				// 0.59.
				mirroredRenderer.color = new Color(1f, 1f, 1f, 0.588235f);
			}

			animator.SetTrigger("Dissolve");
		}

		/// <summary>
		/// Mirrors TryDeselect: the event fires only for a non-kinematic body, while TryDeselect
		/// acts only for a kinematic one.
		/// </summary>
		public void TryInvokeDeselectionEvent(GlobalEvent ev)
		{
			if (rBody.isKinematic == false)
			{
				ev.InvokeGlobal();
			}
		}

		public void TryDeselect()
		{
			if (rBody.isKinematic == true)
			{
				OnDeselect();
			}
		}

		public void TryDismiss()
		{
		}

		public void TryDestroy()
		{
			TryDestroyWithoutSound();
		}

		public void TryDestroyWithoutSound()
		{
			Destroy(gameObject);
		}

		/// <summary>
		/// Inactive triggers are skipped. The first intersecting trigger dismisses the block and
		/// counts one misplacement, and the loop then stops, so triggers cause at most one
		/// dismissal per call.
		/// </summary>
		public void CheckIntersecting()
		{
			for (int i = 0; i < triggers.Length; i++)
			{
				if (triggers[i].gameObject.activeSelf == false)
				{
					continue;
				}

				// IgnoreList is read again for each active trigger, so it reflects whichever block
				// is kinematic at that moment.
				if (triggers[i].IsIntersecting(IgnoreList))
				{
					DismissBlock();
					missplacementAnalytics.Increment(1);
					break;
				}
			}

			// With a controller, a block outside the grid is dismissed as well. This can follow a
			// trigger dismissal in the same call.
			if (CursorController.UsingController && IsInGrid() == false)
			{
				DismissBlock();
			}
		}

		public void AutoDeselect()
		{
			blockSelectedState.AutoDeselect();
		}

		public void CancelDeselect()
		{
			blockSelectedState.CancelDeselect();
		}

		public void OnSelect()
		{
			ChangeState(blockSelectedState);
		}

		public void OnDeselect()
		{
			if (currentState == blockHintState)
			{
				return;
			}

			onDeselect.Invoke();
			ChangeState(blockUnselectedState);
		}

		public void SetOriginalErrorState(bool error)
		{
			ParticleSystem.ColorOverLifetimeModule col = originalErrorStateParticleSystem.colorOverLifetime;
			col.color = error ? Color.red : Color.white;
		}

		public void SetMirrorErrorState(bool error)
		{
			if (!mirrorErrorStateParticleSystem)
			{
				return;
			}

			ParticleSystem.ColorOverLifetimeModule col = mirrorErrorStateParticleSystem.colorOverLifetime;
			col.color = error ? Color.red : Color.white;
		}

		/// <summary>
		/// For pointer input, the code simulates a pointer-down and moves the block under the
		/// cursor. For a controller, the block is placed at a stored or corner grid position. Both
		/// paths then begin a drag, fire onSpawned and make this the EventSystem selection.
		/// </summary>
		public void OnSpawn()
		{
			if (!CursorController.UsingController)
			{
				PointerEventData pe = new PointerEventData(EventSystem.current);
				ExecuteEvents.Execute(gameObject, pe, ExecuteEvents.pointerDownHandler);
				// ScreenToWorldPoint reads z as the distance from the camera, so subtracting the
				// camera's z gives the depth of the z = 0 plane. For example, a camera at z = -10
				// yields a distance of 10. The block keeps its own z.
				Vector3 position = Camera.main.ScreenToWorldPoint(userInput.mousePosition -
					new Vector3(0, 0, Camera.main.transform.position.z));
				transform.position = new Vector3(position.x, position.y, transform.position.z);
			}
			else
			{
				// When no position is stored, spawning uses the grid corner nearest the top of the
				// screen. A camera rolled past 150 degrees is treated as upside down, so the
				// bottom-left corner (-9, -7.13) is used instead of (9, 7.13).
				if (spawnPosition == Vector3.zero)
				{
					bool upsideDown = Camera.main.transform.localEulerAngles.z > 150;
					if (upsideDown)
					{
						spawnPosition = new Vector3(GridMinX, GridMinY, 0f);
					}
					else
					{
						spawnPosition = new Vector3(GridMaxX, GridMaxY, 0f);
					}
				}
				transform.position = spawnPosition;
				// Clears the stored position so the next spawn falls back to a corner unless
				// OnSwapBlock stores one again.
				spawnPosition = Vector3.zero;
				OriginalErrorState.SetActive(false);
				if (MirrorErrorState != null)
				{
					MirrorErrorState.SetActive(false);
				}
				// ChangeState ignores a switch to the current state, and Awake already left the
				// block selected, so passing through unselected forces the selected state to run
				// Exit and Enter again.
				ChangeState(blockUnselectedState);
				ChangeState(blockSelectedState);
			}
			OnBeginDrag();

			onSpawned.Invoke();

			// Set this GameObject as the Selected GameObject
			EventSystem.current.SetSelectedGameObject(gameObject);
		}

		IEnumerator MoveToSpawnPosition()
		{
			// Wait for one frame so we can be sure that DOTween has already set the position of the block
			yield return null;
			transform.position = spawnPosition;
			spawnPosition = Vector3.zero;
		}

		/// <summary>
		/// Deselects the block, records a snapshot for Rewind to restore, and disables the
		/// EventTrigger child so pointer events stop reaching the block.
		/// </summary>
		public void Lock()
		{
			OnDeselect();
			if (componentSnapshot != null)
			{
				componentSnapshot.Record();
			}
			eventTriggerObject.SetActive(false);
			MatchTarget matchTarget = GetComponent<MatchTarget>();
			if (matchTarget != null)
			{
				matchTarget.StopAllCoroutines();
			}
		}

		/// <summary>
		/// Restores the snapshot taken in Lock, if there is one, and re-enables pointer input.
		/// </summary>
		public void Rewind()
		{
			if (componentSnapshot != null)
			{
				componentSnapshot.Rewind();
			}
			eventTriggerObject.SetActive(true);
			ChangeState(blockUnselectedState);
		}

		public void PreRewind()
		{
			ChangeState(blockRewindingState);
		}

		/// <summary>
		/// Meant to be called repeatedly. Each call compares the current pose with the previous
		/// sample and stores the new one. The comparison must happen before the store, and
		/// isSleeping must be updated before the IsUnstable test, which needs it to be true.
		/// </summary>
		public void CheckBlockStability()
		{
			var sleepCondition = false;

			if (rBody.isKinematic == false)
			{
				// Rotations are compared in degrees. Positions are compared as squared distance,
				// so the default 0.1 allows about 0.32 units of movement. Kinematic bodies never
				// count as sleeping.
				if (Mathf.Abs(transform.eulerAngles.z - previousRotation) <= rotationErrorThreshold &&
					(transform.position - previousPosition).sqrMagnitude <= positionErrorThreshold &&
					(!mirrorRBody || (Mathf.Abs(mirrorRBody.transform.eulerAngles.z - previousMirroredRotation) <= rotationErrorThreshold &&
					(mirrorRBody.transform.position - previousMirroredPosition).sqrMagnitude <= positionErrorThreshold)))
				{
					sleepCondition = true;
				}
			}
			previousPosition = transform.position;
			previousRotation = transform.eulerAngles.z;
			if (mirrorRBody)
			{
				previousMirroredPosition = mirrorRBody.transform.position;
				previousMirroredRotation = mirrorRBody.transform.eulerAngles.z;
			}
			// The intersection check runs only on the sample where the block first comes to rest,
			// not on every sleeping sample.
			if (isSleeping == false && sleepCondition == true)
			{
				CheckIntersectingIfNotSelected();
			}
			isSleeping = sleepCondition;

			// The mirror body is checked only when it exists and its GameObject is active.
			if (IsUnstable(rBody) || (mirrorRBody && mirrorRBody.gameObject.activeSelf && IsUnstable(mirrorRBody)))
			{
				TryDissolve();
			}
		}

		/// <summary>
		/// Distance is squared before the comparison, so a threshold of 0.1 accepts offsets up to
		/// about 0.32 units.
		/// </summary>
		public bool IsPositionWithinErrorThreshold(Vector3 position)
		{
			return (transform.position - position).sqrMagnitude <= positionErrorThreshold;
		}

		public bool IsPositionWithinErrorThreshold(Vector3 position, Vector3 mirrorPosition)
		{
			if (MirrorTransform == null)
			{
				return IsPositionWithinErrorThreshold(position);
			}
			return IsPositionWithinErrorThreshold(position) &&
				(MirrorTransform.transform.position - mirrorPosition).sqrMagnitude <= positionErrorThreshold;
		}

		/// <summary>
		/// Quaternion.Angle returns the smallest angle between the two rotations, so 359 and 1
		/// degrees differ by 2.
		/// </summary>
		public bool IsRotationWithinErrorThreshold(Quaternion rotation)
		{
			return Quaternion.Angle(transform.rotation, rotation) <= rotationErrorThreshold;
		}

		public bool IsHint()
		{
			return currentState == blockHintState;
		}

		public void OnBeginDrag()
		{
			blockSelectedState.OnBeginDrag();
		}

		public void OnEndDrag()
		{
			blockSelectedState.OnEndDrag();
		}

		/// <summary>
		/// When the camera is upside down, every direction is reversed so that pad input matches
		/// what appears on screen. A selected block steps through grid cells, and an unselected
		/// block passes focus to a neighbouring block.
		/// </summary>
		public void OnMove(AxisEventData eventData)
		{
			bool upsideDown = Camera.main.transform.localEulerAngles.z > 150;
			if (upsideDown)
			{
				switch (eventData.moveDir)
				{
					case MoveDirection.Up:
						eventData.moveDir = MoveDirection.Down;
						break;
					case MoveDirection.Down:
						eventData.moveDir = MoveDirection.Up;
						break;
					case MoveDirection.Left:
						eventData.moveDir = MoveDirection.Right;
						break;
					case MoveDirection.Right:
						eventData.moveDir = MoveDirection.Left;
						break;
				}
			}

			if (currentState == blockSelectedState)
			{
				// A selected block outside the grid snaps to the corner nearest the top of the
				// screen, shows its error particles, and ignores this move.
				if (IsInGrid() == false)
				{
					if (upsideDown)
					{
						transform.position = new Vector3(GridMinX, GridMinY, 0f);
					}
					else
					{
						transform.position = new Vector3(GridMaxX, GridMaxY, 0f);
					}
					OriginalErrorState.SetActive(true);
					if (MirrorErrorState != null)
					{
						MirrorErrorState.SetActive(true);
					}
					return;
				}

				switch (eventData.moveDir)
				{
					case MoveDirection.Up:
						if (transform.position.y < GridMaxY - 0.5f)
						{
							// Example: from the cell at y = -1.13, -1.13 lies between -1.5 and 0,
							// so the step is 2.26 and lands on 1.13 across the mirror line. Moves
							// up stop once y reaches 6.63 or more, so the top row at 7.13 goes no
							// higher.
							if (transform.position.y > -GridStepSize + 0.5f && transform.position.y < 0f)
							{
								// Trying to move to where the mirror line is
								transform.Translate(Vector3.up * (GridStepSize + GridMirrorLineSize), Space.World);
							}
							else
							{
								transform.Translate(Vector3.up * GridStepSize, Space.World);
							}
						}
						break;
					case MoveDirection.Down:
						if (transform.position.y > GridMinY + 0.5f)
						{
							if (transform.position.y > 0f && transform.position.y < GridStepSize - 0.5f)
							{
								// Trying to move to where the mirror line is
								transform.Translate(Vector3.down * (GridStepSize + GridMirrorLineSize), Space.World);
							}
							else
							{
								transform.Translate(Vector3.down * GridStepSize, Space.World);
							}
						}
						break;
					case MoveDirection.Left:
						if (transform.position.x > GridMinX + 0.5f)
						{
							transform.Translate(Vector3.left * GridStepSize, Space.World);
						}
						break;
					case MoveDirection.Right:
						// Horizontal moves have no mirror gap. A step from x = 9 is blocked
						// because 9 is not below 8.5.
						if (transform.position.x < GridMaxX - 0.5f)
						{
							transform.Translate(Vector3.right * GridStepSize, Space.World);
						}
						break;
				}
			}
			// Check if this is the currently selected block
			else if (currentState == blockUnselectedState)
			{
				// Find the next button in that direction
				GameObject nextBlockButton = GetNextBlock(eventData.moveDir, transform);
				// Horizontal moves with no block in that direction wrap to the next available
				// block button. Vertical moves with no block there leave the selection unchanged.
				if (nextBlockButton == null)
				{
					if (eventData.moveDir == MoveDirection.Right || eventData.moveDir == MoveDirection.Left)
					{
						// Loop to the next closest block
						BlockButtonController next = BlockButtonController.GetNextAvailableBlockButton();
						if (next != null)
						{
							nextBlockButton = next.gameObject;
						}
					}
				}
				if (nextBlockButton != null)
				{
					EventSystem.current.SetSelectedGameObject(nextBlockButton);
				}
			}
		}

		public void OnConfirmButton(BaseEventData eventData)
		{
			// Check if this GameObject is the top selected game object, this means other UI game objects on top ignore the buttons.
			// Needed because if you have a dialogue open and switch blocks via bumper buttons, OnConfirm will be invoked.
			if (uiControlTransform.gameObject.activeSelf)
			{
				// This is the currently selected block
				if (currentState == blockSelectedState)
				{
					if (matchTarget != null)
					{
						matchTarget.CheckPosition(true);
					}
					// A selected block first has its target position checked and is then
					// deselected, but only if its body is kinematic.
					TryDeselect();
				}
				// Select this block for dragging
				else if (currentState == blockUnselectedState)
				{
					PointerEventData pe = new PointerEventData(EventSystem.current);
					ExecuteEvents.Execute(gameObject, pe, ExecuteEvents.pointerDownHandler);
				}
			}
		}

		public void OnDismissButton(BaseEventData eventData)
		{
			// Check if this GameObject is the top selected game object, this means other UI game objects on top ignore the buttons.
			// Needed because if you have a dialogue open and switch blocks via bumper buttons, OnConfirm will be invoked.
			if (uiControlTransform.gameObject.activeSelf)
			{
				if (matchTarget != null)
				{
					matchTarget.onMismatch.Invoke();
				}
				// DismissBlock rewinds this block's position. Focus then moves to the nearest
				// visible block in any direction, because None accepts every direction.
				DismissBlock();

				GameObject nextBlockButton = GetNextBlock(MoveDirection.None, transform);
				if (nextBlockButton == null)
				{
					// Fallback to first available block
					BlockButtonController next = BlockButtonController.GetNextAvailableBlockButton(false, true);
					if (next != null)
					{
						nextBlockButton = next.gameObject;
					}
				}
				if (nextBlockButton != null)
				{
					EventSystem.current.SetSelectedGameObject(nextBlockButton);
				}
			}
		}

		/// <summary>
		/// An in-grid position is stored in the static spawnPosition so the block spawned from
		/// nextBlockButton appears at the same cell. A selected block is destroyed first, and the
		/// confirm press is then forwarded to the next button.
		/// </summary>
		public void OnSwapBlock(BaseEventData eventData, GameObject nextBlockButton)
		{
			if (IsInGrid())
			{
				spawnPosition = transform.position;
			}

			if (currentState == blockSelectedState)
			{
				TryDestroyWithoutSound();
			}
			ExecuteEvents.Execute<IConfirmButtonHandler>(nextBlockButton, eventData, (x, y) => x.OnConfirmButton(eventData));
		}

		public void OnRotateBlock(BaseEventData eventData, float axisData)
		{
			if (currentState == blockSelectedState)
			{
				// Positive axis values rotate clockwise. Zero and negative values rotate
				// anti-clockwise.
				if (axisData > 0f)
				{
					RotateBlock(true);
				}
				else
				{
					RotateBlock(false);
				}

				if (matchTarget != null)
				{
					matchTarget.CheckRotation();
				}
			}
		}

		public void OnDrop(BaseEventData eventData)
		{
			if (currentState == blockSelectedState)
			{
				ChangeState(blockUnselectedState);
				return;
			}
		}

		/// <summary>
		/// Requires a RewindPosition component on this object, since its result is used without a
		/// null check.
		/// </summary>
		public void DismissBlock()
		{
			destroyeAudio.PlayRandomClip();
			GetComponent<RewindPosition>().Rewind();
		}

		public void RotateBlock(bool clockwise)
		{
			rotationsAnalytics.Increment(1);
			if (clockwise)
			{
				dotweenAnimator.PlayAnimation(rotateClockwise);
            }
            else
			{
				dotweenAnimator.PlayAnimation(rotateAntiClockwise);
            }
		}

		/// <summary>
		/// Allows a 0.5-unit margin beyond the outer cell centres. For example, x = 9.4 is inside
		/// the grid and x = 9.6 is outside.
		/// </summary>
		public bool IsInGrid()
		{
			return transform.position.x <= GridMaxX + 0.5f &&
				transform.position.x >= GridMinX - 0.5f &&
				transform.position.y <= GridMaxY + 0.5f &&
				transform.position.y >= GridMinY - 0.5f;
		}

		/// <summary>
		/// Skips hidden blocks and hints. Without fromTransform, Left returns the rightmost block
		/// and Right the leftmost, and any other direction returns the first visible block in list
		/// order. With fromTransform, the result is the closest other block that lies more than 0.5
		/// units in the given direction.
		/// </summary>
		public static GameObject GetNextBlock(MoveDirection direction, Transform fromTransform = null)
		{
			GameObject closestGameObject = null;
			float closestPosition = 0f;

			// Locate the first block in the direction - this is for D-Pad typically
			if (fromTransform == null)
			{
				for (int i = 0; i < controllers.Count; ++i)
				{
					if (controllers[i].animator.GetBool("Showing") == false || controllers[i].IsHint())
					{
						continue;
					}

					if (closestGameObject == null)
					{
						closestGameObject = controllers[i].gameObject;
						closestPosition = controllers[i].transform.position.x;
					}
					else
					{
						// The comparison uses x positions: when moving Left, a larger x replaces
						// the current choice. For blocks at x = -3, 1 and 5, Left returns the one
						// at 5.
						if (controllers[i].transform.position.x > closestPosition && direction == MoveDirection.Left)
						{
							closestGameObject = controllers[i].gameObject;
							closestPosition = controllers[i].transform.position.x;
						}
						else if (controllers[i].transform.position.x < closestPosition && direction == MoveDirection.Right)
						{
							closestGameObject = controllers[i].gameObject;
							closestPosition = controllers[i].transform.position.x;
						}
					}
				}
				return closestGameObject;
			}
			// Find the closest block in the direction from the passed in block
			for (int i = 0; i < controllers.Count; ++i)
			{
				if (controllers[i].animator.GetBool("Showing") == false || controllers[i].IsHint())
				{
					continue;
				}

				// The 0.5 margin excludes blocks in the same row or column. For example, from y =
				// 1.13 a block at 1.4 does not count as being above, but one at 3.13 does.
				bool validDirection = direction == MoveDirection.None ||
					(direction == MoveDirection.Up && controllers[i].transform.position.y > fromTransform.position.y + 0.5f) ||
					(direction == MoveDirection.Down && controllers[i].transform.position.y < fromTransform.position.y - 0.5f) ||
					(direction == MoveDirection.Left && controllers[i].transform.position.x < fromTransform.position.x - 0.5f) ||
					(direction == MoveDirection.Right && controllers[i].transform.position.x > fromTransform.position.x + 0.5f);

				if (controllers[i].transform != fromTransform && validDirection)
				{
					if (closestGameObject == null)
					{
						closestGameObject = controllers[i].gameObject;
						closestPosition = (closestGameObject.transform.position - fromTransform.position).sqrMagnitude;
					}
					else
					{
						float positionDif = (controllers[i].transform.position - fromTransform.position).sqrMagnitude;
						// Distances are compared squared. Because the comparison is strict,
						// equally close blocks keep the one found earlier in the list.
						if (positionDif < closestPosition)
						{
							closestGameObject = controllers[i].gameObject;
							closestPosition = positionDif;
						}
					}
				}
			}
			return closestGameObject;
		}

		/// <summary>
		/// Only bodies left to physics are checked, and the hint status is refreshed after each
		/// check.
		/// </summary>
		private void CheckIntersectingIfNotSelected()
		{
			if (rBody.isKinematic == false)
			{
				CheckIntersecting();
				HintsManager.UpdateHintsStatus();
			}
		}

		/// <summary>
		/// Only a sleeping, living body can be unstable, and it is unstable when it is tilted or
		/// off a cell centre. For example, z = 50 rounds to 90, which is 40 degrees off and over
		/// the default 10. x = 4 gives |0 - 1| = 1, which is more than 0.1, while x = 3 or x = -3
		/// gives 0 because x lies on a centre.
		/// </summary>
		private bool IsUnstable(Rigidbody2D rBody)
		{
			var r = Mathf.Abs(rBody.transform.eulerAngles.z);
			return dead == false && isSleeping == true &&
				(Mathf.Abs((Mathf.Round(r / 90f) * 90f) - r) > rotationErrorThreshold ||
				Mathf.Abs(Mathf.Abs(rBody.position.x % GridStepSize) - 1f) > positionErrorThreshold);
		}

		/// <summary>
		/// Stable means a non-kinematic body that is sleeping. If reading the body throws, the
		/// error is logged and the sleeping flag alone decides.
		/// </summary>
		private bool IsStable()
		{
			try
			{
				return rBody.isKinematic == false && isSleeping == true;
			}
			catch (System.NullReferenceException e)
			{
				Debug.LogError(e.Message);
				return isSleeping;
			}
		}

		/// <summary>
		/// Does nothing when the target is already the current state or the block is a hint.
		/// Otherwise it calls Exit on the old state before Enter on the new one.
		/// </summary>
		private void ChangeState(BaseBlockState state)
		{
			if (currentState != state && currentState != blockHintState)
			{
				currentState.Exit();
				currentState = state;
				currentState.Enter();
			}
		}
	}
}
