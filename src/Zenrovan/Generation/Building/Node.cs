/*
 * A connection point that a NodeTraveller can attach to. It forces its own collider into a
 * trigger, so it can be hit by trigger-including raycasts and trigger callbacks without physical
 * contact. It tracks which traveller holds it through the available flag and Attacher. TryConnect
 * and TryDisconnect change both together, while the Available setter changes only the flag.
 */
using UnityEngine;

namespace Zenrovan.Generation.Building
{
    /// <summary>
    /// Used by traveller prefabs to align and hook onto the travelable object
    /// </summary>
    [RequireComponent(typeof(Collider))]
    public class Node : MonoBehaviour
    {
        /// <summary>
        /// If we should debug this component
        /// </summary>
        [Tooltip("If we should debug this component")]
        [SerializeField]
        private bool debug = false;

        /// <summary>
        /// If the node is available or not
        /// </summary>
        [Tooltip("If the node is available or not")]
        [SerializeField]
        private bool available = true;

        /// <summary>
        /// The node data
        /// </summary>
        [Tooltip("The node data")]
        [SerializeField]
        public NodeData data;

        /// <summary>
        /// If only one object can attach to this node
        /// </summary>
        [Tooltip("If only one object can attach to this node")]
        [SerializeField]
        private bool onlyOneAttachment = true;

        /// <summary>
        /// The trigger collider
        /// </summary>
        private Collider trigger;
        
        #region Properties
        /// <summary>
        /// Getter/Setter if the node is available or not
        /// </summary>
        public bool Available
        {
            get
            {
                return available;
            }
            set
            {
                available = value;
            }
        }

        /// <summary>
        /// The position from the root
        /// </summary>
        public Vector3 PositionFromRoot
        {
            get
            {
                // This is the offset from the parent in world space, so the node needs a parent
                // and the value changes with the parent's rotation. NodeData.Align subtracts it to
                // place a traveller's root.
                return (transform.position - transform.parent.position);
            }
        }

        /// <summary>
        /// The current routine attached to this node
        /// </summary>
        public NodeTraveller Attacher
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
            trigger = GetComponent<Collider>();
            // The collider is forced to be a trigger, overriding the inspector setting, so nodes
            // never block physics.
            trigger.isTrigger = true;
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

            Gizmos.color = available ? Color.blue :  Color.red;
            Gizmos.DrawSphere(transform.position, 0.1f);
        }

        /// <summary>
        /// Tries to connect this node using the given traveller
        /// </summary>
        public bool TryConnect(NodeTraveller attacher)
        {
            if (available)
            {
                // Attacher is replaced even when the node stays available, so a multi-attachment
                // node remembers only the latest traveller.
                Attacher = attacher;

                // if this node can only have one attachment ever
                if (onlyOneAttachment)
                {
                    available = false;
                }

                return true;
            }

            // This is always false, because this point is reached only when the node is
            // unavailable.
            return available;
        }

        /// <summary>
        /// Tries to disconnect this node using the given routine
        /// </summary>
        public bool TryDisconnect(NodeTraveller attacher)
        {
            // Any traveller can clear an available node, but only the traveller that took an
            // unavailable node can clear it. Success always leaves the node free.
            if (available || Attacher == attacher)
            {
                Attacher = null;
                available = true;
                return true;
            }

            return false;
        }
        #endregion
    }
}
