/*
 * Acts as an AI steering input source. Each physics step it reads the latest hit and DangerLevel
 * from its probe components and reduces them to one steering value, which GetAxis and GetAxisRaw
 * return for every axis. When no probe is hitting, it steers toward target if one is set. When
 * speed is above the desired speed and danger is low, it latches a steering value until that
 * condition ends.
 */
using UnityEngine;
using Zenrovan.UserInput;

namespace Zenrovan.Navigation.Avoidance
{
    public class ObstacleAvoidance : AIDriver, IInput
    {
        [Header("Avoidance")]
        [SerializeField]
        [Tooltip("The ray information used to detect obstacles")]
        AvoidanceBase[] avoidanceObjects;
        
        /// <summary>
        /// The input levels resulting from the different avoidance components;
        /// </summary>
        private float[] inputLevels;

        /// <summary>
        /// The current sign of the steering input for velocity bonus case
        /// </summary>
        private float slowDownSteering = 0f;

        protected override void Awake()
        {
            base.Awake();
            inputLevels = new float[avoidanceObjects.Length];
            DesiredDirection = CreateRandomEvasionDirection();
        }

        private void FixedUpdate()
        {
            CheckForObstacles();
        }

        private void OnDrawGizmos()
        {
            if (SteeringInput != 0)
            {
                Gizmos.color = Color.yellow;
                Vector3 dir = SteeringInput > 0 ? transform.right : -transform.right;
                DrawArrow.ForGizmo(transform.position + (transform.up * 2), dir, 0.25f, 20);
            }
        }

        /// <summary>
        /// The axis name is ignored, so every axis reads the same steering value.
        /// </summary>
        public override float GetAxis(string axis)
        {
            return SteeringInput;
        }

        public override float GetAxisRaw(string axis)
        {
            return SteeringInput;
        }

        private void CheckForObstacles()
        {
            bool checkHit = false;
            // Steering is rebuilt from zero each step in a local. Only slowDownSteering carries over
            // from the previous step.
            float input = 0f;
            float negativeControlSum = 0f;
            float positiveControlSum = 0f;
            float fullAutoControlSum = 0f;
            float totalDangerLevel = 0f;
            for (int i = 0; i < avoidanceObjects.Length; i++)
            {                
                if (avoidanceObjects[i].hit.collider != null)
                {
                    checkHit = true;
                    
                    // Full auto
                    if (avoidanceObjects[i].control == 0f)
                    {
                        // A probe with control 0 adds its danger times the value
                        // GetEvasionSteeringFromPositionRaw returns for the hit collider's
                        // position.
                        fullAutoControlSum += avoidanceObjects[i].DangerLevel * GetEvasionSteeringFromPositionRaw(avoidanceObjects[i].hit.collider.transform.position);
                    }

                    if(avoidanceObjects[i].control > 0f)
                    {
                        positiveControlSum += avoidanceObjects[i].DangerLevel * avoidanceObjects[i].control;
                    }
                    else
                    {
                        // Control 0 also lands here, but it adds nothing.
                        negativeControlSum += avoidanceObjects[i].DangerLevel * avoidanceObjects[i].control;
                    } 

                    totalDangerLevel += avoidanceObjects[i].DangerLevel;
                }
                else
                {
                    inputLevels[i] = 0f;
                }
            }

            // Return to navigation after an avoidance has happened
            if (checkHit)
            {
                // Automatic steering is used only when no probe with a nonzero control saw danger.
                // Otherwise the side with more weighted danger wins, and ties go to the negative
                // side. For example, +1 at danger 0.5 and -1 at danger 0.8 give sums of 0.5 and
                // -0.8, so steering is -0.8.
                if (positiveControlSum == 0f && negativeControlSum == 0f)
                {
                    input = fullAutoControlSum;
                }
                else
                {
                    input += positiveControlSum > -negativeControlSum ? positiveControlSum : negativeControlSum;
                }
            }
            else if(target)
            {
                DesiredDirection = GetSteeringTowardsTargetRaw();
                input = GetSteeringTowardsTarget();
            }
            else
            {
                CreateRandomEvasionDirection();
                input = input > 0f ? input + fullAutoControlSum : input - fullAutoControlSum;
            }

            // Extra speed consideration
            if(checkSpeed && rBodyExtension.Speed > desiredSpeed & totalDangerLevel < 0.5f)
            {
                if(slowDownSteering == 0f)
                {
                    slowDownSteering = DesiredDirection;
                }
                input = slowDownSteering;
            }
            // Clean check should happen if we don't want to skid
            else
            {
                slowDownSteering = 0f;
                // Clamped so that several strong probes cannot push the axis past ±1.
                input = Mathf.Clamp(input, -1f, 1f);                
            }
            // Assigned once, so pressure simulation eases toward the final value only.
            SteeringInput = input;
        }        
    }
}
