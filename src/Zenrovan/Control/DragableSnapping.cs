/*
 * Drags an object onto target transforms found by a raycast against snappingLayermask. The ray
 * comes either from the pointer or through this object's own screen position. While selected, the
 * object moves to the target's position, optionally reparents under the target, its parent or its
 * root, and rounds its rotation. Pointer-up over a target ends the drag with onSnap and optionally
 * keeps physics off; otherwise the normal release runs.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace Zenrovan.Control
{
    public class DragableSnapping : Dragable
    {
        [Tooltip("If when we release we are snapping to another object, then become a child/sibling of that object")]
        [SerializeField][Header("Snapping")]
        private ParentSetting setParentMode = ParentSetting.NONE;
        [Tooltip("Which axis to snap rotation on")]
        [SerializeField]
        private RotationAxisToggle rotationSnapping;
        [Tooltip("The amount that we snap rotation values to")]
        [SerializeField]
        private float snapRounding = 90;
        [Tooltip("If we should ignore snapping if the collider we are snapping to has children (helps to make sure only one object snaps at a time)")]
        [SerializeField]
        private bool ignoreSnappingIfHasChildren;
        [Tooltip("If the dragable should move smoothly until it is released")]
        [SerializeField]
        private bool onlySnapWhenReleased;
        [Tooltip("If we should disable the rigidbod when we snap")]
        [SerializeField]
        private bool disablePhysicsOnSnap;
        [Tooltip("The layermask to snap to")]
        [SerializeField]
        private LayerMask snappingLayermask;
        [Tooltip("The mode for snapping to objects")]
        [SerializeField]
        private SnapToMode mode;
        [Tooltip("Listeners for when we snap to a target")]
        [SerializeField]
        public UnityEvent onSnap;

        protected Transform snappedObject;
        public bool IsSnapped => snappedObject;
        public Transform SnappedObject { get => snappedObject; set { snappedObject = value; } }


        protected override void Update()
        {
            base.Update();

            if (Selected)
            {
                //Stop parenting
                if (setParentMode != ParentSetting.NONE)
                {
                    // Clearing the parent every selected frame means a target left behind no
                    // longer owns the object. It is reparented below only if the ray still hits a
                    // target.
                    draggingTransform.SetParent(null);
                }

                Ray ray;

                if (mode == SnapToMode.POINTER_POSITION)
                {

                    ray = CameraManager.Current.ScreenPointToRay(Input.mousePosition);
                }
                else
                {
                    // Projects this object's world position to the screen and back into a ray. The
                    // hit is then whatever lies behind the object from the camera's view,
                    // independent of the pointer.
                    ray = CameraManager.Current.ScreenPointToRay(CameraManager.Current.WorldToScreenPoint(transform.position));
                }

                //Snapping
                RaycastHit hit;
                // If we find a valid target to snap to
                if (Physics.Raycast(ray, out hit, Mathf.Infinity, snappingLayermask, QueryTriggerInteraction.Collide))
                {
                    //If the target to snap to has children, and we should ignore that
                    if (ignoreSnappingIfHasChildren && hit.collider.transform.childCount > 0)
                    {
                        // Returns early so position, parent and rotation are left untouched, and a
                        // release then takes the unsnapped path.
                        snappedObject = null;
                        return;
                    }

                    snappedObject = hit.collider.transform;

                    //If we should just move the object then when we release it
                    if (!onlySnapWhenReleased)
                    {
                        draggingTransform.position = snappedObject.position;
                    }

                    //Set parenting
                    if (setParentMode != ParentSetting.NONE && snappedObject)
                    {
                        Transform parent;

                        switch (setParentMode)
                        {
                            case ParentSetting.CHILD:
                                parent = snappedObject;
                                break;
                            case ParentSetting.SIBLING:
                                parent = snappedObject.parent;
                                break;
                            default:
                                // Any setting other than CHILD and SIBLING reaches this branch,
                                // since NONE was excluded above, and parents to the target's root.
                                parent = snappedObject.root;
                                break;
                        }

                        draggingTransform.SetParent(parent);

                        // Wake up rigidbody to recalculate center of mass
                        var rBody = transform.root.GetComponent<Rigidbody>();

                        if (rBody)
                        {
                            rBody.WakeUp();
                        }
                    }

                    //Snap rotation
                    SnapRotation();
                }
                else
                {
                    snappedObject = null;
                }
            }
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            if (isDestroying)
                return;

            // A release with no target takes the base path, which restores physics and colliders.
            if (!snappedObject)
            {
                base.OnPointerUp(eventData);
            }
            else if (Selected)
            {
                Selected = false;
                EnablePhysics(!disablePhysicsOnSnap);
                EnableColliders(!disablePhysicsOnSnap);

                if (onlySnapWhenReleased)
                {
                    draggingTransform.position = snappedObject.position;
                }

                onSnap.Invoke();
            }
        }

        private void SnapRotation()
        {
            float x, y, z;
            //Use quaternions
            if (snapRounding == 0)
            {
                // With snapRounding 0, each enabled component is copied raw from the target's
                // quaternion and the rest are kept from the current one. Enabling all four copies
                // the target's rotation exactly.
                x = rotationSnapping.x ? snappedObject.rotation.x : draggingTransform.rotation.x;
                y = rotationSnapping.y ? snappedObject.rotation.y : draggingTransform.rotation.y;
                z = rotationSnapping.z ? snappedObject.rotation.z : draggingTransform.rotation.z;
                var w = rotationSnapping.w ? snappedObject.rotation.w : draggingTransform.rotation.w;

                draggingTransform.rotation = new Quaternion(x, y, z, w);
            }
            //Use euler angles
            else
            {
                // Rounds Euler angles to multiples of snapRounding. With 90, a y of 130 gives
                // 1.44, rounded to 1, so 90; a y of 140 gives 1.56, rounded to 2, so 180.
                x = rotationSnapping.x ? Mathf.Round(draggingTransform.eulerAngles.x / snapRounding) * snapRounding : draggingTransform.eulerAngles.x;
                y = rotationSnapping.y ? Mathf.Round(draggingTransform.eulerAngles.y / snapRounding) * snapRounding : draggingTransform.eulerAngles.y;
                z = rotationSnapping.z ? Mathf.Round(draggingTransform.eulerAngles.z / snapRounding) * snapRounding : draggingTransform.eulerAngles.z;

                draggingTransform.rotation = Quaternion.Euler(new Vector3(x, y, z));
            }
        }

        /// <summary>
        /// Chooses the ray origin for finding snap targets: the pointer, or this object's own
        /// screen position.
        /// </summary>
        private enum SnapToMode
        {
            POINTER_POSITION,
            TRANSFORM_POSITION
        }
    }
}
