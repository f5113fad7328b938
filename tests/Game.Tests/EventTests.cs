/*
 * Test helpers and event tests build assets and handlers the way the inspector would. They create
 * ScriptableObjects, add persistent listeners, and reach private nested types through reflection.
 * The tests raise events through global, counter, machine and timeline assets, then assert the
 * order of the Probe's calls, the counters, or the log lines. Each StandIn.Step is one frame, and
 * the delay tests assume 60 frames per second: a 0.5 s delay has not fired after 25 frames and has
 * fired by frame 31.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Host;
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using Zenrovan;
using Zenrovan.Events;
using Zenrovan.Utility;
using static Game.Tests.Wiring;
using static Zenrovan.ComparisonMode;
using static Zenrovan.VariableType;

namespace Game.Tests
{
    /// <summary>A scene object whose methods the inspector wires to events.</summary>
    public class Probe : MonoBehaviour
    {
        /// <summary>
        /// Records every call in arrival order, so tests can assert both which listeners ran and in
        /// what order.
        /// </summary>
        public readonly List<string> calls = new List<string>();
        public void Note(string call) { calls.Add(call); }
        /// <summary>
        /// The "int " prefix tells apart calls that arrived with a number from calls to Note.
        /// </summary>
        public void Take(int value) { calls.Add("int " + value); }
    }

    /// <summary>Assets, handlers and event wiring as the inspector gives them.</summary>
    internal static class Wiring
    {
        public static T Asset<T>(string name) where T : ScriptableObject
        {
            T asset = ScriptableObject.CreateInstance<T>();
            // The name matters because debug messages quote the asset's name, as in the "Lonely"
            // log lines.
            asset.name = name;
            return asset;
        }

        public static Probe NewProbe() { return new GameObject("Probe").AddComponent<Probe>(); }

        public static UnityEvent Call(Probe probe, string note)
        {
            var call = new UnityEvent();
            // Stored as a persistent listener with a fixed string, so invoking the event calls
            // Note with that string, as an inspector-made wiring would.
            call.AddPersistentListener(probe, "Note", note);
            return call;
        }

        public static EventHandlerAdvanced Handler(GlobalEvent key, VariableType type, Probe probe, string method, object argument)
        {
            var handler = new EventHandlerAdvanced { eventKey = key, parameterType = type, eventHandler = new UnityEvent() };
            // argument is the listener's stored argument. For an INT handler the tests see the
            // invoked value in its place, as "int 3" when InvokeGlobal(3) is called.
            handler.eventHandler.AddPersistentListener(probe, method, argument);
            return handler;
        }

        public static EventAgent Agent(string name, params EventHandlerAdvanced[] handlers)
        {
            EventAgent agent = null;
            // Set runs inside Build, so the handlers are in place before the engine starts the
            // agent.
            StandIn.Build(() => agent = new GameObject(name).AddComponent<EventAgent>().Set("handlers", handlers));
            return agent;
        }

        public static EventHandlerBasic Listen(GlobalEvent key, Action call)
        {
            var handler = new EventHandlerBasic { eventKey = key };
            // Initialize runs before the callback is attached. Later, Destroy takes the handler
            // off the event again.
            handler.Initialize(null);
            handler.onInvoke += call.Invoke;
            return handler;
        }

        public static DynamicValue Value(VariableType type, object value)
        {
            // Fills the value field named from the type in lower case plus "Value", for example
            // INT gives "intValue" and STRING gives "stringValue".
            return new DynamicValue().Set("type", type).Set(type.ToString().ToLower() + "Value", value);
        }

        /// <summary>An array of the owner's private nested class, each element given field/value pairs.</summary>
        public static Array Elements(Type owner, string nested, params object[][] fields)
        {
            // Only non-public nested types are found here, which suits the private element classes
            // these tests fill.
            Type type = owner.GetNestedType(nested, BindingFlags.NonPublic);
            Array array = Array.CreateInstance(type, fields.Length);
            for (int i = 0; i < fields.Length; i++)
            {
                // The true argument allows a non-public parameterless constructor.
                object element = Activator.CreateInstance(type, true);
                // Each inner array alternates field name and value, so it must hold an even count.
                // For example { "globalEvent", hide, "time", 1f } sets two fields.
                for (int f = 0; f < fields[i].Length; f += 2)
                {
                    element.Set((string)fields[i][f], fields[i][f + 1]);
                }
                array.SetValue(element, i);
            }
            return array;
        }

        public static List<string> Logs()
        {
            var logs = new List<string>();
            // Lines read "Type: message", such as "Error: ...". The handler stays subscribed, so
            // it keeps collecting for the rest of the test.
            Application.logMessageReceived += (message, trace, type) => logs.Add(type + ": " + message);
            return logs;
        }
    }

    /// <summary>The event bus and the preference filter (02.1-02.11, 02.29).</summary>
    public class EventTests : EngineTest
    {
        [Fact]
        public void GlobalEventReachesEveryRegisteredHandlerUntilItsOwnerGoes()
        {
            GlobalEvent step = Asset<GlobalEvent>("TutorialStep");
            Probe probe = NewProbe();
            // Two handlers on one key, one expecting an int and one taking no value, both on the
            // same agent.
            EventAgent board = Agent("Board", Handler(step, INT, probe, "Take", 0), Handler(step, NONE, probe, "Note", "step"));
            int basic = 0;
            EventHandlerBasic handler = Listen(step, () => basic++);

            step.InvokeGlobal(3);
            step.InvokeGlobal();
            // Trace: InvokeGlobal(3) gives "int 3" and "step", then InvokeGlobal() gives "int 0"
            // and "step", and basic reaches 2.
            Assert.Equal(new[] { "int 3", "step", "int 0", "step" }, probe.calls);

            handler.Destroy();
            UnityEngine.Object.DestroyImmediate(board.gameObject);
            step.InvokeGlobal(5);
            // After the basic handler is destroyed and the board's object is gone, invoking again
            // adds nothing: still 4 probe calls and basic still 2.
            Assert.Equal((4, 2), (probe.calls.Count, basic));
        }

        [Fact]
        public void InvokeOnReachesOnlyThatObjectAndChecksTheValueType()
        {
            GlobalEvent step = Asset<GlobalEvent>("TutorialStep");
            Probe probe = NewProbe();
            EventAgent first = Agent("First", Handler(step, INT, probe, "Take", 0));
            Agent("Second", Handler(step, INT, probe, "Take", 0));
            // Only the First agent is reached, even though Second listens on the same key.
            step.InvokeOn(first, 4);
            Assert.Equal(new[] { "int 4" }, probe.calls);
            // A string sent to an INT handler throws instead of being converted.
            Exception mismatch = Assert.Throws<Exception>(() => step.InvokeOn(first, "four"));
            Assert.StartsWith("Type mismatch", mismatch.Message);
        }

        [Fact]
        public void DebugLogsCallsThatReachNobody()
        {
            List<string> logs = Logs();
            // The debug flag is what makes an unanswered call log at all.
            GlobalEvent lonely = Asset<GlobalEvent>("Lonely").Set("debug", true);
            lonely.InvokeGlobal();
            lonely.InvokeOn(NewProbe());
            Agent("Agent").Set("debug", true).InvokeEvent(lonely);
            Assert.Equal(new[] { "Error: Global event with key Lonely has no registered receivers",
                "Warning: Trying to invoke event Lonely on Probe but it does not contain an event receiver" }, logs.Take(2));
            // The third line comes from the agent's own debug flag, and the pattern allows extra
            // text after the key.
            Assert.Matches("^Error: Event with key Lonely.* invoked on Agent but the event does not exist$", logs[2]);
        }

        [Fact]
        public void PropagatorForwardsOnlyFilteredKeysToTheParentAgent()
        {
            GlobalEvent open = Asset<GlobalEvent>("Open"), close = Asset<GlobalEvent>("Close");
            Probe probe = NewProbe();
            EventPropagator handle = null;
            StandIn.Build(() =>
            {
                EventAgent door = new GameObject("Door").AddComponent<EventAgent>().Set("handlers", new[] {
                    Handler(open, INT, probe, "Take", 0), Handler(close, NONE, probe, "Note", "close") });
                // Only the Open key passes the filter. The agent is found by parenting the handle
                // under the door below.
                handle = new GameObject("Handle").AddComponent<EventPropagator>().Set("filter", new List<Key> { open });
                handle.transform.SetParent(door.transform);
            });
            open.InvokeOn(handle, 2);
            close.InvokeOn(handle);
            // The Close call stops at the filter, so only the int call reaches the probe.
            Assert.Equal(new[] { "int 2" }, probe.calls);

            List<string> logs = Logs();
            // A propagator with no parent agent logs an error as soon as it is built.
            StandIn.Build(() => new GameObject("Orphan").AddComponent<EventPropagator>());
            Assert.Contains("Error: Orphan could not find a parent handler to propagate events to", logs);
        }

        [Fact]
        public void InvokeGlobalAfterCallsOnceTheDelayIsOverThenForgetsTheCall()
        {
            GlobalEvent later = Asset<GlobalEvent>("Later");
            int calls = 0;
            Listen(later, () => calls++);
            // Holds the pending delayed calls, so the test can check that a call is dropped once
            // it has run.
            var invokes = (List<Coroutine>)later.Get("invokes");
            later.InvokeGlobalAfter(0.5f);
            later.InvokeGlobalAfter(0f);
            StandIn.Step();
            // The zero delay fires in the first frame, and the 0.5 s call is still pending, so one
            // call and one entry remain.
            Assert.Equal((1, 1), (calls, invokes.Count));
            StandIn.Step(24);
            Assert.Equal(1, calls);
            StandIn.Step(6);
            // By frame 31 the delayed call has fired and its entry is removed.
            Assert.Equal((2, 0), (calls, invokes.Count));
        }

        [Fact]
        public void CounterFiresAtItsCountAndResetsPendingIncrements()
        {
            CounterEvent pairs = Asset<CounterEvent>("Pairs").Set("resetOnComplete", true);
            int fired = 0;
            Listen(pairs, () => fired++);
            pairs.Increment();
            pairs.Increment();
            // Two increments fire the counter once, and resetOnComplete puts TriggerCount back to
            // 0.
            Assert.Equal((1, 0), (fired, pairs.TriggerCount));

            pairs.IncrementDelayed(0.5f);
            pairs.ResetCounter();
            StandIn.Step(60);
            // ResetCounter also cancels the delayed increment still pending, so the count stays 0
            // a second later.
            Assert.Equal(0, pairs.TriggerCount);

            pairs.IncrementDelayed(0.5f);
            StandIn.Step(60);
            Assert.Equal(1, pairs.TriggerCount);
            pairs.ResetAll();
            pairs.Increment();
            // The assertion expects the single Increment after ResetAll to fire the counter a
            // second time.
            Assert.Equal(2, fired);
        }

        private static EventMachine.MachineEvent Rule(GlobalEvent target, bool passValue, string key, ComparisonMode mode, DynamicValue value)
        {
            // passValue decides whether the rule hands a value to its event. The condition tests
            // the machine's memory under key with the given mode and value.
            return new EventMachine.MachineEvent().Set("globalEvent", target).Set("passValue", passValue)
                .Set("condition", new Condition { key = key }.Set("mode", mode).Set("value", value));
        }

        [Fact]
        public void MachineFiresTheEventsWhoseConditionsItsMemoryPasses()
        {
            GlobalEvent lives = Asset<GlobalEvent>("Lives"), named = Asset<GlobalEvent>("Named");
            Probe probe = NewProbe();
            EventAgent hud = Agent("Hud", Handler(lives, INT, probe, "Take", 0), Handler(named, NONE, probe, "Note", "named"));
            EventMachine machine = Asset<EventMachine>("Machine").Set("machineEvents", new[] {
                Rule(lives, true, "lives", GREATER, Value(INT, 0)),
                Rule(named, false, "player", NOT_EQUAL, Value(STRING, "")) });

            machine.InvokeGlobal();
            // With empty memory, neither condition passes and nothing fires.
            Assert.Empty(probe.calls);
            machine.SetMemory("lives", 2);
            machine.SetMemory("player", "Ana");
            machine.InvokeGlobal();
            machine.InvokeGlobal(5);
            machine.InvokeOn(hud);
            // Trace: with lives 2 and player "Ana", both rules pass. A bare InvokeGlobal forwards
            // the memory's 2, InvokeGlobal(5) forwards 5, and InvokeOn(hud) forwards 2 again.
            Assert.Equal(new[] { "int 2", "named", "int 5", "named", "int 2", "named" }, probe.calls);
        }

        [Fact]
        public void TimelinePlaysOnTimeLocksWhilePendingAndStops()
        {
            GlobalEvent show = Asset<GlobalEvent>("Show"), hide = Asset<GlobalEvent>("Hide");
            var log = new List<string>();
            Listen(show, () => log.Add("show"));
            Listen(hide, () => log.Add("hide"));
            // Show plays at the start and hide one second later. lockWhenCalled makes calls that
            // arrive while the timeline is playing do nothing.
            EventTimeline popup = Asset<EventTimeline>("Popup").Set("lockWhenCalled", true).Set("events",
                Elements(typeof(EventTimeline), "EventPlayer", new object[] { "globalEvent", show }, new object[] { "globalEvent", hide, "time", 1f }));

            popup.InvokeGlobal();
            StandIn.Step(30);
            popup.InvokeGlobal();
            StandIn.Step(31);
            // The second call at frame 30 falls inside the lock, so only one show and one hide
            // appear by frame 61.
            Assert.Equal(new[] { "show", "hide" }, log);

            popup.InvokeGlobal();
            popup.InvokeGlobalAfter(0.5f);
            popup.Stop();
            StandIn.Step(100);
            popup.InvokeGlobal();
            // Stop cancels both the pending hide and the delayed replay, and it frees the lock, so
            // the next call shows again at once.
            Assert.Equal(new[] { "show", "hide", "show", "show" }, log);
        }

        [Fact]
        public void LifecycleEventsFireOnTheirMessages()
        {
            Probe probe = NewProbe();
            GameObject spawned = new GameObject("Spawned");
            // The enum is private to MonoEvents, so it is reached by reflection and its members
            // are parsed by name.
            Type kind = typeof(MonoEvents).GetNestedType("MonoEventType", BindingFlags.NonPublic);
            object[] Entry(string type) { return new object[] { "eventType", Enum.Parse(kind, type), "monoEvent", Call(probe, type) }; }
            StandIn.Build(() =>
            {
                spawned.AddComponent<MonoEvents>().Set("events", Elements(typeof(MonoEvents), "MonoEvent", Entry("Awake"), Entry("OnSpawn"), Entry("OnDisable")));
                LifecycleSpawnEvents lifecycle = spawned.AddComponent<LifecycleSpawnEvents>()
                    .Set("initializeMethod", InitializeMethod.START).Set("deinitializeMethod", DeinitializeMethod.DISABLE);
                lifecycle.onInitialize = Call(probe, "initialize");
                lifecycle.onDeinitialize = Call(probe, "deinitialize");
                lifecycle.onSpawned = Call(probe, "spawned");
            });
            // Only Awake runs inside Build. The other messages wait for later steps.
            Assert.Equal(new[] { "Awake" }, probe.calls);
            // This frame runs Start, which is why the START initialize method fires here.
            StandIn.Step();
            foreach (ISpawnable spawnable in spawned.GetComponents<ISpawnable>())
            {
                // Both components implement ISpawnable, giving "OnSpawn" from MonoEvents and
                // "spawned" from the lifecycle component.
                spawnable.OnSpawn();
            }
            // Disabling fires OnDisable and then the DISABLE deinitialize method, in that order.
            spawned.SetActive(false);
            Assert.Equal(new[] { "Awake", "initialize", "OnSpawn", "spawned", "OnDisable", "deinitialize" }, probe.calls);
        }

        [Fact]
        public void TimerEventCompletesAfterItsDelay()
        {
            Probe probe = NewProbe();
            StandIn.Build(() => new GameObject("Timer").AddComponent<TimerEvent>().Set("startOnAwake", true).Set("delay", 0.5f)
                .Set("onComplete", Call(probe, "done")));
            StandIn.Step(25);
            int early = probe.calls.Count;
            StandIn.Step(6);
            // None at 25 frames and one by frame 31 matches a 0.5 s delay at 60 frames per second.
            Assert.Equal((0, 1), (early, probe.calls.Count));
        }

        [Fact]
        public void DynamicValueComparesNumbersBySizeAndOthersOnlyForEquality()
        {
            // Each expected array below gives one result per enum member, in declaration order.
            var modes = (ComparisonMode[])Enum.GetValues(typeof(ComparisonMode));
            DynamicValue five = Value(INT, 5);
            Assert.Equal(new[] { false, true, true, true, false, false }, modes.Select(mode => five.Compare(3, mode)));
            // An int 5 compared with the float 5f counts as equal, so number types mix.
            Assert.Equal(new[] { true, false, false, true, false, true }, modes.Select(mode => five.Compare(5f, mode)));
            DynamicValue yes = Value(BOOL, true);
            // A bool passes only under the first mode, and every size comparison is false.
            Assert.Equal(new[] { true, false, false, false, false, false }, modes.Select(mode => yes.Compare(true, mode)));
            // A string compared with null under NOT_EQUAL gives false, not true.
            Assert.False(Value(STRING, "en").Compare(null, NOT_EQUAL));
        }

        private static object[] Filter(string key, ComparisonMode mode, VariableType type, object value)
        {
            // Field names of a filter element: the stored key, how to compare, and the value to
            // compare with.
            return new object[] { "key", key, "compareMode", mode, "value", Value(type, value) };
        }

        [Fact]
        public void PreferenceFilterPassesOnlyWhenEveryStoredValueCompares()
        {
            PlayerPrefs.SetString("Language", "en");
            PlayerPrefs.SetInt("Level", 4);
            Probe probe = NewProbe();
            PreferenceFilter filter = null;
            StandIn.Build(() =>
            {
                filter = new GameObject("Filter").AddComponent<PreferenceFilter>().Set("filters", Elements(typeof(PreferenceFilter), "Filter",
                    Filter("Muted", EQUAL, BOOL, false),
                    Filter("Language", NOT_EQUAL, STRING, "fr"),
                    Filter("Level", GREATER_OR_EQUAL, INT, 3)));
                filter.onPass = Call(probe, "pass");
                filter.onFail = Call(probe, "fail");
            });
            PlayerPrefs.SetInt("Muted", 1);
            filter.CheckFilter();
            PlayerPrefs.SetInt("Muted", 0);
            PlayerPrefs.SetString("Language", "fr");
            filter.CheckFilter();
            // Three calls from two checks: the filter checks once while it is built and passes,
            // since Muted is unset then. Muted set to 1 then fails the first filter, and Language
            // "fr" fails the second.
            Assert.Equal(new[] { "pass", "fail", "fail" }, probe.calls);
        }
    }
}
