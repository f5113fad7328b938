/*
 * Extends Dragable so a held piece snaps to whatever node sits under the pointer. While Selected,
 * Update casts a ray each frame from the current camera against nodeLayerMask, including trigger
 * colliders. It attaches the NodeTraveller to the hit node, or detaches it on a miss. The hit is
 * kept in monitoredNode so OnPointerUp knows whether the drag should end attached.
 */
using Zenrovan.Control;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Zenrovan.Generation.Building
{
    /// <summary>
    /// Can allow nodes to be dragged
    /// </summary>
    [RequireComponent(typeof(NodeTraveller))]
    public class NodeDragable : Dragable
    {
        /// <summary>
        /// The layermask to snap to
        /// </summary>
        [Tooltip("The layermask to snap to")]
        [SerializeField]
        private LayerMask nodeLayerMask;

        /// <summary>
        /// the node we're currently monitoring
        /// </summary>
        private Transform monitoredNode;

        /// <summary>
        /// The traveller associated with this node
        /// </summary>
        private NodeTraveller nodeTraveller;

        #region Methods
        /// <summary>
        /// Awake is called wheen the object is being created
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            nodeTraveller = GetComponent<NodeTraveller>();
        }

        /// <summary>
        /// Update is called once per frame
        /// </summary>
        protected override void Update()
        {
            // if we have no connected node
            if (!nodeTraveller.ConnectedNode)
            {
                // The base Update runs only while no node is connected, so an attached piece is
                // left where the node alignment placed it.
                base.Update();
            }

            // if we're selected
            if (Selected)
            {
                // reset the node
                monitoredNode = null;

                // Create a ray from the mouse position
                Ray ray = CameraManager.Current.ScreenPointToRay(Input.mousePosition);

                // Raycast to the node layermask
                if (Physics.Raycast(ray, out RaycastHit hit, Mathf.Infinity, nodeLayerMask, QueryTriggerInteraction.Collide))
                {
                    // we're now monitoring the node
                    monitoredNode = hit.collider.transform;

                    // try and attach to the node
                    nodeTraveller.TryAttach(monitoredNode);
                }
                else
                {
                    // otherwsie we have no node, detach if we need to
                    nodeTraveller.TryDetach();
                }
            }
        }

        /// <summary>
        /// Allows the mouse button to go down on the object
        /// </summary>
        /// <param name="eventData"></param>
        public override void OnPointerDown(PointerEventData eventData)
        {
            // Pressing a piece frees it from its current node, so it starts the drag unattached.
            base.OnPointerDown(eventData);

            // try to detach from the node
            nodeTraveller.TryDetach();
        }

        /// <summary>
        /// Allows the mouse button to release on the object
        /// </summary>
        /// <param name="eventData"></param>
        public override void OnPointerUp(PointerEventData eventData)
        {
            // if there is no monitored node to snap to
            if (!monitoredNode)
            {
                // do the base
                base.OnPointerUp(eventData);

                // detach from any nodes
                nodeTraveller.TryDetach();
                // With no node under the pointer, the release falls back to the base behaviour and
                // the piece ends up detached.
                return;
            }

            // if we're quitting there is no point in continuing
            if (isDestroying)
            {
                return;
            }

            // With a node under the pointer, the base release is skipped. Selection is dropped and
            // colliders are restored here, which leaves the traveller attached where Update
            // snapped it.
            Selected = false;

            if (disableColliders)
            {
                EnableColliders(true);
            }
        }
        #endregion
    }
}
