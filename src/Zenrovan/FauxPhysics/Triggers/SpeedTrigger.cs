/*
 * Reports fast entries: when the base trigger accepts a collider with a Rigidbody on the same
 * object, OnSpeedCaught receives the collider and its speed if the speed is above minTriggerSpeed.
 */
using UnityEngine;

namespace Zenrovan.FauxPhysics.Triggers
{
    public class SpeedTrigger : Trigger 
    {
        [Header("Speed Trigger")]
        [Tooltip("The min speed for the trigger to be set off")]
        [SerializeField] private float minTriggerSpeed = 10f;

        [Tooltip("Methods to invoke with the score of the speed")]
        [SerializeField] public UnityComponentFloatEvent OnSpeedCaught;

        protected override bool OnEnter(Component collider)
        {
            if (base.OnEnter(collider))
            {
                var rBody = collider.GetComponent<Rigidbody>();

                if (rBody)
                {
                    var speed = rBody.velocity.magnitude;

                    if (speed > minTriggerSpeed)
                        OnSpeedCaught.Invoke(collider, speed);
                }

                // Accepted entries return true whether or not the speed event fired.
                return true;
            }

            return false;
        }
    }
}
