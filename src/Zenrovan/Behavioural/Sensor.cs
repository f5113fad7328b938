/*
 * Periodically scans a sphere or box around this object for colliders on the chosen layers, turns
 * them into identities, and keeps the accepted ones in a fixed-size Detections array. Each
 * interval, CheckRangeForInterestItems queries physics into a reusable buffer and orders the hits
 * by distance from the sensor position. It drops hits that fail the tag, the filters or the
 * interest list, and packs the rest at the front. MonitorInterests then raises OnInterestFound
 * when anything is held. The query methods read only this packed array, so their results reflect
 * the last scan.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;


namespace Zenrovan.Behavioural
{
    public class Sensor : FastBehaviour, ISensor
    {
        #region Public Properties

        /// <summary>
        /// Number of valid entries at the front of Detections; during a scan it briefly holds the
        /// raw collider count before being set to the number accepted.
        /// </summary>
        public int DetectionCount { get; private set; }
        public InterestObject[] Detections { get; private set; }

        #endregion

        #region Events

        public event StateChanged OnInterestFound;

        #endregion

        private enum Shape
        {
            SPHERE, BOX};

        #region Variables

        [SerializeField]
        [Tooltip("If we should debug this component")]
        private bool debug;
        [Tooltip("The shape of the sensor area")]
        [SerializeField]
        [Header("Size")]
        private Shape shape;

        [DisplayIf("shape", Shape.SPHERE)]
        [SerializeField]
        [Tooltip("The range that the interests get checked at")]
        private float radius = 10f;
        [DisplayIf("shape", Shape.BOX)]
        [Tooltip("The range that the interests get checked at")]
        [SerializeField]
        private Vector3 boxExtends = new Vector3(10f, 10f, 10f);
        [Tooltip("The max amount of interests to track")]
        [SerializeField]
        private int maxInterests = 100;
        [Tooltip("The interests to look out for, ie. food/friends")]
        [SerializeField]
        [Header("Interests")]
        private List<Interest> interests;
        [SerializeField]
        private UnityEngine.Object[] interestFilterObjects;
        [Tooltip("The layers to monitor for interests")]
        [SerializeField]
        private LayerMask interestMask;
        [Tooltip("The tags to filter by")]
        [SerializeField]
        private string tagMask;

        private Collider[] sensorResults;
        private IGameObjectFilter[] interestFilters;

        #endregion

        #region Unity Methods

        protected virtual void Awake()
        {
            Detections = new InterestObject[maxInterests];
            sensorResults = new Collider[maxInterests];
            // Running OnValidate here builds the filter array at runtime as well.
            OnValidate();
        }

        private void OnValidate()
        {
            interestFilters = interestFilterObjects.Validate<IGameObjectFilter>();
        }

        protected override void IntervalUpdate()
        {
            Monitor();
        }

        private void OnDrawGizmos()
        {
            Gizmos.color = Color.white;
            if (shape == Shape.SPHERE)
            {
                Gizmos.DrawWireSphere(transform.position, radius);
            }
            else
            {
                Gizmos.DrawWireCube(transform.position, boxExtends * 2);
            }
        } 
        #endregion

        #region Public Methods

        public void AddInterests(Interest[] likes)
        {
            interests.AddRange(likes);
        }

        public int InterestCount(Entity entity)
        {
            return interests.Count((Interest item) => { return item.entity == entity; } );
        }

        public bool IsMonitoringIdentity(IIdentity identity)
        {
            if (DetectionCount > 0)
            {
                // Matches by represented object rather than by identity reference, so a different
                // identity for the same object still counts.
                return Detections.Take(DetectionCount).Any((InterestObject item) => { return item.identity.RepresentedObject == identity.RepresentedObject; });
            }

            return false;
        }

        public IIdentity GetPriorityInterest(bool incrementPriorityWithDistance = true)
        {
            IIdentity item = null;
            // Candidates must score above zero, so with the distance bonus off, entries valued
            // zero or less are never chosen and null is returned.
            int bestValue = 0;

            // Starting from the array length and dropping by one per valid entry gives earlier
            // entries a larger bonus. With 100 slots and two entries valued 0 and 5, the first
            // scores 99 + 0 = 99 and the second 98 + 5 = 103, so the second wins.
            int maxValues = Detections.Length;

            for (int i = 0; i < DetectionCount; i++)
            {
                if (Detections[i].identity.RepresentedObject != null)
                {
                    maxValues--;

                    if (incrementPriorityWithDistance)
                    {
                        if (bestValue < maxValues + Detections[i].value)
                        {
                            item = Detections[i].identity;
                            bestValue = maxValues + Detections[i].value;
                        }
                    }
                    else
                    {
                        if (bestValue < Detections[i].value)
                        {
                            item = Detections[i].identity;
                            bestValue = Detections[i].value;
                        }
                    }
                }
            }

            return item;
        }

        public IIdentity GetClosestInterest()
        {
            if (DetectionCount > 0)
            {
                // Relies on the scan keeping accepted entries in sorted order, so slot 0 holds the
                // first accepted hit.
                return Detections[0].identity;
            }

            return null;
        }
        #endregion

        #region Private Methods

        private void Monitor()
        {
            CheckRangeForInterestItems(interests);
            MonitorInterests();
        }

        private bool MonitorInterests()
        {
            if (interests != null && Detections != null)
            {
                if (DetectionCount > 0 && OnInterestFound != null)
                {
                    OnInterestFound();

                    if (debug)
                        print("Interest found nearby " + gameObject.name + ", found an object of interest!");

                    return true;
                }
            }
            else if (debug)
                print(gameObject.name + " does not have any interests to monitor");

            return false;
        }

        private void GetLocalCollidersSphere()
        {
            DetectionCount = Physics.OverlapSphereNonAlloc(transform.position, radius, sensorResults, interestMask);
        }
        private void GetLocalCollidersBox()
        {
            DetectionCount = Physics.OverlapBoxNonAlloc(transform.position, boxExtends, sensorResults, transform.rotation, interestMask);
        }

        private void CheckRangeForInterestItems(List<Interest> interestTypes)
        {
            int newTarget = 0;

			if (shape == Shape.SPHERE)
			{
				GetLocalCollidersSphere();
			}
			else
			{
				GetLocalCollidersBox();
			}

            
            // Only the first DetectionCount entries are sorted, since the rest of the buffer holds
            // hits left from earlier scans.
            sensorResults.SortByDistanceFromPosition(transform.position, true, DetectionCount);

            for (int i = 0; i < DetectionCount; i++)
            {
                // A missing collider ends the loop and drops any hits after it.
                if (!sensorResults[i]) { break; }

                if (!string.IsNullOrEmpty(tagMask) && !sensorResults[i].CompareTag(tagMask)) {
                    continue;
                }

                IIdentity identity = sensorResults[i].GetComponent<IIdentity>();
                

                // newTarget is the next free Detections slot and advances only when a hit is
                // accepted, so accepted entries are packed at the front in sorted order.
                if (interests.Count > 0)
                {
                    if (FilterInterest(identity, newTarget))
                    {
                        newTarget++;
                    }
                }
                else if (identity != null && identity.RepresentedObject != gameObject)
                {
                    AddInterest(identity, newTarget, 0);
                    newTarget++;
                }
            }
            // Slots past the accepted count are reset to default, so readers that stop at the
            // first empty identity, such as Targeter, can tell where the list ends.
            Array.Clear(Detections, newTarget, Detections.Length - newTarget);
            DetectionCount = newTarget;
        }

        private bool FilterInterest(IIdentity item, int index)
        {
            // Every filter must accept the object. After that, the first interest entry in list
            // order whose entity matches the key sets the priority, so earlier entries take
            // precedence.
            if (item != null && item.RepresentedObject != gameObject)
            {
                for (int i = 0; i < interestFilters.Length; i++)
                {
                    if (!interestFilters[i].IsInteresting(item.RepresentedObject))
                        return false;
                }

                for (int i = 0; i < interests.Count; i++)
                {
                    if (interests[i].entity.IsEntity(item.Key))
                    {
                        AddInterest(item, index, interests[i].value);
                        return true;
                    }
                }
            }
            return false;
        }
            
        private void AddInterest(IIdentity item, int index, int priority = 0)
        {
            Detections[index].identity = item;
            Detections[index].value = priority;
            if (debug)
                print(gameObject.name + " is now monitoring a new interest called " + item.RepresentedObject.name);
        } 
        #endregion
    }
}
