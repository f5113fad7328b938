/*
 * Drives a rigidbody along a path by chasing a target each physics step, using members of
 * RigidbodyExtension such as Speed, CanMove, CanRotate and rBody. FixedUpdate runs the base step
 * first, then optional auto acceleration, which pushes at a chosen point until the desired speed
 * is reached. After that comes optional auto steering, which turns toward the target's position or
 * heading and cancels sideways slip. The target comes from SetTarget, or from SetFalseTarget,
 * which aims along the current forward direction.
 */
using UnityEngine;

namespace Zenrovan.FauxPhysics
{
    public class RailMovement : RigidbodyExtension
    {
        #region Acceleration
        [Header("Acceleration")]
        [Tooltip("If we should apply auto acceleration")]
        [SerializeField] private bool autoAccelerate;
        [Tooltip("The power used to acclerate the object")]
        [SerializeField] private float accelerationPower = 10f;
        [Tooltip("The desired speed of the object")]
        [SerializeField] private float desiredSpeed = 20f;
        [Tooltip("The point of the object that we apply the acceleration to, place slighty below and forward of the center of the object")]
        [SerializeField] private Transform accelerationPoint;
        #endregion
        #region Steering
        [Header("Steering")]
        [Tooltip("If we should apply the auto steering")]
        [SerializeField] private bool autoSteer;
        [Tooltip("The range of speed that auto steer kicks in")]
        [SerializeField] private Vector2 autoSteerSpeedRange = new Vector2(0, 10);
        [Tooltip("Multiplies the force used to rotate the object left/right")]
        [SerializeField] private float steerSpeed = 1f;
        [Tooltip("The resistance provided by the steering")]
        [SerializeField] private float steerStiffness = 1f;
        [Tooltip("If we should automatically allow for reverse targeting (ie. if going backwards use the targets oppposite direction)")]
        [SerializeField] private bool autoDirectionalTargeting;
        [Tooltip("If we should set a false target on awake")]
        [SerializeField] private bool setFalseTarget;
        [Tooltip("If we should try to match the targets direction rather than look at it")]
        [SerializeField] private bool matchTargetDirection;
        #endregion

        /// <summary>
        /// Yaw error in degrees toward the target, recomputed on every steering step.
        /// </summary>
        private float targetAngle;
        
        public Target TargetObject { get; private set; }
        
        protected override void Awake()
        {
            base.Awake();

            if (setFalseTarget)
                SetFalseTarget();
        }

        protected override void FixedUpdate()
        {
            base.FixedUpdate();

            if (autoAccelerate)
                AutoAccelerate();

            if (autoSteer)
                AutoRotate();
        }

        /// <summary>
        /// Automatically accelerate in the objects current direction
        /// </summary>
        public void AutoAccelerate()
        {
            // Inside FixedUpdate Time.deltaTime returns the fixed step; pushing stops at or above
            // desiredSpeed, and accelerationPoint must be assigned.
            if (CanMove && Speed < desiredSpeed)
                rBody.AddForceAtPosition(accelerationPoint.forward * accelerationPower * Time.deltaTime, accelerationPoint.position);
        }

        /// <summary>
        /// Automatically steer towards the target
        /// </summary>
        public void AutoRotate()
        {
             if (CanRotate)
             {
                if (!TargetObject.IsEmpty)
                {
                    // Current yaw rate scaled by steerStiffness; subtracting it below resists spin
                    // that is already under way.
                    var globalPerpendicular = LocalAngularVelocity.y * steerStiffness * Vector3.up;

                    // Look either at or to match the direction of the target
                    if (!matchTargetDirection)
                    {
                        var relativeMovementPosition = transform.InverseTransformPoint(TargetObject.Position);
                        // Atan2 of the local sideways and forward offsets gives the bearing from
                        // forward: a target at local (1, 0, 1) gives 45, and one straight behind
                        // gives 180.
                        targetAngle = Mathf.Atan2(relativeMovementPosition.x, relativeMovementPosition.z) * Mathf.Rad2Deg;
                    }
                    else
                        targetAngle = transform.forward.SignedAngle(Vector3.ProjectOnPlane(TargetObject.Forward, transform.up));

                    // If we should be looking in the reverse direction
                    if (autoDirectionalTargeting)
                    {
                        // Folds a target more than 90 degrees off to the matching angle for the
                        // rear, so 135 becomes -45 and the object turns its back toward the target
                        // instead of turning around.
                        if (targetAngle > 90)
                            targetAngle -= 180;
                        else if (targetAngle < -90)
                            targetAngle += 180;
                    }

                    // Calculate and scale the torque added along the up axis of the vehicle
                    var artificialTorque = (targetAngle * steerSpeed * Time.deltaTime * Vector3.up - globalPerpendicular);

                    // Only apply steering once we are moving past a certain speed
                    float speedScalar = 0f;
                    // Below the range start the scalar stays 0; inside the range it grows
                    // linearly, so with the default 0 to 10 a speed of 5 gives 0.5, and from 10 up
                    // it stays at 1.
                    if (Speed > autoSteerSpeedRange.x)
                        speedScalar = Mathf.Clamp01((Speed - autoSteerSpeedRange.x) / (autoSteerSpeedRange.y - autoSteerSpeedRange.x));

                    // Steer and counter side slipping
                    rBody.AddRelativeTorque(artificialTorque * speedScalar, ForceMode.VelocityChange);
                    // Sideways part of the velocity in local axes; the opposing relative force,
                    // divided by the step, removes in one step a velocity of that size divided by
                    // the mass.
                    var localSideVelocity = Vector3.Project(transform.InverseTransformVector(rBody.velocity), Vector3.right);
                    rBody.AddRelativeForce(-localSideVelocity / Time.deltaTime);
                }
             }
        }

        /// <summary>
        /// Set the target transform
        /// </summary>
        /// <param name="target"></param>
        public void SetTarget(Transform target)
        {
            TargetObject = new Target(target);
        }

        /// <summary>
        /// Clears the target and replaced it with a false target
        /// </summary>
        public void SetFalseTarget()
        {
            // Builds the target from the forward vector at the moment of the call; Awake calls
            // this when setFalseTarget is set.
            TargetObject = new Target(transform.forward);
        }
    }
}
