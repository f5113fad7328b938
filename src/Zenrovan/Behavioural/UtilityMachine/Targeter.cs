/*
 * Utility controller that picks one target from a global sensor's detections and assigns it to
 * every ITargeter on the machine. Each update it first tries to lock all targeters through the
 * machine and stops if any lock is refused. It then scores the sensor's detections and either sets
 * every targeter's target to the best one or clears them all.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenrovan.Behavioural.UtilityMachine
{
    [CreateAssetMenu(menuName = "Scriptable Object/AI Controller/Targeter")]
    public class Targeter : AIController
    {
        #region Variables

        [Tooltip("The key to access the global sensor")]
        [SerializeField]
        protected Key sensorKey;
        [SerializeField]
        [Tooltip("The prefered targets that we will aim for")]
        protected List<Entity> preferedTargets;

        private const int TARGET_PRIORITY = 1;

        protected ITargeter[] targeters;

        #endregion

        protected override void InitializeController()
        {
            SetPriority(priorityMultiplier);
            // The controller priority equals priorityMultiplier, which the machine compares when
            // another controller already holds a lock.
            GetComponents(out targeters);
        }

        public override void LostLock(object obj)
        {

        }

        protected override void UpdateController()
        {
            for (int i = 0; i < targeters.Length; i++)
            {
                // Locks taken earlier in this loop stay held when a later one fails, and no target
                // is assigned on that pass.
                if (!TryLock(targeters[i])) return;
            }

            InterestObject priorityTarget;

            if (GetPriorityTarget(out priorityTarget))
            {
                for (int i = 0; i < targeters.Length; i++)
                {
                    targeters[i].OurTarget = new Target(priorityTarget.identity.RepresentedObject.transform);
                }
            }
            else
            {
                for (int i = 0; i < targeters.Length; i++)
                {
                    targeters[i].OurTarget = Target.Empty;
                }
            }
        }

        /// <summary>
        /// Get the target with the highest priority
        /// </summary>
        /// <param name="priorityTarget"></param>
        protected bool GetPriorityTarget(out InterestObject priorityTarget)
        {
            priorityTarget = new InterestObject();

            Sensor sensor = GlobalSensor.GetSensor(sensorKey);

            float closestDistance = float.MaxValue;

            // Walks the whole array but stops at the first empty identity, which Sensor leaves
            // right after its accepted entries.
            for (int i = 0; i < sensor.Detections.Length; i++)
            {
                if (sensor.Detections[i].identity == null)
                {
                    break;
                }

                //Get the object
                InterestObject interest = sensor.Detections[i];

                if (IsInterestNotInteresting(interest, machine))
                {
                    continue;
                }

                //Get the distance
                float distance = Vector3.Distance(interest.identity.RepresentedObject.transform.position, machine.transform.position);

                //Calculate the priority
                interest.value = GetPriority(sensor.Detections[i]);

                //Set as the new target if not assigned, or value is greater, or the distance is less and the value is the same
                if (priorityTarget.identity == null || interest.value > priorityTarget.value || (interest.value == priorityTarget.value && distance < closestDistance))
                {
                    // Higher priority wins, and equal priority goes to the entry nearer the
                    // machine. The first entry that passes the filter is always taken because no
                    // target is held yet.
                    priorityTarget = interest;
                    closestDistance = distance;
                }
            }

            return priorityTarget.identity != null;
        }

        /// <summary>
        /// Template method for subclasses to override some filtering
        /// </summary>
        /// <param name="interest">The interest to check</param>
        /// <param name="utilityMachine">The utility machine that will own this interest</param>
        /// <returns></returns>
        protected virtual bool IsInterestNotInteresting(InterestObject interest, UtilityMachine utilityMachine)
        {
            // Skips entries with no identity, with a destroyed or missing represented object, or
            // pointing at the machine's own object.
            return (interest.identity == null || !interest.identity.RepresentedObject || interest.identity.RepresentedObject == utilityMachine.gameObject);
        }

        private int GetPriority(InterestObject interest)
        {
            // Position in the preferred list sets the priority. With three preferred entities the
            // first scores 3, the second 3 - 1 = 2 and the third 1, and any entity not listed
            // scores -1, below every preferred one.
            if (preferedTargets.Contains(interest.identity.Key))
            {
                return (preferedTargets.Count - preferedTargets.IndexOf(interest.identity.Key));
            }

            return -1;
        }
    }
}
