/*
 * Lets the pointer drag an object. A pointer-down marks it selected, makes its Rigidbody kinematic
 * and optionally disables its colliders. Update then moves draggingTransform to the pointer each
 * frame while Fire1 stays held. Releasing Fire1 during a drag sends a synthetic pointer-up, so the
 * overridable OnPointerUp, including the snapping subclasses' versions, ends the drag. Initialize
 * runs from Awake and must finish before any drag, because it resolves the input object, the
 * dragged transform and its colliders.
 */
using Zenrovan.UserInput;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Zenrovan.Control
{
    public class Dragable : Selectable, IPointerUpHandler, IPointerDownHandler, IInitializable
    {
        [Tooltip("Object to generate input values from, must inherit IInput")]
        [SerializeField][Header("Dragging")]
        private Object inputObject;

        [Tooltip("The actual transform that we move around once the collider is selected, uses this transform by default")]
        [SerializeField] protected Transform draggingTransform;
        [Tooltip("If we should remove the parent when dragged")]
		[SerializeField]
		protected bool clearParentWhenDrag;

        protected Rigidbody rBody;
        private Collider[] colliders;

        /// <summary>
        /// Offset from the pointer's drag position to the object at grab time. It is added back
        /// each frame so the object does not jump its pivot onto the pointer.
        /// </summary>
        private Vector3 dragOffset;

        [Tooltip("If we should disable the colliders when dragging")]
		[SerializeField]
		protected bool disableColliders = true;
		[Tooltip("If we should maintain pointer offset when dragging")]
		[SerializeField]
		private bool maintainPointerOffset = true;

        protected IInput Input { get; set; }
        public bool Initialized => false;

        protected virtual void Awake()
        {
            Initialize();
        }

        private void OnValidate()
        {
            Input = inputObject.Validate<IInput>();
        }

        protected virtual void Update()
        {
            if(Selected)
            {
                // Polling the button rather than waiting for a pointer-up event ends the drag even
                // when the release happens off the object.
                if (!Input.GetButton("Fire1"))
                {
                    ForceDeselect();
                }
                else
                {
                    UpdateMovement();
                }
            }
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (isDestroying)
                return;

            OnSelect();
            Select();
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (isDestroying)
                return;

            OnRelease();
            Selected = false;
            EnablePhysics(true);

            if(disableColliders)
            {
                EnableColliders(true);
            }
        }

        /// <summary>
        /// Force this component to be dragged, must be called after Awake
        /// </summary>
        public void ForceSelect()
        {
            var fakePointerEvent = new PointerEventData(EventSystem.current);
            // Dispatching through ExecuteEvents rather than calling OnPointerDown directly reaches
            // every pointer-down handler on this GameObject, so overrides run as they would for a
            // real click.
            ExecuteEvents.Execute(gameObject, fakePointerEvent, ExecuteEvents.pointerDownHandler);
        }

        /// <summary>
        /// Force this component to be un-dragged, must be called after Awake
        /// </summary>
        public void ForceDeselect()
        {
            var fakePointerEvent = new PointerEventData(EventSystem.current);
            ExecuteEvents.Execute(gameObject, fakePointerEvent, ExecuteEvents.pointerUpHandler);
        }

        public void Initialize()
        {
            Input = inputObject.Validate<IInput>();

            if(!draggingTransform)
            {
                draggingTransform = transform;
            }

            // The Rigidbody and colliders come from draggingTransform rather than this object, so
            // a handle can drag another transform. A missing Rigidbody makes EnablePhysics do
            // nothing.
            rBody = draggingTransform.GetComponent<Rigidbody>();

			// Includes draggingTransform's own collider. Colliders that are inactive at this
			// moment are not collected and so are never toggled.
			colliders = draggingTransform.GetComponentsInChildren<Collider>();
        }

		private void UpdateMovement()
		{
			if(draggingTransform is RectTransform)
			{
				draggingTransform.position = GetUIDragPosition() + dragOffset;
			}
			else
			{
				// Get the position offset by current world space position
                draggingTransform.position = GetDragPosition()  + dragOffset;
			}
            
		}

		private void Select()
		{
			Selected = true;
			EnablePhysics(false);

			if(disableColliders)
			{
				EnableColliders(false);
			}

			if(maintainPointerOffset)
			{
				// Taken before any reparenting below; SetParent keeps world position by default,
				// so the offset stays valid. With the option off, the offset keeps its last value,
				// which is zero unless an earlier drag set it.
				dragOffset = draggingTransform.position - (draggingTransform is RectTransform ? GetUIDragPosition() : GetDragPosition());
			}

			if(clearParentWhenDrag)
			{
                if (draggingTransform is RectTransform)
                {
                    draggingTransform.SetParent(draggingTransform.root);
                }
                else
                {
                    draggingTransform.SetParent(null);
                }
			}
		}

		protected void EnablePhysics(bool enabled)
		{
			if(rBody)
			{
				// Kinematic while dragged so the simulation does not fight the direct position
				// writes.
				rBody.isKinematic = !enabled;
			}
		}

		protected void EnableColliders(bool enabled)
		{
			if(disableColliders)
			{
				for (int i = 0; i < colliders.Length; i++)
				{
					colliders[i].enabled = enabled;
				}
			}
		}

		private Vector3 GetDragPosition()
		{
			// ScreenToWorldPoint needs a depth, so the object's depth along the camera's forward
			// axis is used. This keeps the object on a plane facing the camera at its current
			// distance.
			return CameraManager.Current.ScreenToWorldPoint(new Vector3 (
				Input.mousePosition.x, 
				Input.mousePosition.y, 
				//The z component should be equal to the distance from the camera to this object (using the camera to calculate this)
				CameraManager.Current.transform.InverseTransformPoint(draggingTransform.position).z
			));
		}

        private Vector3 GetUIDragPosition()
        {
            // Pointer screen coordinates are used directly as the world position, which matches a
            // screen-space overlay canvas where world units are pixels.
            return Input.mousePosition;
        }
    }
}
