/*
 * Reports ground contact from a single ray cast each physics step, from checkPoint along the
 * object's down axis, up to checkDistance on the chosen layers. The last hit is kept in the
 * protected hit field so subclasses can read it after calling the base FixedUpdate.
 */
using UnityEngine;
using Zenrovan.FauxPhysics.Triggers;

namespace Zenrovan.FauxPhysics
{
    public class RaycastGroundedControl : MonoBehaviour, IContactControl 
    {
        [Tooltip("The distance to check for the ground")]
        [SerializeField] private float checkDistance = 0.1f;
        [Tooltip("Point to use for checking if grounded")]
        [SerializeField] private Transform checkPoint;
        [Tooltip("Mask for our checks")]
        [SerializeField] private LayerMask layerMask;

        protected RaycastHit hit;

        public bool Contacting { get; private set; }
        public Transform Contact { get; private set; }
        public Vector3 ContactPoint { get; private set; }

        protected virtual void FixedUpdate()
        {
            var checkRay = new Ray(checkPoint.position, -transform.up);
            
            // Assigns and tests in one step; on a miss Contact is cleared but ContactPoint keeps
            // the last hit point.
            if (Contacting = Physics.Raycast(checkRay, out hit, checkDistance, layerMask))
            {
                Contact = hit.transform;
                ContactPoint = hit.point;
            }
            else
                Contact = null;
        }  
    }
}
