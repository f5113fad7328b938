/*
 * A Stopwatch that starts again whenever it is stopped. Because Awake calls StopTimer, it starts
 * running as soon as it awakes.
 */
using UnityEngine;

namespace Zenrovan.Timing
{
    public class LoopingStopwatch : Stopwatch
    {
        [Tooltip("The random range that should be applied to the timer, will be additive only")]
        [SerializeField]
        private float randomRange;
        
        public override void StopTimer() {
            base.StopTimer();
            StartTimer();
        }
    }
}
