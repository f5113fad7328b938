/*
 * A Stopwatch that starts again whenever it is stopped. Because Awake calls StopTimer, it starts
 * running as soon as it awakes, and it is stopped (so started again) each time the countdown ends.
 */
using UnityEngine;

namespace Zenrovan.Timing
{
    public class LoopingStopwatch : Stopwatch
    {
        [Tooltip("The random range that should be applied to the timer, will be additive only")]
        [SerializeField]
        private float randomRange;
        
        protected override void Update() {
            base.Update();
            if(Value < 0) {
                StopTimer();
            }
        }

        public override void StopTimer() {
            base.StopTimer();
            StartTimer();
        }
    }
}
