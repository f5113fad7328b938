/*
 * Drives the utility machine and its controller locks, the health component and the local and
 * global sensors, with each fact building objects inside StandIn.Build and advancing frames
 * through StandIn.Step. Make creates one configured component, Thing makes it an entity-keyed
 * Identity with a box collider, and Sense fills a sensor's settings by name through Set. Most
 * facts therefore read as a small layout of positions followed by expectations. Locker and Chaser
 * give the machine controllers whose counters show how often each one ran and how often it lost
 * its lock.
 */
using System;
using System.Collections.Generic;
using Host;
using UnityEngine;
using Xunit;
using Zenrovan;
using Zenrovan.Behavioural;
using Zenrovan.Behavioural.UtilityMachine;
using static Game.Tests.Wiring;

namespace Game.Tests
{
    /// <summary>
    /// Each update tries to lock the machine's transform and keeps the result in locked, so the
    /// lock test can see which controller holds it; LostLock only counts.
    /// </summary>
    public class Locker : AIController
    {
        public int updates, lost;
        public bool locked;
        protected override void InitializeController() { SetPriority(priorityMultiplier); }
        protected override void UpdateController() { updates++; locked = TryLock(machine.transform); }
        public override void LostLock(object obj) { lost++; }
    }

    /// <summary>
    /// Adds nothing but a type of its own, which gives its priority a separate memory key:
    /// typeof(Chaser).FullName plus Priority.
    /// </summary>
    public class Chaser : Locker { }

    /// <summary>AI memory, the utility machine and its locks, health and the sensors (10.1, 10.2, 10.7-10.9).</summary>
    public class AiTests : EngineTest
    {
        /// <summary>
        /// The set callback runs in the same Build call that adds the component, so the settings
        /// are in place when Build returns; the component is handed out through the captured local.
        /// </summary>
        internal static T Make<T>(string name, Vector3 position, Func<T, T> set = null) where T : Component
        {
            T component = null;
            StandIn.Build(() =>
            {
                var go = new GameObject(name);
                go.transform.position = position;
                component = go.AddComponent<T>();
                if (set != null) set(component);
            });
            return component;
        }

        internal static Identity Thing(string name, Entity entity, Vector3 position)
        {
            return Make<Identity>(name, position, i => { i.gameObject.AddComponent<BoxCollider>(); return i.Set("key", entity); });
        }

        /// <summary>
        /// Caps the sensor at four interests, takes every layer (~0 sets all mask bits) and copies
        /// the interests into a new list; with none passed, that list is empty.
        /// </summary>
        internal static Sensor Sense(Sensor sensor, float radius, params Interest[] interests)
        {
            return sensor.Set("radius", radius).Set("maxInterests", 4).Set("interestMask", (LayerMask)~0)
                .Set("interests", new List<Interest>(interests)).Set("interestFilterObjects", new UnityEngine.Object[0]);
        }

        [Fact]
        public void MachineMemoryCountsFlagsAndResets()
        {
            UtilityMachine machine = Make<UtilityMachine>("Ai", Vector3.zero, m => m.Set("controllers", new AIController[0]));
            int sets = 0;
            machine.onMemorySet += () => sets++;
            Assert.Equal((0, 0f, null), (machine.GetMemory<int>("Kills"), machine.GetMemory("Speed", typeof(float)), machine.GetMemory("Name", typeof(string))));
            machine.IncrementInt("Kills");
            machine.IncrementInt("Kills");
            machine.DecrementInt("Lives");
            machine.SetBoolTrue("Alert");
            machine.SetMemory("Name", "Rex");
            Assert.Equal((2, -1, true, "Rex"), (machine.GetMemory<int>("Kills"), machine.GetMemory<int>("Lives"), machine.GetMemory<bool>("Alert"), machine.GetMemory("Name", typeof(string))));
            machine.SetBoolFalse("Alert");
            Assert.False(machine.GetMemory<bool>("Alert"));
            machine.Reset();
            // Seven events: two increments, one decrement, two bool sets, one SetMemory and one
            // more from Reset, which also returns Kills to 0.
            Assert.Equal((0, 7), (machine.GetMemory<int>("Kills"), sets));
        }

        [Fact]
        public void MachineRunsClonedControllersAndTheHigherPriorityTakesTheLock()
        {
            Locker low = Asset<Locker>("Low").Set("updateInterval", 1f);
            Chaser high = Asset<Chaser>("High").Set("updateInterval", 0.5f).Set("priorityMultiplier", 2);
            UtilityMachine machine = Make<UtilityMachine>("Ai", Vector3.zero, m => m.Set("controllers", new AIController[] { low, high }));
            // After one step both clones have run once and Chaser's, at priority 2, holds the
            // lock, so Locker's clone has lost it once; the original asset never ran.
            StandIn.Step();
            var clones = (AIController[])machine.Get("controllers");
            var (lowClone, highClone) = ((Locker)clones[0], (Chaser)clones[1]);
            Assert.NotSame(low, lowClone);
            Assert.Equal((1, 1, 0), (lowClone.updates, lowClone.lost, low.updates));
            Assert.True(highClone.locked);
            Assert.Equal(2, machine.GetMemory<int>(typeof(Chaser).FullName + "Priority"));

            // 45 steps bring only the 0.5-interval clone round again; 30 more pass one more
            // interval for each, giving 2 and 3 updates.
            StandIn.Step(45);
            Assert.Equal((1, 2), (lowClone.updates, highClone.updates));
            StandIn.Step(30);
            Assert.Equal((2, 3), (lowClone.updates, highClone.updates));
            Assert.False(lowClone.locked);
            Assert.True(machine.HasLock(highClone, machine.transform));

            // Destroying the machine takes the clones with it but not the assets they were cloned
            // from, and Unity's == reports destroyed objects as null.
            UnityEngine.Object.Destroy(machine.gameObject);
            StandIn.Step(2);
            Assert.True(lowClone == null && highClone == null);
            Assert.False(low == null);
        }

        [Fact]
        public void HealthFallsRegeneratesAndDepletesOnce()
        {
            Health health = Make<Health>("Crate", Vector3.zero, h => h.Set("health", 10).Set("regenerate", true).Set("updateInterval", 1f));
            StandIn.Step();
            int changed = 0, depleted = 0;
            health.OnHealthChanged += () => changed++;
            health.OnHealthDepleted += () => depleted++;
            health.Hurt(4);
            Assert.Equal((6, 0.6f), (health.HealthAmount, health.HealthPercent));
            // Regeneration gives back one point within 65 steps and, 260 steps later, stops at the
            // starting 10 instead of going past it.
            StandIn.Step(65);
            Assert.Equal(7, health.HealthAmount);
            StandIn.Step(260);
            Assert.Equal(10, health.HealthAmount);

            // A hit bigger than what remains leaves 0, not less. With the extra hit at 0, the test
            // expects three change events, one depletion and no regeneration over the next 130
            // steps.
            health.Hurt(25.7f);
            health.Hurt(1);
            StandIn.Step(130);
            Assert.Equal((0, 0f, 3, 1), (health.HealthAmount, health.HealthPercent, changed, depleted));
        }

        [Fact]
        public void SensorListsInterestsNearestFirst()
        {
            Entity foe = Asset<Entity>("Foe"), friend = Asset<Entity>("Friend");
            Sensor sensor = Make<Sensor>("Eyes", Vector3.zero, s => Sense(s, 5f, new Interest { entity = foe, value = 2 }));
            // Far at 4 and Near at 2 are Foes inside radius 5, Pal is a Friend that no interest
            // names, and Away at 9 lies outside the radius.
            Identity far = Thing("Far", foe, new Vector3(4, 0, 0)), near = Thing("Near", foe, new Vector3(0, 0, 2)), pal = Thing("Pal", friend, new Vector3(1, 0, 0));
            Thing("Away", foe, new Vector3(9, 0, 0));
            int found = 0;
            sensor.OnInterestFound += () => found++;
            StandIn.Step();
            Assert.Equal(2, sensor.DetectionCount);
            Assert.Equal(new IIdentity[] { near, far }, new[] { sensor.Detections[0].identity, sensor.Detections[1].identity });
            // OnInterestFound fires once for the scan, not once per detection.
            Assert.Equal((1, near, near), (found, sensor.GetClosestInterest(), sensor.GetPriorityInterest()));
            Assert.True(sensor.IsMonitoringIdentity(far));
            Assert.False(sensor.IsMonitoringIdentity(pal));

            sensor.AddInterests(new[] { new Interest { entity = friend, value = 5 } });
            StandIn.Step();
            Assert.Equal((3, pal, 1), (sensor.DetectionCount, sensor.GetPriorityInterest(false), sensor.InterestCount(friend)));
        }

        [Fact]
        public void SensorDropsWhatLeftAndRaisesNothingWhenEmpty()
        {
            Entity foe = Asset<Entity>("Foe");
            Sensor sensor = Make<Sensor>("Eyes", Vector3.zero, s => Sense(s, 5f, new Interest { entity = foe, value = 1 }));
            Identity a = Thing("A", foe, new Vector3(1, 0, 0)), b = Thing("B", foe, new Vector3(2, 0, 0));
            int found = 0;
            sensor.OnInterestFound += () => found++;
            StandIn.Step();
            b.transform.position = new Vector3(30, 0, 0);
            StandIn.Step();
            // B's old slot is cleared to null rather than left holding B.
            Assert.Equal((1, (IIdentity)a, (IIdentity)null), (sensor.DetectionCount, sensor.Detections[0].identity, sensor.Detections[1].identity));
            a.transform.position = new Vector3(30, 0, 0);
            StandIn.Step(3);
            // found ends at 2, one for each scan that still saw A; the three empty scans raise
            // nothing and both queries return null.
            Assert.Equal((0, 2, (IIdentity)null, (IIdentity)null), (sensor.DetectionCount, found, sensor.GetClosestInterest(), sensor.GetPriorityInterest()));
            Assert.False(sensor.IsMonitoringIdentity(a));
        }

        [Fact]
        public void SensorKeepsTaggedObjectsAndSkipsItselfAndStrangers()
        {
            Entity foe = Asset<Entity>("Foe");
            // No interests, only a tag mask. The sensor's own object carries a Foe identity, a
            // collider and the Enemy tag, so it is in range and tagged, yet it must not be
            // detected.
            Sensor sensor = Make<Sensor>("Eyes", Vector3.zero, s => { Sense(s, 5f).Set("tagMask", "Enemy"); s.gameObject.AddComponent<Identity>().Set("key", foe); s.gameObject.AddComponent<BoxCollider>(); return s; });
            sensor.tag = "Enemy";
            Identity tagged = Thing("Tagged", foe, new Vector3(2, 0, 0)), plain = Thing("Plain", foe, new Vector3(1, 0, 0));
            tagged.tag = "Enemy";
            Make<BoxCollider>("Rock", new Vector3(0, 0, 1)).tag = "Enemy";
            StandIn.Step();
            Assert.Equal((1, tagged), (sensor.DetectionCount, sensor.Detections[0].identity));

            // Radius 0 and shape 1 leave only the box, which reaches 1.2 along x. It takes in the
            // Eyes identity at the origin and Plain at x=1 but not Tagged at x=2, and Plain, being
            // farther, comes second.
            Sensor box = Make<Sensor>("Box", Vector3.zero, s => Sense(s, 0f).Set("shape", 1).Set("boxExtends", new Vector3(1.2f, 1, 1)));
            StandIn.Step();
            Assert.Equal((2, plain), (box.DetectionCount, box.Detections[1].identity));
        }

        [Fact]
        public void GlobalSensorsAnswerByKeyAndMakeWayForTheNextScene()
        {
            Key radar = Asset<Key>("Radar");
            Entity foe = Asset<Entity>("Foe");
            GlobalSensor sensor = Make<GlobalSensor>("Radar", Vector3.zero, s => (GlobalSensor)Sense(s, 10f, new Interest { entity = foe, value = 1 }).Set("key", radar));
            Identity west = Thing("West", foe, new Vector3(-3, 0, 0)), east = Thing("East", foe, new Vector3(5, 0, 0));
            StandIn.Step();
            Assert.Same(sensor, GlobalSensor.GetSensor(radar));
            // Closest to (6,0,0) is East, 1 away against West's 9. The priority query, given no
            // point, returns West, which is 3 from the sensor against East's 5.
            Assert.Equal((east, west), (GlobalSensor.GetClosestInterest(radar, new Vector3(6, 0, 0)), GlobalSensor.GetPriorityInterest(radar)));

            UnityEngine.Object.Destroy(sensor.gameObject);
            StandIn.Step();
            Assert.Null(GlobalSensor.GetSensor(radar));
            GlobalSensor next = Make<GlobalSensor>("Radar", Vector3.zero, s => (GlobalSensor)Sense(s, 10f).Set("key", radar));
            Assert.Same(next, GlobalSensor.GetSensor(radar));
            // A twin is made under the same key while next is registered; once next is destroyed,
            // the twin answers for the key instead of leaving it empty.
            GlobalSensor twin = Make<GlobalSensor>("Radar", Vector3.zero, s => (GlobalSensor)Sense(s, 10f).Set("key", radar));
            UnityEngine.Object.Destroy(next.gameObject);
            StandIn.Step();
            Assert.Same(twin, GlobalSensor.GetSensor(radar));
        }
    }
}
