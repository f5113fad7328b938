/*
 * Sensor that registers itself in a static lookup under an object key set in the inspector, so
 * other code can query its detections without a direct reference. The static methods find the
 * sensor by key and either read its detections or pass the call on to it, logging an error and
 * returning null when no sensor is registered under that key.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Zenrovan.Behavioural
{
    public class GlobalSensor : Sensor
    {
        #region Variables

        [Tooltip("The key to access this trigger")]
        [SerializeField]
        private UnityEngine.Object key;

        /// <summary>
        /// Shared by all instances and holding one sensor per key; a sensor registered later under
        /// the same key replaces the earlier one.
        /// </summary>
        private static Dictionary<UnityEngine.Object, GlobalSensor> sensors = new Dictionary<UnityEngine.Object, GlobalSensor>();

        #endregion
        
        #region Methods

        protected override void Awake()
        {
            base.Awake();
            sensors[key] = this;
        }

        private void OnDestroy()
        {
            // The entry is removed only if it still points to this sensor, so destroying a
            // replaced sensor does not unregister the one that replaced it.
            if (sensors.TryGetValue(key, out GlobalSensor sensor) && sensor == this)
            {
                sensors.Remove(key);
            }
        }

        public static IIdentity GetClosestInterest(UnityEngine.Object key, Vector3 position)
        {

            if (sensors.ContainsKey(key))
            {
                InterestObject[] detections = sensors[key].Detections;

                float closestDistance = float.MaxValue;

                IIdentity closestIdentity = null;

                // Scans the filled detection slots and keeps the one whose represented object is
                // nearest the given position, whatever the sensor's own order; returns null when
                // the sensor holds no detections.
                for (int i = 0; i < sensors[key].DetectionCount; i++)
                {
                    float distance = Vector3.Distance(position, detections[i].identity.RepresentedObject.transform.position);

                    if (distance < closestDistance)
                    {
                        closestIdentity = detections[i].identity;
                        closestDistance = distance;
                    }
                }

                return closestIdentity;
            }
            else
            {
                Debug.LogError(key.name + " is not a key for any Global Sensors");
                return null;
            }
        }

        public static IIdentity GetPriorityInterest(UnityEngine.Object key, bool incrementPriorityWithDistance = true)
        {
            if (sensors.ContainsKey(key))
            {
                return sensors[key].GetPriorityInterest(incrementPriorityWithDistance);
            }
            else
            {
                Debug.LogError(key.name + " is not a key for any Global Sensors");
                return null;
            }
        }

        public static Sensor GetSensor(UnityEngine.Object key)
        {
            if (sensors.ContainsKey(key))
            {
                return sensors[key];
            }
            else
            {
                Debug.LogError(key.name + " is not a key for any Global Sensors");
                return null;
            }
        } 
        #endregion
    }
}
