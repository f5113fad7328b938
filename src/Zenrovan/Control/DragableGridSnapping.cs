/*
 * Adds grid snapping to the drag. While selected, each frame casts a ray from the pointer against
 * snappingLayermask; on a hit, it rounds the hit point to the grid and either jumps there at once
 * or keeps the point for release. On pointer-up, a snapped drag ends without calling the base
 * release, leaving physics and colliders off if disablePhysicsOnSnap is set, and raises onSnap. An
 * unsnapped drag falls back to the normal release.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace Zenrovan.Control
{
    public class DragableGridSnapping : Dragable
    {
        [Tooltip("The size of the grid cells to snap to")]
        [SerializeField][Header("Snapping")]
        private float snapSize = 1;
        [Tooltip("If we should disable the rigidbod when we snap")]
        [SerializeField]
        private bool disablePhysicsOnSnap;
        [Tooltip("If the dragable should move smoothly until it is released")]
        [SerializeField]
        private bool onlySnapWhenReleased;
        [Tooltip("The layermask to snap to")]
        [SerializeField]
        private LayerMask snappingLayermask;

        [Tooltip("Listeners for when we snap to a target")]
        [SerializeField]
        public UnityEvent onSnap;

        protected Collider snappedObject;
        private Vector3 snapPosition;
        public bool IsSnapped => snappedObject;
        public Collider SnappedObject => snappedObject;

        protected override void Update()
        {
            base.Update();

            // Runs after base.Update, which may already have ended the drag this frame, so no ray
            // is cast after release.
            if (Selected)
            {
                Ray ray = CameraManager.Current.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;

                if (Physics.Raycast(ray, out hit, Mathf.Infinity, snappingLayermask, QueryTriggerInteraction.Collide))
                {
                    snappedObject = hit.collider;
                    // Rounds each coordinate to a multiple of snapSize. With snapSize 0.5, a hit x
                    // of 1.3 gives 1.3 / 0.5 = 2.6, rounded to 3, so x becomes 1.5. snapSize is
                    // expected to be non-zero.
                    snapPosition = SnapPosition(hit.point);

                    if(!onlySnapWhenReleased)
                    {
                        draggingTransform.position = snapPosition;
                    }
                }
                else
                {
                    snappedObject = null;
                }
            }
        }

        private Vector3 SnapPosition(Vector3 position)
        {
            return new Vector3(Mathf.Round(position.x / snapSize) * snapSize, 
                Mathf.Round(position.y / snapSize) * snapSize, 
                Mathf.Round(position.z / snapSize) * snapSize);
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            if (isDestroying)
                return;

            if(!snappedObject)
            {
                base.OnPointerUp(eventData);
                return;
            }
            else if(Selected)
            {
                Selected = false;
                // EnableColliders only acts when disableColliders is set, so colliders that were
                // never turned off stay on either way.
                EnablePhysics(!disablePhysicsOnSnap);
                EnableColliders(!disablePhysicsOnSnap);

                if(onlySnapWhenReleased)
                {
                    draggingTransform.position = snapPosition;
                }

                onSnap.Invoke();
            }
        }
    }
}
