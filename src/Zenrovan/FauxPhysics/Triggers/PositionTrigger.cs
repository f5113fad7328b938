/*
 * Sorts accepted entries by side. The entering object's position, in this trigger's local axes, is
 * checked against the sign of each nonzero component of direction, and one of two events fires.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Zenrovan.FauxPhysics.Triggers
{
    public class PositionTrigger : Trigger
    {
        #region Positions
        [Header("Position")]
        [Tooltip("The direction that the player will need to pass through the trigger")]
        [SerializeField] private Vector3 direction = Vector3.right;
        #endregion
        [Tooltip("Events to onvoke when the enter direction is correct")]
        [SerializeField] private UnityEvent onEnterDirectionCorrect;
        [Tooltip("Events to onvoke when the enter direction is incorrect")]
        [SerializeField] private UnityEvent onEnterDirectionIncorrect;

        protected override bool OnEnter(Component collider)
        {
            if (base.OnEnter(collider))
            {
                // An axis counts only if its direction component is outside ±0.01, and there the
                // offset must share its sign; with direction (1, 0, 0), an object at local x 0.5
                // is correct and one at x -0.5 is incorrect, whatever its y and z.
                var localForceVector = transform.InverseTransformVector(collider.transform.position - transform.position);

                // If along the x axis
                if ((direction.x < 0.01f && direction.x > -0.01f) || (direction.x > 0 ? localForceVector.x > 0 : localForceVector.x < 0))
                {
                    // If along the y axis
                    if ((direction.y < 0.01f && direction.y > -0.01f) || (direction.y > 0 ? localForceVector.y > 0 : localForceVector.y < 0))
                    {
                        // If along the z axis
                        if ((direction.z < 0.01f && direction.z > -0.01f) || (direction.z > 0 ? localForceVector.z > 0 : localForceVector.z < 0))
                        {
                            // Invoke all of the valid direction events
                            onEnterDirectionCorrect.Invoke();
                            return true;
                        }
                    }
                }

                // Reached when any checked axis has the wrong sign.
                onEnterDirectionIncorrect.Invoke();
            }
            return true;
        }
    }
}
