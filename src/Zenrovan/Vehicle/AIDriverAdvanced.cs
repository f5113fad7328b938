/*
 * Extends AIDriver to drive through an ArcadeVehicleController, which steers, brakes and drives
 * with the power a Motor calculates, instead of the IDriverControllable interface. It keeps its own
 * copies of the per-step logic, reading speed and spin from the ArcadeVehicleController. It also
 * adds the Pursue and Attack styles, which set speed from a followed RigidbodyExtension. The
 * caller must set PursueTarget, PursueFollowDistance and PursueTargetOffset before using those
 * styles.
 */
using System;
using UnityEngine;

using Zenrovan;

namespace Zenrovan.Vehicle
{
    /// <summary>
    /// Moves a car around a race track using a set of waypoints to guide it
    /// </summary>
    [RequireComponent(typeof(Rigidbody))]
    [RequireComponent(typeof(RigidbodyExtension))]
    [RequireComponent(typeof(ArcadeVehicleController))]
    [RequireComponent(typeof(Motor))]
    public class AIDriverAdvanced : AIDriver
    {
        /// <summary>
        /// The car whose position and speed drive the Pursue and Attack styles.
        /// </summary>
        public RigidbodyExtension PursueTarget {get;set;}
        /// <summary>
        /// Distance at which Pursue asks for the full maxSpeed; nearer targets ask for
        /// proportionally less. It is used as a divisor, so it needs to be non-zero.
        /// </summary>
        public float PursueFollowDistance {get;set;}

        /// <summary>
        /// World-space offset added to the pursued car's position for speed, and to the aim point
        /// for steering in Pursue.
        /// </summary>
        public Vector3 PursueTargetOffset {get;set;}

        ArcadeVehicleController locomotiveSimulator;

        Motor motorSimulator;

        Transform targetWaypoint;

        protected override void Awake()
        {
            base.Awake();

            locomotiveSimulator = GetComponent<ArcadeVehicleController>();
            motorSimulator = GetComponent<Motor>();

            // Draws a fresh wander seed, replacing the one set in the base Awake.
            randomPerlin = UnityEngine.Random.value * 100;
        }

        private void FixedUpdate()
        {
            // Unlike the base class, no brake is applied when both steering and acceleration are
            // disabled.
            if ( AccelerationEnabled || SteeringEnabled)
            {
                // Full braking applies when there is neither a waypoint nor a pursue target, or
                // when the style is Stopped.
                if ((TargetWaypoint == null && PursueTarget == null) || drivingStyle == DrivingStyle.Stopped)
                {
                    locomotiveSimulator.Brake(1);
                }
                else
                {
                    desiredSpeed = GetDesiredSpeed();
                    // The aim point starts from TargetWaypoint, or from PursueTarget when there is
                    // no waypoint.
                    Vector3 offsetTargetPos = TargetWaypoint != null ? TargetWaypoint.position : PursueTarget.transform.position;

                    ApplyEvasion( ref desiredSpeed, ref offsetTargetPos);

                    if (SteeringEnabled)
                    {
                        steer = GetSteering( offsetTargetPos);
                        locomotiveSimulator.Turn(steer);
                    }

                    if ( AccelerationEnabled )
                    {
                        accel = GetAccelerationBraking(desiredSpeed);
                        // Positive output drives with motor power scaled against the current speed
                        // ratio, with no brake release sent. Negative output brakes and cuts motor
                        // power to 0.
                        if ( accel >= 0 )
                        {
                            locomotiveSimulator.Accelerate(motorSimulator.CalculatePower(accel, locomotiveSimulator.SpeedRatio));
                        }
                        else
                        {
                            locomotiveSimulator.Brake(accel);
                            locomotiveSimulator.Accelerate(motorSimulator.CalculatePower(0, locomotiveSimulator.SpeedRatio));
                        }
                    }
                }
            }
        }

        private void OnCollisionStay( Collision collision)
        {
            if (collision.rigidbody != null)
            {
                AIDriver otherAI = collision.gameObject.GetComponent<AIDriver>();
                if (otherAI != null)
                {
                    // Follows the same evasion rules as AIDriver: a one-second window, half speed
                    // if the other car is ahead, and a lateral offset away from it.
                    evasionTime = Time.time + 1;

                    if (Vector3.Angle(transform.forward, otherAI.transform.position - transform.position) < 90)
                    {
                        avoidOtherCarSlowdown = 0.5f;
                    }
                    else
                    {
                        avoidOtherCarSlowdown = 1f;
                    }

                    Vector3 otherAICarLocalDelta = transform.InverseTransformPoint(otherAI.transform.position);
                    float otherCarAngle = Mathf.Atan2(otherAICarLocalDelta.x, otherAICarLocalDelta.z);
                    avoidPathOffset = lateralWanderDistance * -Mathf.Sign(otherCarAngle);
                }
            }
        }

        private float GetDesiredSpeed()
        {
            desiredSpeed = 0;
            float cautiousnessRequired = locomotiveSimulator.RigidBody.angularVelocity.magnitude * cautiousAngularVelocityFactor;
            // Corners and distance are read from TargetWaypoint, or from PursueTarget when there
            // is no waypoint, as for the aim point.
            Transform target = TargetWaypoint != null ? TargetWaypoint : PursueTarget.transform;

            switch (drivingStyle)
            {
                case DrivingStyle.NeverBrake:
                    desiredSpeed = maxSpeed;
                    break;

                case DrivingStyle.TargetDirectionDifference:
                case DrivingStyle.Cruise:
                {
                    float approachingCornerAngle = Vector3.Angle(target.forward, transform.forward);

                    // add this to the minimum cautiousness required and keep within limits
                    cautiousnessRequired = Mathf.InverseLerp(0, cautiousMaxAngle,
                                                                Mathf.Max(cautiousnessRequired,
                                                                approachingCornerAngle));
                    desiredSpeed = Mathf.Lerp(maxSpeed, minCautiousSpeed, cautiousnessRequired);

                    if ( drivingStyle == DrivingStyle.Cruise && desiredSpeed > maxSpeed )
                    {
                        desiredSpeed = maxSpeed;
                    }
                }
                break;

                case DrivingStyle.TargetDistance:
                {
                    Vector3 delta = target.position - transform.position;
                    float distanceCautiousFactor = Mathf.InverseLerp(cautiousMaxDistance, 0, delta.magnitude);
                    // set the desired speed to reflect the cautiousness required
                    float maxCautiousAngleOrDistance = Mathf.Max(Mathf.InverseLerp(0, cautiousMaxAngle, cautiousnessRequired), distanceCautiousFactor);
                    desiredSpeed = Mathf.Lerp(maxSpeed, minCautiousSpeed, maxCautiousAngleOrDistance);
                }
                break;

                case DrivingStyle.Pursue:
                    if ( PursueTarget != null)
                    {
                        Vector3 pursueTargetPos = PursueTarget.transform.position + PursueTargetOffset;
                        float pursueDistanceRatio = Vector3.Distance(transform.position, pursueTargetPos) / PursueFollowDistance;
                        // The dot product is the distance along the car's forward axis, clamped.
                        // Any target more than one unit ahead gives 1, and any target more than
                        // one unit behind gives -1.
                        float aheadOrBehindRatio = Mathf.Clamp(Vector3.Dot(  pursueTargetPos - transform.position, transform.forward), -1, 1);
                        // Example with maxSpeed 100, follow distance 20 and a target 10 units
                        // ahead: 0.5 × 1 × 100 gives 50, then the clamp raises it to the target's
                        // ForwardSpeed if that is higher, such as 60. A target behind gives a
                        // negative product, which the clamp raises to ForwardSpeed.
                        desiredSpeed = Mathf.Clamp(maxSpeed * Mathf.Clamp01(pursueDistanceRatio) * aheadOrBehindRatio, PursueTarget.ForwardSpeed, maxSpeed);
                    }
                    else
                    {
                        // Without a target, the desired speed stays 0.
                        Debug.LogWarning(gameObject.name + " PursueTarget is null, but still trying to pursue");
                    }
                    break;

                case DrivingStyle.Attack:
                    // Matches the target's speed; without a target it acts as Pursue.
                    if (PursueTarget == null)
                        goto case DrivingStyle.Pursue;
                    desiredSpeed = PursueTarget.Speed;
                    break;
            }

            return desiredSpeed;
        }

        /// <summary>
        /// Same calculation as AIDriver, but with speed read from the ArcadeVehicleController.
        /// </summary>
        private float GetAccelerationBraking(float desiredSpeed)
        {
            // using the sensitivity multipler, work out how fast the car must accelerate/decelerate to reach the desired speed
            float accelBrakeSensitivity = (desiredSpeed < locomotiveSimulator.Speed) ? brakeSensitivity : accelSensitivity;

            // clamp the result - the controller will handle any out-of-bounds inputs from here
            float accel = Mathf.Clamp((desiredSpeed - locomotiveSimulator.Speed) * accelBrakeSensitivity, -1f, 1f);

            // add acceleration 'wander' (i.e. variatiation in the amount that the accelerate applies)
            // this prevents the cars moving on rails
            accel *= 1f - accelWanderAmount + (Mathf.PerlinNoise(Time.time * accelWanderSpeed, randomPerlin) * accelWanderAmount);

            return accel;
        }

        private float GetSteering(Vector3 offsetTargetPos)
        {
            switch (drivingStyle)
            {
                case DrivingStyle.Pursue:
                    // this is where we actually steer when pursuing
                    offsetTargetPos += PursueTargetOffset;
                    break;
            }

            // this is where we actually steer towards the target position
            Vector3 localTarget = transform.InverseTransformPoint(offsetTargetPos);
            float targetAngle = Mathf.Atan2(localTarget.x, localTarget.z) * Mathf.Rad2Deg;

            // use that to calculate how much the car should steer and clamp the result
			return (Mathf.Clamp(targetAngle * steerSensitivity, -1, 1) * Mathf.Sign(locomotiveSimulator.Speed));
        }

        /// <summary>
        /// Shifts the aim point along the waypoint's right axis (the car's own without a waypoint)
        /// as in AIDriver: the collision offset and slowdown within the window, and Perlin wander
        /// otherwise.
        /// </summary>
        private void ApplyEvasion(ref float desiredSpeed, ref Vector3 offsetTargetPos)
        {
            Vector3 right = TargetWaypoint != null ? TargetWaypoint.right : transform.right;
            if (Time.time < evasionTime)
            {
                // slow down if another car is in front of this one
                desiredSpeed *= avoidOtherCarSlowdown;

                // when the other car is to the left or right of this car switch the target position 
                // to be offset to the left or right of the waypoint
                offsetTargetPos += (right * avoidPathOffset);
            }
            else
            {
                // add some lateral wander to target out the edges of the track on straights
                offsetTargetPos += (right * (Mathf.PerlinNoise(Time.time * lateralWanderSpeed, randomPerlin) * 2 - 1) * lateralWanderDistance);
            }
        }
    }
}
