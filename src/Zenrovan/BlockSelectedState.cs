/*
 * Handles a block while the player holds it. Enter makes the bodies kinematic, raises sorting,
 * turns off sprite colliders, switches on trigger groups and shows the control circle; Exit undoes
 * these, checks intersections and may dismiss the block. Each update, under a mouse, the overlap
 * colliders shift to the snap point, and trigger groups turn on or off as the block joins or
 * leaves the grid, tracked in onGrid. Drag hooks dismiss a fast throw. AutoDeselect and
 * CancelDeselect drive the error-state visuals and a timer that ends in OnDeselect.
 */
using System;
using Zenrovan.Collections.InventorySystem;
using Zenrovan.Control;
using Zenrovan.FauxPhysics.Triggers;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenrovan.Audio;
using UnityEngine.EventSystems;
using Random = UnityEngine.Random;

namespace Zenrovan
{
	[Serializable]
	public class BlockSelectedState : BaseBlockState
	{
		/// <summary>
		/// The mirrored renderer gets one less (34), so the original draws above it.
		/// </summary>
		private const int SelectedSortingOrder = 35;
		private const int UnselectedSortingOrder = 0;
		
		/// <summary>
		/// Drag speed in world units per second above which an unsnapped drop dismisses the block.
		/// </summary>
		private const float dragRewindSpeedThreshold = 25;
		
		[SerializeField]
		private GameObject circleUiControl;
		
		private DragableSnapping dragableSnapping;
		private Rigidbody2D rBody;
		private Rigidbody2D mirrorRBody;

		private Vector2 defaultColliderOffset;
		private Vector2 defaultMirroredColliderOffset;
		private Collider2D overlapCollider;
		private Collider2D mirroredOverlapCollider;
		private Collider2D[] spriteColliders;
		private TriggerGroup[] triggerGroups;

		private Animator originalErrorStateAnimator;
		private Animator mirrorErrorStateAnimator;
		/// <summary>
		/// Kept so a new AutoDeselect or a CancelDeselect can stop the running timer.
		/// </summary>
		private Coroutine deselectTimer;

		private float dragStartTime;
		private Vector2 dragStartPosition;
		/// <summary>
		/// Holds the last seen snapped state, so CheckGridState acts only on changes; starting true
		/// means an unsnapped block's first check turns the triggers off.
		/// </summary>
		private bool onGrid = true;
		
		/// <summary>
		/// Must be called in place of the base Initialize; it caches the components and the default
		/// collider offsets that ResetColliderOffset restores. Mirror parts may be null.
		/// </summary>
		public void Initialize (BlockController controller, Rigidbody2D rBody, Rigidbody2D mirrorRBody) {
			Initialize(controller);
			this.rBody = rBody;
			this.mirrorRBody = mirrorRBody;
			this.triggerGroups = controller.GetComponentsInChildren<TriggerGroup>(true);
			this.dragableSnapping = controller.GetComponent<DragableSnapping>();
			this.originalErrorStateAnimator = controller.OriginalErrorState.GetComponent<Animator>();
			this.overlapCollider = controller.GetComponent<Collider2D>();
			this.defaultColliderOffset = overlapCollider.offset;

			if (mirrorRBody != null) {
				this.mirroredOverlapCollider = mirrorRBody.GetComponent<Collider2D>();
				this.defaultMirroredColliderOffset = mirroredOverlapCollider.offset;
			}

			if (controller.MirrorErrorState != null) {
				this.mirrorErrorStateAnimator = controller.MirrorErrorState.GetComponent<Animator>();
			}
			
			// Slot 0 holds the block renderer's collider, slot 1 the mirrored one or null; the
			// loops in Enter and Exit skip null.
			spriteColliders = new Collider2D[2];
			spriteColliders[0] = controller.BlockRenderer.GetComponent<Collider2D>();
			if(blockController.MirroredRenderer != null)
			{
				spriteColliders[1] = controller.MirroredRenderer.GetComponent<Collider2D>();
			}
		}

		public override void IntervalUpdate ()
		{
			blockController.CheckBlockStability();
		}

		public override void NewUpdate ()
		{
			SnapOverlapColliders();
			CheckGridState();
		}

		public override void Enter ()
		{
			dragableSnapping.SnappedObject = null;
			// Kinematic and asleep so physics does not move the block while it is held.
			rBody.isKinematic = true;
			rBody.Sleep();
			blockController.BlockRenderer.sortingLayerName = "Character";
			blockController.BlockRenderer.sortingOrder = SelectedSortingOrder;
			
			if (mirrorRBody != null) {
				mirrorRBody.isKinematic = true;
				mirrorRBody.Sleep();
			}
			
			if (blockController.MirrorTransform != null) {
				blockController.MirrorTransform.enabled = true;
			}
			
			if (blockController.MirroredRenderer != null) {
				blockController.MirroredRenderer.sortingLayerName = "Character";
				blockController.MirroredRenderer.sortingOrder = SelectedSortingOrder - 1;
			}
			
			for (int i = 0; i < spriteColliders.Length; i++)
			{
				if(spriteColliders[i] != null)
				{
					spriteColliders[i].enabled = false;
				}
			}
			
			for (int i = 0; i < triggerGroups.Length; i++) {
				triggerGroups[i].gameObject.SetActive(true);
			}
			
			blockController.OriginalErrorState.SetActive(false);
			if (blockController.MirrorErrorState != null) {
				blockController.MirrorErrorState.SetActive(false);
			}
			
			// Exit sets z back to 0.
			blockController.UIControlTransform.localPosition = new Vector3(blockController.UIControlTransform.localPosition.x, blockController.UIControlTransform.localPosition.y, -0.5f);
			circleUiControl.SetActive(true);

			if (CursorController.UsingController) {
				// For controller. Prepare the controller to properly drag the block into grid on load.
				for (int i = 0; i < triggerGroups.Length; i++) {
					triggerGroups[i].enabled = true;
					triggerGroups[i].ManualCheckIntersecting();
				}
				// Trigger groups stay enabled here; with onGrid false, the first snapped frame
				// re-enables and rechecks them.
				onGrid = false;

				if (blockController.IsInGrid()) {
					blockController.OriginalErrorState.SetActive(true);
					if (blockController.MirrorErrorState != null) {
						blockController.MirrorErrorState.SetActive(true);
					}
				}
			}
		}

		public override void Exit ()
		{
			rBody.isKinematic = false;
			blockController.BlockRenderer.sortingLayerName = "Block";
			blockController.BlockRenderer.sortingOrder = UnselectedSortingOrder;

			// Only a Mirrored block gets its mirror body back to dynamic, though Enter made it
			// kinematic for any block.
			if (blockController.BlockType == BlockController.BlockBehaviour.Mirrored) {
				if (mirrorRBody != null) {
					mirrorRBody.isKinematic = false;
				}
			}
			
			if (blockController.MirrorTransform != null) {
				blockController.MirrorTransform.enabled = false;
			}
			
			if (blockController.MirroredRenderer != null) {
				blockController.MirroredRenderer.sortingLayerName = "BlockMirrored";
				blockController.MirroredRenderer.sortingOrder = UnselectedSortingOrder;
			}

			for (int i = 0; i < spriteColliders.Length; i++) {
				if (spriteColliders[i] != null) {
					spriteColliders[i].enabled = true;
				}
			}
			
			blockController.CancelDeselect();
			blockController.CheckIntersecting();

			// Under a mouse, releasing a block that is not snapped dismisses it; a controller
			// keeps it.
			if (!CursorController.UsingController && !dragableSnapping.IsSnapped) {
				blockController.DismissBlock();
			}
			
			for (int i = 0; i < triggerGroups.Length; i++) {
				triggerGroups[i].gameObject.SetActive(false);
			}
			
			blockController.UIControlTransform.localPosition = new Vector3(blockController.UIControlTransform.localPosition.x, blockController.UIControlTransform.localPosition.y, 0);
			circleUiControl.SetActive(false);
			
			ResetColliderOffset();
		}
		
		public override void OnDestroy() {
			blockController.OnDestroyBlock();
		}

		private void SnapOverlapColliders() {
			if (!CursorController.UsingController && dragableSnapping.SnappedObject != null) {
				// For Mouse Only
				Vector3 pos = dragableSnapping.SnappedObject.position;
				// The snap point goes into the block's local space and is added to the default
				// offset. For a plain block at (2,0) snapping to (3,1) with offset (0,0), the
				// collider offset becomes (1,1).
				Vector3 transformPoint = blockController.transform.InverseTransformPoint(pos);
				overlapCollider.offset = new Vector2(transformPoint.x + defaultColliderOffset.x, transformPoint.y + defaultColliderOffset.y);
				
				if (mirroredOverlapCollider != null && mirroredOverlapCollider.gameObject.activeSelf) {
					// x is negated for the mirrored collider, so the same example gives (-1,1)
					// plus its own default.
					mirroredOverlapCollider.offset = new Vector2(-transformPoint.x + defaultMirroredColliderOffset.x, transformPoint.y + defaultMirroredColliderOffset.y);
				}
			}
			else {
				ResetColliderOffset();
			}
		}
		
		/// <summary>
		/// Turns off trigger group if block is not placed on grid. Triggered in  Update
		/// </summary>
		private void CheckGridState () {
			// Joining the grid re-enables and rechecks the groups; leaving it disables them and
			// turns both error states on.
			if (!onGrid && dragableSnapping.IsSnapped) {
				for (int i = 0; i < triggerGroups.Length; i++) {
					triggerGroups[i].enabled = true;
					triggerGroups[i].ManualCheckIntersecting();
				}
				onGrid = true;
			}
			else if(onGrid && !dragableSnapping.IsSnapped) {
				for (int i = 0; i < triggerGroups.Length; i++) {
					triggerGroups[i].enabled = false;
				}
				blockController.SetMirrorErrorState(true);
				blockController.SetOriginalErrorState(true);
				onGrid = false;
			}
		}

		private void ResetColliderOffset() {
			overlapCollider.offset = defaultColliderOffset;
			
			if (mirroredOverlapCollider != null && mirroredOverlapCollider.gameObject.activeSelf) {
				mirroredOverlapCollider.offset = defaultMirroredColliderOffset;
			}
		}
		
		public void AutoDeselect() {
			// Error States
			if (!CursorController.UsingController || blockController.IsInGrid()) {
				blockController.OriginalErrorState.SetActive(true);

				// Mirror collider follows the y-pos as the object y-pos is changed when snapping
				if (blockController.MirrorErrorState != null) {
					// A snap point at y -2 shows the mirror error state; an unsnapped block at y
					// 0.5 does not.
					if ((dragableSnapping.SnappedObject != null && dragableSnapping.SnappedObject.position.y < 0)
						|| (dragableSnapping.SnappedObject == null && Mathf.Abs(blockController.transform.position.y) > 1)) { 
						blockController.MirrorErrorState.SetActive(true);
					}
				}
			}

			// Animations
			if (!CursorController.UsingController) {
				originalErrorStateAnimator.SetBool("Held", false);
				if (mirrorErrorStateAnimator && blockController.MirrorErrorState.activeInHierarchy) {
					mirrorErrorStateAnimator.SetBool("Held", false);       
				}

		        if (deselectTimer != null) {
			        blockController.StopCoroutine(deselectTimer);
		        }

				deselectTimer = blockController.StartCoroutine(StartDeselectTimer());
			}
		}

		public void CancelDeselect() {
			// Error States
			blockController.OriginalErrorState.SetActive(false);
			
			if (blockController.MirrorErrorState != null) {
				blockController.MirrorErrorState.SetActive(false);
			}
			
			// Animations
			if (blockController.OriginalErrorState.activeInHierarchy) {
				originalErrorStateAnimator.SetBool("Held", true);
			}
			
			if (mirrorErrorStateAnimator && blockController.MirrorErrorState.activeInHierarchy) {
				mirrorErrorStateAnimator.SetBool("Held", true);       
			}
			
			// Stopping the timer keeps OnDeselect from firing.
			if (deselectTimer != null) {
				blockController.StopCoroutine(deselectTimer);
			}
		}

		/// <summary>
		/// Invoked by BlockOnDrag control
		/// </summary>
		public void OnBeginDrag() {
			dragStartPosition = new Vector2(blockController.transform.position.x, blockController.transform.position.y);
			dragStartTime = Time.realtimeSinceStartup;
		}

		/// <summary>
		/// Invoked by BlockOnDrag control
		/// </summary>
		public void OnEndDrag() {
			float magnitude = 0;
			
			if (!dragableSnapping.IsSnapped) {
				// Make rewind
				float dragTime = Time.realtimeSinceStartup - dragStartTime;
				float distance = (new Vector2(blockController.transform.position.x, blockController.transform.position.y) - dragStartPosition).magnitude;
				magnitude = distance / dragTime;
				
				if (magnitude > dragRewindSpeedThreshold) {
					blockController.DismissBlock();
				}
			}
		}

		private IEnumerator StartDeselectTimer() {
			// Hints are updated after 0.1 s and OnDeselect runs 3 s later, 3.1 s in all, unless
			// the timer is stopped.
			yield return new WaitForSeconds(0.1f);
			
			HintsManager.UpdateHintsStatus();
			
			yield return new WaitForSeconds(3f);
			
			blockController.OnDeselect();
		}
	}
}
