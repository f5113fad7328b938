/*
 * Tests the countdown timers by building them inside StandIn.Build, stepping frames and reading
 * Active and Value, while a probe records the onTimerStart and onTimerEnd callbacks in the order
 * they fire.
 */
using Host;
using UnityEngine;
using Xunit;
using Zenrovan.Events;
using Zenrovan.Timing;
using static Game.Tests.Wiring;

namespace Game.Tests
{
    /// <summary>The countdown timers (02.26).</summary>
    public class TimingTests : EngineTest
    {
        [Fact]
        public void StopwatchCountsDownFromItsStartEventAndEndsOnce()
        {
            GlobalEvent start = Asset<GlobalEvent>("StartTimer"), stop = Asset<GlobalEvent>("StopTimer");
            Probe probe = NewProbe();
            Stopwatch watch = null;
            StandIn.Build(() => watch = new GameObject("Watch").AddComponent<Stopwatch>().Set("time", 1f)
                .Set("startHandler", new EventHandlerBasic { eventKey = start }).Set("stopHandler", new EventHandlerBasic { eventKey = stop })
                .Set("onTimerStart", Call(probe, "start")).Set("onTimerEnd", Call(probe, "end")));
            // With no start event yet, ten frames leave the watch inactive at its full time of 1.
            StandIn.Step(10);
            Assert.Equal((false, 1f), (watch.Active, watch.Value));
            start.InvokeGlobal();
            StandIn.Step(30);
            // A value near 0.5 after thirty frames means each step advances about 1/60 of a
            // second; the range allows for rounding.
            Assert.InRange(watch.Value, 0.49f, 0.51f);
            stop.InvokeGlobal();
            // The stop event both deactivates the watch and puts its value back to the full time.
            Assert.Equal((false, 1f), (watch.Active, watch.Value));

            // Restart begins a second countdown without the start event; 90 steps exceed the
            // roughly 60 needed, so the probe ends with a second start and a single end, because
            // the stopped run never ended.
            watch.Restart();
            StandIn.Step(90);
            Assert.Equal(new[] { "start", "start", "end" }, probe.calls);
            Assert.False(watch.Active);
            Assert.True(watch.Value < 0f);
        }

        [Fact]
        public void LoopingStopwatchRunsFromAwakeAndAgainAfterEachCountdown()
        {
            Probe probe = NewProbe();
            LoopingStopwatch loop = null;
            StandIn.Build(() => loop = new GameObject("Loop").AddComponent<LoopingStopwatch>().Set("time", 0.5f)
                .Set("onTimerStart", Call(probe, "start")).Set("onTimerEnd", Call(probe, "end")));
            // At about 1/60 s per step a 0.5 s countdown takes 30 steps, so 65 steps cover two
            // full cycles and the start of a third: five calls, and the timer is still active.
            StandIn.Step(65);
            Assert.Equal(new[] { "start", "end", "start", "end", "start" }, probe.calls);
            Assert.True(loop.Active);
        }
    }
}
