/*
 * Splits a component's per-frame work in two: NewUpdate runs every frame, IntervalUpdate once the
 * frame times added up since its last call reach updateInterval (every frame when it is 0).
 * Subclasses override those two and declare no Update of their own.
 */
using UnityEngine;

namespace Zenrovan
{
    /// <summary>
    /// A behaviour with an every frame update and a slower update on a fixed interval
    /// </summary>
    public abstract class FastBehaviour : MonoBehaviour
    {
        [Tooltip("The seconds between each interval update")]
        [SerializeField]
        protected float updateInterval;

        private float intervalTimer;

        private void Update()
        {
            NewUpdate();

            intervalTimer += Time.deltaTime;
            if (intervalTimer >= updateInterval)
            {
                intervalTimer = 0f;
                IntervalUpdate();
            }
        }

        /// <summary>
        /// Called every frame
        /// </summary>
        protected virtual void NewUpdate()
        {
        }

        /// <summary>
        /// Called each time updateInterval seconds have passed
        /// </summary>
        protected virtual void IntervalUpdate()
        {
        }
    }
}
