/*
 * Drives a car toward its target waypoint on each physics step. First the driving style picks a
 * desired speed from the corner angle, the spin rate or the distance. Then ApplyEvasion moves the
 * aim point, either sideways around a car it is touching or by a slow random wander. Steering
 * comes from the angle to that aim point, and acceleration or braking comes from the gap between
 * the desired and current speed. Touching another AIDriver opens a one-second evasion window that
 * ApplyEvasion reads, and a per-car random seed keeps the wander of different cars out of step.
 */
using UnityEngine;

using Zenrovan;

namespace Zenrovan.Vehicle
{
    /// <summary>
    /// Moves a car around a race track using a set of waypoints to guide it
    /// </summary>
    [RequireComponent(typeof(RigidbodyExtension))]
    [RequireComponent(typeof(IDriverControllable))]
    public class AIDriver : Navigation.AIDriver
    {
		/// <summary>
		/// Pursue and Attack have no case in this class's GetDesiredSpeed, so here they give a
		/// desired speed of 0.
		/// </summary>
		public enum DrivingStyle { Stopped, NeverBrake, TargetDirectionDifference, TargetDistance, Cruise, Pursue, Attack }

        [Header("Behaviour")]
        [SerializeField, Tooltip("How the driver behaves when approaching waypoints")]
        protected DrivingStyle drivingStyle;

        [Tooltip("The max speed that we will try to reach")]
        [SerializeField] protected float maxSpeed = 100f;
        [Tooltip("The min speed that we will try to reach on the tightest of corners")]
        [SerializeField] protected float minCautiousSpeed = 5f;
        /// <summary>
        /// Corner angle, in degrees, at which cautiousness reaches 1 and the desired speed drops to
        /// minCautiousSpeed.
        /// </summary>
        [SerializeField, Range(0f, 180f), Tooltip("Angle of approaching corner to treat as warranting maximum caution")]
        protected float cautiousMaxAngle = 50f;

        /// <summary>
        /// Angular speed in radians per second is multiplied by this factor and compared with the
        /// corner angle as if it were degrees. At 30, spinning at 1 rad/s counts like a 30 degree
        /// corner.
        /// </summary>
        [SerializeField, Tooltip("How cautious the AI should be when considering its own current angular velocity (i.e. easing off acceleration if spinning!)")]
        protected float cautiousAngularVelocityFactor = 30f;
        /// <summary>
        /// Distance cautiousness is 0 at this distance or beyond and rises to 1 at the waypoint.
        /// </summary>
        [SerializeField, Tooltip("Distance at which distance-based cautiousness begins")]
        protected float cautiousMaxDistance = 100f;
        
        /// <summary>
        /// Turns the speed shortfall into accelerator input: at 0.04, being 20 below the desired
        /// speed gives 0.8.
        /// </summary>
        [Tooltip("How sensitively the AI uses the accelerator to reach the current desired speed"), SerializeField, Header("Control")]
        protected float accelSensitivity = 0.04f;
        /// <summary>
        /// Turns the speed excess into brake input: at 1, an excess of one unit already gives full
        /// braking.
        /// </summary>
        [SerializeField, Tooltip("How sensitively the AI uses the brake to reach the current desired speed")]
        protected float brakeSensitivity = 1f;

        protected IDriverControllable vehicleControl;     // The car controller we want to use.
        protected RigidbodyExtension rigidbodyPlus;

        /// <summary>
        /// Holds a Time.time value. ApplyEvasion uses the collision offsets while Time.time is
        /// below it.
        /// </summary>
        protected float evasionTime; // the time until collision evasion is finished
        protected float avoidOtherCarSlowdown;   // the amount that the car should slow down when another car is closeby
        protected float avoidPathOffset; // another of the behaviour offsets used to avoid pathfinding collisions
        /// <summary>
        /// Used as the second Perlin noise coordinate, a value between 0 and 100.
        /// </summary>
        protected float randomPerlin;     // A random value for the car to base its wander on (so that AI cars don't all wander in the same pattern)

        protected float accel;       // This is the amount of acceleration/deceleration currently being applied (a value between -1 and 1)
        protected float steer = 0;       // This is the amount of steering currently being applied (a value between -1 and 1)

        [Header("Wander")]
        [SerializeField, Range(0f, 1f), Tooltip("How much the cars acceleration will wander")]
        protected float accelWanderAmount = 0.1f;
        [SerializeField, Tooltip("How fast the cars acceleration wandering will fluctuate")]
        protected float accelWanderSpeed = 0.1f;
        [SerializeField, Tooltip("How far the car will wander laterally towards its target")]
        protected float lateralWanderDistance = 3f;
        [SerializeField, Tooltip("How fast the lateral wandering will fluctuate")]
        protected float lateralWanderSpeed = 0.1f;

        /// <summary>
        /// Wraps the inherited target field that steering and speed decisions read.
        /// </summary>
        public Transform TargetWaypoint { get { return target; } set { target = value; } }

        public bool SteeringEnabled { get; set; }
        public bool AccelerationEnabled { get; set; }

        protected override void Awake()
        {
            base.Awake();

            vehicleControl = GetComponent<IDriverControllable>();
            rigidbodyPlus = GetComponent<RigidbodyExtension>();

            randomPerlin = Random.value * 100;

            // Both inputs start in the same enabled state as the component itself.
            AccelerationEnabled = enabled;
            SteeringEnabled = enabled;
        }

        private void FixedUpdate()
        {
            // With no target or the Stopped style, the car brakes fully every step and steering is
            // left untouched.
            if ( TargetWaypoint == null || drivingStyle == DrivingStyle.Stopped)
            {
                vehicleControl.Brake(1);
            }
            else if ( AccelerationEnabled || SteeringEnabled)
            {
                desiredSpeed = GetDesiredSpeed();
                Vector3 offsetTargetPos = TargetWaypoint.position;

                // Speed is chosen first and the aim point starts at the waypoint. This lets
                // evasion scale the speed and shift the point before steering and acceleration use
                // them.
                ApplyEvasion( ref desiredSpeed, ref offsetTargetPos);

                if (SteeringEnabled)
                {
                    steer = GetSteering( offsetTargetPos);
                    vehicleControl.Steer(steer);
                }

                if ( AccelerationEnabled )
                {
                    accel = GetAccelerationBraking(desiredSpeed);
                    // Only one pedal is used at a time. Positive output accelerates with the brake
                    // released, and negative output goes to Brake with the accelerator set to 0.
                    if ( accel >= 0 )
                    {
                        vehicleControl.Accelerate(accel);
                        vehicleControl.Brake(0);
                    }
                    else
                    {
                        vehicleControl.Brake(accel);
                        vehicleControl.Accelerate(0);
                    }
                }
            }
        }

        private void OnCollisionStay( Collision collision)
        {
            // Only contacts with a rigidbody that carries an AIDriver, including AIDriverAdvanced,
            // start evasion. Each step of contact pushes the window one second further ahead.
            if (collision.rigidbody != null)
            {
                AIDriver otherAI = collision.gameObject.GetComponent<AIDriver>();
                if (otherAI != null)
                {
                    evasionTime = Time.time + 1;

                    // An angle under 90 degrees means the other car is in front, so speed is
                    // halved. A car behind leaves speed unchanged.
                    if (Vector3.Angle(transform.forward, otherAI.transform.position - transform.position) < 90)
                    {
                        avoidOtherCarSlowdown = 0.5f;
                    }
                    else
                    {
                        avoidOtherCarSlowdown = 1;
                    }

                    Vector3 otherAICarLocalDelta = transform.InverseTransformPoint(otherAI.transform.position);
                    // In local space x points right and z points forward, so the angle is positive
                    // when the other car is on the right.
                    float otherCarAngle = Mathf.Atan2(otherAICarLocalDelta.x, otherAICarLocalDelta.z);
                    // The aim point moves away from the other car. With a lateral wander distance
                    // of 3 and the other car on the right, the offset is -3, which is three units
                    // to the waypoint's left.
                    avoidPathOffset = lateralWanderDistance * -Mathf.Sign(otherCarAngle);
                }
            }
        }

        public void SetDrivingStyle(DrivingStyle style)
        {
            drivingStyle = style;
        }

        public void SetMaxSpeed(float speed)
        {
            maxSpeed = speed;
        }

        private float GetDesiredSpeed()
        {
            desiredSpeed = 0;
            // The spin rate sets a minimum cautiousness that the corner-angle and distance styles
            // build on.
            float cautiousnessRequired = rigidbodyPlus.RigidBody.angularVelocity.magnitude * cautiousAngularVelocityFactor;

            switch (drivingStyle)
            {
                case DrivingStyle.NeverBrake:
                    desiredSpeed = maxSpeed;
                    break;

                case DrivingStyle.TargetDirectionDifference:
                case DrivingStyle.Cruise:
                    {
                        // Example with maxSpeed 100, minCautiousSpeed 5 and cautiousMaxAngle 50: a
                        // 25 degree difference with little spin gives 0.5 and a desired speed of
                        // 52.5. Spinning at 1 rad/s with factor 30 raises the value to 30, which
                        // gives 0.6 and a speed of 43.
                        float approachingCornerAngle = Vector3.Angle(TargetWaypoint.forward, transform.forward);

                        // add this to the minimum cautiousness required and keep within limits
                        cautiousnessRequired = Mathf.InverseLerp(0, cautiousMaxAngle,
                                                                 Mathf.Max(cautiousnessRequired,
                                                                 approachingCornerAngle));
                        desiredSpeed = Mathf.Lerp(maxSpeed, minCautiousSpeed, cautiousnessRequired);

                        if (drivingStyle == DrivingStyle.Cruise && desiredSpeed > maxSpeed)
                        {
                            desiredSpeed = maxSpeed;
                        }
                    }
                    break;

                case DrivingStyle.TargetDistance:
                    {
                        Vector3 delta = TargetWaypoint.position - transform.position;
                        // Only spin and distance are used here, not the corner angle. At 25 units
                        // from the waypoint with cautiousMaxDistance 100, the factor is 0.75, so
                        // the speed is 28.75 with the defaults.
                        float distanceCautiousFactor = Mathf.InverseLerp(cautiousMaxDistance, 0, delta.magnitude);
                        // set the desired speed to reflect the cautiousness required
                        float maxCautiousAngleOrDistance = Mathf.Max(Mathf.InverseLerp(0, cautiousMaxAngle, cautiousnessRequired), distanceCautiousFactor);
                        desiredSpeed = Mathf.Lerp(maxSpeed, minCautiousSpeed, maxCautiousAngleOrDistance);
                    }
                    break;
            }

            return desiredSpeed;
        }

        /// <summary>
        /// Returns a value from -1 to 1: the speed error times the sensitivity for the direction of
        /// change, clamped, then scaled by the wander factor.
        /// </summary>
        private float GetAccelerationBraking(float desiredSpeed)
        {
            // using the sensitivity multipler, work out how fast the car must accelerate/decelerate to reach the desired speed
            float accelBrakeSensitivity = (desiredSpeed < rigidbodyPlus.Speed)
                                            ? brakeSensitivity
                                            : accelSensitivity;

            // clamp the result - the controller will handle any out-of-bounds inputs from here
            float accel = Mathf.Clamp((desiredSpeed - rigidbodyPlus.Speed) * accelBrakeSensitivity, -1f, 1f);

            // add acceleration 'wander' (i.e. variatiation in the amount that the accelerate applies)
            // this prevents the cars moving on rails
            accel *= 1f - accelWanderAmount + (Mathf.PerlinNoise(Time.time * accelWanderSpeed, randomPerlin) * accelWanderAmount);

            // The wander factor lies roughly between 1 minus accelWanderAmount and 1. With 0.1,
            // the output is scaled by about 0.9 to 1.0.
            return accel;
        }

        /// <summary>
        /// The angle times the inherited steerSensitivity is clamped to -1..1. Mathf.Sign returns 1
        /// at zero speed, so steering is mirrored only when the speed is negative.
        /// </summary>
        private float GetSteering(Vector3 offsetTargetPos)
        {
            // this is where we actually steer towards the target position
            Vector3 localTarget = transform.InverseTransformPoint(offsetTargetPos);
            // Angle to the aim point in degrees: 0 is straight ahead and positive values are to
            // the right.
            float targetAngle = Mathf.Atan2(localTarget.x, localTarget.z) * Mathf.Rad2Deg;

            // use that to calculate how much the car should steer and clamp the result
            return (Mathf.Clamp(targetAngle * steerSensitivity, -1, 1) * Mathf.Sign(rigidbodyPlus.Speed));
        }

        /// <summary>
        /// Shifts the aim point along the waypoint's right axis. Inside the evasion window it uses
        /// the fixed collision offset and scales the speed. Otherwise it uses Perlin wander mapped
        /// to about -1..1 times lateralWanderDistance, up to 3 units either side by default.
        /// </summary>
        private void ApplyEvasion(ref float desiredSpeed, ref Vector3 offsetTargetPos)
        {
            if (Time.time < evasionTime)
            {
                // slow down if another car is in front of this one
                desiredSpeed *= avoidOtherCarSlowdown;

                // when the other car is to the left or right of this car switch the target position 
                // to be offset to the left or right of the waypoint
                offsetTargetPos += (TargetWaypoint.right * avoidPathOffset);
            }
            else
            {
                // add some lateral wander to target out the edges of the track on straights
                offsetTargetPos += (TargetWaypoint.right * (Mathf.PerlinNoise(Time.time * lateralWanderSpeed, randomPerlin) * 2 - 1) * lateralWanderDistance);
            }
        }
    }
}
