/*
 * Attaches an object to Node connection points and keeps it parented to, and aligned with, the
 * node it holds. Awake gathers nodes from the object's own children for NodeData.Align to match
 * against, and ConnectedNode records the current attachment. Attachment is driven in one of three
 * ways: by callers such as NodeDragable (MANUAL), by trigger enter and exit messages
 * (TRIGGER_ENTER), or by LateUpdate watching for a parent change (PARENT_CHANGE). Every path goes
 * through TryAttach, where the Node decides availability, and then through Connect, which releases
 * the old node, reparents according to setParentMode and aligns the object.
 */
using UnityEngine;

namespace Zenrovan.Generation.Building
{
    /// <summary>
    /// A component that travels between nodes
    /// </summary>
    public class NodeTraveller : MonoBehaviour
    {
        /// <summary>
        /// If we should debug this component
        /// </summary>
        [SerializeField]
        [Tooltip("If we should debug this component")]
        private bool debug = false;

        /// <summary>
        /// The different modes for detecting nodes
        /// </summary>
        [SerializeField]
        [Tooltip("The different modes for detecting nodes")]
        private NodeDetectMode mode;

        /// <summary>
        /// Bounds of the object, we dont attach until a node is inside this
        /// </summary>
        [Tooltip("Bounds of the object, we dont attach until a node is inside this")]
        [DisplayIf("mode", NodeDetectMode.TRIGGER_ENTER)]
        [SerializeField]
        private Collider bounds;

        /// <summary>
        /// If we should set as child when attached
        /// </summary>
        [Tooltip("If we should set as child when attached")]
        [SerializeField]
        private ParentSetting setParentMode;

        /// <summary>
        /// The last parent transform of the object, this is used to detect when the parent has changed
        /// </summary>
        private Transform lastParent;

        #region Properties
        /// <summary>
        /// All the nodes that we can attach to
        /// </summary>
        public Node[] Nodes
        {
            get;
            private set;
        }

        /// <summary>
        /// The node we're currently attached to ( if any at all )
        /// </summary>
        public Node ConnectedNode
        {
            get;
            private set;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Awake is called when the object is created
        /// </summary>
        private void Awake()
        {
            // Detect all nodes
            Nodes = GetComponentsInChildren<Node>();
        }

        /// <summary>
        /// Called when objects need to be drawn
        /// </summary>
        private void OnDrawGizmos()
        {
            if (!debug)
            {
                return;
            }

            // if we have a node
            if (ConnectedNode)
            {
                Gizmos.color = Color.blue;
                Gizmos.DrawLine(transform.position, ConnectedNode.transform.position);
            }
        }

        /// <summary>
        /// LateUpdate is called lastly during the update cycle
        /// </summary>
        private void LateUpdate()
        {
            // if this mode is parent change, try and attach to the parent
            if (mode == NodeDetectMode.PARENT_CHANGE)
            {
                // LateUpdate runs after every Update of the frame, so a reparent made in any
                // Update is seen here the same frame.
                CheckHierarchy();
            }
        }

        /// <summary>
        /// Attempts to attach to some node
        /// </summary>
        /// <param name="collider"></param>
        private void OnTriggerEnter(Collider collider)
        {
            // only auto attach
            if (mode == NodeDetectMode.TRIGGER_ENTER)
            {
                // The entered collider is looked up for a Node, and colliders without one are
                // ignored.
                TryAttach(collider);
            }
        }

        /// <summary>
        /// Attempts to detach from some node
        /// </summary>
        /// <param name="collider"></param>
        private void OnTriggerExit(Collider collider)
        {
            // only auto detach
            if (mode == NodeDetectMode.TRIGGER_ENTER)
            {
                // Whether leaving a node releases anything is decided by Node.TryDisconnect.
                TryDetach(collider);
            }
        }

        /// <summary>
        /// Attempts to attach this object to a node
        /// </summary>
        public void TryAttach(Node node)
        {
            // Null nodes and the node already held are ignored, so repeated hits on the same node
            // every frame do not re-run Connect.
            if (!node || (ConnectedNode && ConnectedNode.transform == node.transform))
            {
                return;
            }
            
            // if the node can be attached
            if (node.TryConnect(this))
            {
                // TryConnect has already claimed the new node before Connect releases any previous
                // one.
                Connect(node);
            }
        }

        /// <summary>
        /// Attempts to attach this object to a node
        /// </summary>
        public void TryAttach(Component component)
        {
            // find a node on the component's object
            Node node = component.GetComponent<Node>();

            if (node)
            {
                TryAttach(node);
            }
            else if (debug)
            {
                // Components without a Node produce a warning only when debugging.
                Debug.LogWarning("Could not attach to " + component + " as it does not contain a Node component");
            }
        }

        /// <summary>
        /// Trys to detach from the current node
        /// </summary>
        public void TryDetach()
        {
            // With no connected node this passes null, which only logs when debugging.
            TryDetach(ConnectedNode);
        }

        /// <summary>
        /// Attempts to detach this object from a node
        /// </summary>
        public void TryDetach(Node node)
        {
            // On success the object is unparented to the scene root, whatever setParentMode chose,
            // and the connection is cleared.
            if (node && node.TryDisconnect(this))
            {
                // remove this object as a child
                transform.SetParent(null);
                ConnectedNode = null;
            }
            else if (debug)
            {
                // This warning is also reached when the node refuses the release, not only when
                // the node is null.
                Debug.LogWarning("Could not detach from null node");
            }
        }

        /// <summary>
        /// Attempts to detach this object from a node
        /// </summary>
        public void TryDetach(Component component)
        {
            // find a node on the component's object
            Node node = component.GetComponent<Node>();

            TryDetach(node);
        }

        /// <summary>
        /// Conforms to our node using the nodes data, so we can align properly
        /// </summary>
        public void AlignToConnectedNode()
        {
            // if there is a connected node
            if (ConnectedNode)
            {
                // Alignment uses the connected node's own data asset, which Align requires to
                // match the node.
                ConnectedNode.data.Align(this, ConnectedNode);
            }
        }

        /// <summary>
        /// Finds out if our hierarchy has changed, if it has attach or detach appropierately
        /// </summary>
        private void CheckHierarchy()
        {
            // if our parents are different
            if (lastParent != transform.parent)
            {
                // our parent has changed
                lastParent = transform.parent;

                // A new parent without a Node passes null to TryAttach, which ignores it, so the
                // current connection is kept. Only losing the parent entirely detaches.
                if (transform.parent)
                {
                    // try and find a attached node
                    Node node = transform.parent.GetComponent<Node>();

                    // try and attach to it
                    TryAttach(node);
                }
                else
                {
                    TryDetach(ConnectedNode);
                }
            }
        }

        /// <summary>
        /// Connects this traveller to the given node
        /// </summary>
        private void Connect(Node node)
        {
            // If we're connected to something already, disconnect
            if (ConnectedNode)
            {
                // The previous node is released first, so it becomes available to other
                // travellers.
                ConnectedNode.TryDisconnect(this);
            }

            // Set the connected node
            ConnectedNode = node;

            // set the parent based on the given enum
            switch (setParentMode)
            {
                // CHILD parents the object to the node itself, ROOT_CHILD to the top of the node's
                // hierarchy and SIBLING to the node's parent. Any other value leaves the parent
                // alone. In PARENT_CHANGE mode the next LateUpdate sees the new parent, finds the
                // node already connected and does nothing.
                case ParentSetting.CHILD:
                    transform.SetParent(node.transform);
                    break;

                case ParentSetting.ROOT_CHILD:
                    transform.SetParent(node.transform.root);
                    break;

                case ParentSetting.SIBLING:
                    transform.SetParent(node.transform.parent);
                    break;
            }

            // conform us to the connected nodes data
            AlignToConnectedNode();
        }
        #endregion

        /// <summary>
        /// The way in which our object detects nodes
        /// </summary>
        private enum NodeDetectMode
        {
            /// <summary>
            /// MANUAL leaves attachment entirely to callers. The other two modes are checked in
            /// LateUpdate and in the trigger callbacks.
            /// </summary>
            MANUAL,
            PARENT_CHANGE,
            TRIGGER_ENTER
        }
    }
}
