/*
 * Tests that build scenes with the shared helpers Make, Asset, Set and the Sense, Thing and Grid
 * builders, then advance them with StandIn.Step or StandIn.StepUntil and check the results. They
 * cover the wander and target-picking controllers on a UtilityMachine, single, clock-synced and
 * area attacks against Health, avoidance steering, the grid map agent, and the transform,
 * directional and NavMeshAgent movers. They also cover the waypoint agent's events. One plain
 * StandIn.Step advances 1/60 s: one step at acceleration 10 gives speed 10/60. Most waits below
 * are converted with that figure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.AI;
using Xunit;
using Zenrovan;
using Zenrovan.Audio;
using Zenrovan.Behavioural;
using Zenrovan.Behavioural.UtilityMachine;
using Zenrovan.Navigation;
using Zenrovan.Navigation.AStar;
using Zenrovan.Navigation.Avoidance;
using Zenrovan.Timing;
using static Game.Tests.AiTests;
using static Game.Tests.NavigationTests;
using static Game.Tests.Wiring;

namespace Game.Tests
{
    /// <summary>
    /// Stores whatever target it is given, so a test can read the Targeter's choice; ClearTarget
    /// does nothing.
    /// </summary>
    public class Aim : MonoBehaviour, ITargeter { public Target OurTarget { get; set; } public void ClearTarget() { } }

    /// <summary>
    /// A time keeper whose time moves only when the test sets now, so a synced attack cannot fire
    /// until the test allows it.
    /// </summary>
    public class Clock : MonoBehaviour, ITimeKeeper { public float now; public float Time { get { return now; } } }

    /// <summary>
    /// Records each force it receives and drops the position, so a test can check the exact push.
    /// </summary>
    public class Pushed : MonoBehaviour, Zenrovan.FauxPhysics.IForceReceiver
    {
        public List<Vector3> forces = new List<Vector3>();
        public void ApplyForce(Vector3 position, Vector3 force) { forces.Add(force); }
    }

    /// <summary>
    /// A controller that does nothing until grab is set; from then on each update tries to lock the
    /// machine's IMovement, at the priority taken from priorityMultiplier.
    /// </summary>
    public class Grabber : AIController
    {
        public bool grab;
        protected override void InitializeController() { SetPriority(priorityMultiplier); }
        protected override void UpdateController() { if (grab) TryLock(machine.GetComponent<IMovement>()); }
        public override void LostLock(object obj) { }
    }

    /// <summary>Wander, targeting, attacks, steering, the map agent, movers and waypoint agents (10.3-10.6, 10.10-10.12, 10.17-10.19, 10.21).</summary>
    public class AgentTests : EngineTest
    {
        /// <summary>
        /// Reads pairs as key, value, key, value: Data("Range", "3") gives one entry with key Range
        /// and value "3". An odd count reads past the end at pairs[i + 1] and throws.
        /// </summary>
        static DataDictionary Data(params string[] pairs)
        {
            var entries = new List<DataDictionary.Entry>();
            for (int i = 0; i < pairs.Length; i += 2) entries.Add(new DataDictionary.Entry { key = pairs[i], value = pairs[i + 1] });
            return Asset<DataDictionary>("Attack").Set("entries", entries);
        }

        /// <summary>
        /// Acceleration 0 is the default for these movers; the tests that check speeding up
        /// override it with 10.
        /// </summary>
        static T Mover<T>(Vector3 position) where T : Movement
        {
            return Make<T>("Mover", position, m => m.Set("maxSpeed", 4f).Set("acceleration", 0f).Set("rotationSpeed", 30f).Set("stoppingDistance", 0.3f));
        }

        [Fact]
        public void WanderRoamsAroundTheMachineUntilOutranked()
        {
            // Range (3, 4) shows up in the assertion below: the first wander point lies 3 to 4
            // units from home, with a 0.01 margin.
            Wander wander = Asset<Wander>("Wander").Set("updateInterval", 0.1f).Set("range", new Vector2(3, 4));
            Grabber grabber = Asset<Grabber>("Grabber").Set("updateInterval", 0.1f).Set("priorityMultiplier", 5);
            Vector3 home = new Vector3(50, 2, 50);
            TransformMovement mover = null;
            UtilityMachine machine = Make<UtilityMachine>("Ai", home, m =>
            {
                mover = m.gameObject.AddComponent<TransformMovement>().Set("maxSpeed", 4f).Set("rotationSpeed", 30f).Set("stoppingDistance", 0.3f);
                return m.Set("controllers", new AIController[] { wander, grabber });
            });
            StandIn.Step();
            Vector3 first = mover.Target.Position;
            Assert.InRange(Vector3.Distance(first, home), 2.99f, 4.01f);
            // The wander point keeps home's height of 2, and the mover is already moving after one
            // step.
            Assert.Equal((2f, true), (first.y, mover.Moving));
            // Waits up to 2000 steps for a second wander point. Before that the mover must have
            // reached the first one, within 0.4, just over its 0.3 stopping distance.
            Assert.True(StandIn.StepUntil(() => mover.Target.Position != first, 2000));
            Assert.InRange(Vector3.Distance(mover.transform.position, first), 0f, 0.4f);

            ((Grabber)((AIController[])machine.Get("controllers"))[1]).grab = true;
            StandIn.Step(30);
            Assert.True(mover.Target.IsEmpty);
        }

        [Fact]
        public void TargeterAimsAtThePreferredThenTheNearestDetection()
        {
            Key radar = Asset<Key>("Radar");
            Entity boss = Asset<Entity>("Boss"), grunt = Asset<Entity>("Grunt");
            // A global sensor keyed by radar, built with Sense, 20f and interests in boss and
            // grunt.
            Make<GlobalSensor>("Radar", Vector3.zero, s => (GlobalSensor)Sense(s, 20f, new Interest { entity = boss }, new Interest { entity = grunt }).Set("key", radar));
            Targeter targeter = Asset<Targeter>("Targeter").Set("updateInterval", 0.1f).Set("sensorKey", radar).Set("preferedTargets", new List<Entity> { boss, grunt });
            // The targeter runs on a UtilityMachine on the same object. That object also carries a
            // grunt Identity and a collider.
            Aim aim = Make<Aim>("Ai", Vector3.zero, a => { a.gameObject.AddComponent<UtilityMachine>().Set("controllers", new AIController[] { targeter }); a.gameObject.AddComponent<Identity>().Set("key", grunt); a.gameObject.AddComponent<BoxCollider>(); return a; });
            // Big is a boss at distance 9, Far a grunt at 6, Near a grunt at 3. Boss comes first
            // in the preferred list, so Big wins despite being farthest. Once Big is destroyed,
            // Near beats Far on distance. When both grunts move to x = 50 the target becomes
            // empty.
            Identity big = Thing("Big", boss, new Vector3(9, 0, 0)), far = Thing("Far", grunt, new Vector3(6, 0, 0)), near = Thing("Near", grunt, new Vector3(0, 0, -3));
            StandIn.Step(10);
            Assert.Same(big.transform, aim.OurTarget.Transform);
            UnityEngine.Object.Destroy(big.gameObject);
            StandIn.Step(10);
            Assert.Same(near.transform, aim.OurTarget.Transform);
            near.transform.position = far.transform.position = new Vector3(50, 0, 0);
            StandIn.Step(10);
            Assert.True(aim.OurTarget.IsEmpty);
        }

        [Fact]
        public void DamagerBitesInRangeAfterItsCooldownAndDelay()
        {
            // Attack data: range 3, one attack per second, damage 7 landing 0.5 s after the attack
            // starts, and animator trigger Bite. The sheep at x = 2 is inside the range.
            Damager wolf = Make<Damager>("Wolf", Vector3.zero, d => { d.gameObject.AddComponent<TransformMovement>().Set("canMove", true); return d.Set("attackData", Data("Range", "3", "AttackRate", "1", "DamageDelay", "0.5", "Damage", "7", "AnimatorTrigger", "Bite")); });
            Health sheep = Make<Health>("Sheep", new Vector3(2, 0, 0), h => h.Set("health", 20));
            Animator animator = wolf.GetComponent<Animator>();
            int bites = 0;
            wolf.onDamage += () => bites++;
            wolf.OurTarget = new Target(sheep.transform);
            Assert.True(StandIn.StepUntil(() => animator.GetBool("Bite"), 100));
            // At the moment the Bite trigger is set, the wolf's movement is locked and no damage
            // has landed yet.
            Assert.Equal((false, 20, 0), (wolf.GetComponent<Movement>().CanMove, sheep.HealthAmount, bites));
            // 35 steps is about 0.58 s, past the 0.5 s delay. Health goes 20 - 7 = 13 with one
            // bite; the one-per-second rate allows no second bite yet.
            StandIn.Step(35);
            Assert.Equal((13, 1), (sheep.HealthAmount, bites));
            // x = 5 is beyond range 3, so the next step frees the wolf's movement again.
            sheep.transform.position = new Vector3(5, 0, 0);
            StandIn.Step();
            Assert.True(wolf.GetComponent<Movement>().CanMove);
        }

        [Fact]
        public void SyncedDamagerHurtsOnTheTimeKeepersClock()
        {
            Clock clock = Make<Clock>("Clock", Vector3.zero);
            // syncAttacks ties the hit to the Clock's time: damage 5 after a delay of 2.
            Damager wolf = Make<Damager>("Wolf", Vector3.zero, d => d.Set("syncAttacks", true).Set("timeKeeperObject", clock).Set("attackData", Data("DamageDelay", "2", "Damage", "5")));
            Health sheep = Make<Health>("Sheep", new Vector3(5, 0, 0));
            int bites = 0;
            wolf.onDamage += () => bites++;
            StandIn.Step();
            wolf.OurTarget = new Target(sheep.transform);
            wolf.Attack();
            // 200 steps is over 3 s of stepping, but the clock still reads 0. So no damage lands,
            // and health stays at 100, the value used when none is set.
            StandIn.Step(200);
            Assert.Equal((100, 0), (sheep.HealthAmount, bites));
            // Setting the clock to the 2 s delay lets the next step land the hit: 100 - 5 = 95.
            clock.now = 2f;
            StandIn.Step();
            Assert.Equal((95, 1), (sheep.HealthAmount, bites));
        }

        [Fact]
        public void AreaDamagerHurtsEveryoneInReachThenPushesThem()
        {
            AudioCollection thud = Asset<AudioCollection>("Thud").Set("audios", new[] { AudioClip.Create("Thud", 44100, 1, 44100, false) }).Set("setting", Asset<AudioSetting>("World"));
            // Radius 3, room for 4 colliders, every layer in the mask. Damage 5 and force 10 land
            // after 0.5 s.
            AreaDamager slam = Make<AreaDamager>("Slam", Vector3.zero, d => d.Set("damageRadius", 3f).Set("maxColliders", 4).Set("damageMask", (LayerMask)~0)
                .Set("attackData", Data("Damage", "5", "Force", "10", "DamageDelay", "0.5")).Set("attackSounds", thud).Set("particleEffect", d.gameObject.AddComponent<ParticleSystem>()));
            // A, B and C at x = 1, 1.5 and 2.5 are inside radius 3; Away at 6 is outside.
            Health[] near = { Victim("A", 1), Victim("B", 1.5f), Victim("C", 2.5f) };
            Health away = Victim("Away", 6);
            int slams = 0;
            slam.onDamage += () => slams++;
            StandIn.Step();
            slam.Attack();
            // 25 steps is about 0.42 s, still before the 0.5 s delay, so A is untouched. After 10
            // more steps (about 0.58 s) all three near victims are at 95 and Away stays at 100.
            StandIn.Step(25);
            Assert.Equal(100, near[0].HealthAmount);
            StandIn.Step(10);
            Assert.Equal(new[] { 95, 95, 95, 100 }, near.Append(away).Select(h => h.HealthAmount));
            Assert.Equal((1, true), (slams, slam.GetComponent<ParticleSystem>().isPlaying));
            StandIn.Step(3);
            // A few steps after the damage, A has received exactly one push. It is (10, 0, 0): it
            // points from the slam at the origin toward A along x, with magnitude 10.
            Assert.Equal(new Vector3(10, 0, 0), near[0].GetComponent<Pushed>().forces.Single());

            // With A's and B's colliders off, the second slam reaches only C: 95 - 5 = 90.
            near[0].GetComponent<BoxCollider>().enabled = near[1].GetComponent<BoxCollider>().enabled = false;
            slam.Attack();
            StandIn.Step(40);
            Assert.Equal(new[] { 95, 95, 90 }, near.Select(h => h.HealthAmount));
        }

        static Health Victim(string name, float x)
        {
            return Make<Health>(name, new Vector3(x, 0, 0), h => { h.gameObject.AddComponent<BoxCollider>(); h.gameObject.AddComponent<Pushed>(); return h; });
        }

        /// <summary>
        /// Each tuple becomes a disabled AvoidanceRay with its control and danger preset. Its hit
        /// is a rock collider at (x, 0, 5).
        /// </summary>
        static ObstacleAvoidance Driver(params (float control, float danger, float x)[] probes)
        {
            return Make<ObstacleAvoidance>("Car", Vector3.zero, d =>
            {
                var list = new List<AvoidanceBase>();
                foreach (var p in probes)
                {
                    var probe = new GameObject("Probe").AddComponent<AvoidanceRay>();
                    probe.enabled = false;
                    probe.control = p.control;
                    probe.DangerLevel = p.danger;
                    probe.hit = new RaycastHit { collider = Make<BoxCollider>("Rock", new Vector3(p.x, 0, 5)) };
                    list.Add(probe);
                }
                return d.Set("avoidanceObjects", list.ToArray());
            });
        }

        [Fact]
        public void AvoidanceSteersFromTheHeavierDangerOrTowardItsTarget()
        {
            // Both holds probes (control 1, danger 0.5) and (control -1, danger 0.8); the asserted
            // axis is -0.8, the heavier danger steering to the -1 side. Auto has one probe with
            // control 0, danger 0.6 and its rock at x = 2; it gives -0.6, away from the rock's
            // side.
            ObstacleAvoidance both = Driver((1f, 0.5f, 0f), (-1f, 0.8f, 0f)), auto = Driver((0f, 0.6f, 2f));
            StandIn.Step(2);
            // GetAxis and GetAxisRaw give the same value, and the axis name "Any" gives the same
            // result as "Horizontal".
            Assert.Equal((-0.8f, -0.8f, -0.6f), (both.GetAxis("Horizontal"), both.GetAxisRaw("Any"), auto.GetAxis("Horizontal")));
            Assert.Throws<NotImplementedException>(() => both.GetButton("Fire"));

            // With simulateInputPressure on, the output is checked after 120 steps (2 s). By then
            // it has reached the probe's -0.8 to two decimals.
            ObstacleAvoidance pressed = Driver((-1f, 0.8f, 0f)).Set("simulateInputPressure", true);
            StandIn.Step(120);
            Assert.Equal(-0.8f, pressed.GetAxis("Horizontal"), 2);

            // With no probes and checkSpeed on, steering depends on the tagged target and the
            // forward speed compared with desiredSpeed 10.
            ObstacleAvoidance free = Driver().Set("checkSpeed", true).Set("desiredSpeed", 10f);
            Make<Transform>("Goal", new Vector3(5, 0, 5)).tag = "Finish";
            free.FindTargetWithTag("Finish");
            // Sets the forward velocity, steps twice and reads the horizontal axis.
            float Steer(float speed) { free.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, speed); StandIn.Step(2); return free.GetAxis("Horizontal"); }
            // For the target ahead-right at (5, 0, 5), speeds 5, -5 and 20 give 1, -1 and 1. For
            // the one ahead-left at (-5, 0, 5), 20 gives 1 and 5 gives -1.
            Assert.Equal((1f, -1f, 1f), (Steer(5), Steer(-5), Steer(20)));
            Make<Transform>("Behind", new Vector3(-5, 0, 5)).tag = "Back";
            free.FindTargetWithTag("Back");
            Assert.Equal((1f, -1f), (Steer(20), Steer(5)));
        }

        [Fact]
        public void RayProbeTakesItsControlFromTheHitAngle()
        {
            // A wall 60 wide at z = 10 lies in front of all three rays.
            Make<BoxCollider>("Wall", new Vector3(0, 0, 10)).size = new Vector3(60, 1, 1);
            Make<RigidbodyExtension>("Car", Vector3.zero);
            AvoidanceRay Ray(float yaw) => Make<AvoidanceRay>("Ray", Vector3.zero, r =>
            {
                r.transform.rotation = Quaternion.Euler(0, yaw, 0);
                r.transform.SetParent(GameObject.Find("Car").transform, true);
                return r.Set("layerMask", (LayerMask)~0).Set("baseRangeOnSpeed", false).Set("evaluateHitAngle", true);
            });
            // The rays are yawed 60° right, 60° left and straight ahead, and parented to the Car,
            // which carries a RigidbodyExtension.
            AvoidanceRay right = Ray(60), left = Ray(-60), ahead = Ray(0);
            StandIn.Step(2);
            // With the hit angle evaluated, the side rays give controls of ±0.333 with opposite
            // signs and a danger of 0.36. The straight ray gives control 0 and full danger 1.
            Assert.Equal((0.333, -0.333, 0.36), (Math.Round(right.control, 3), Math.Round(left.control, 3), Math.Round(right.DangerLevel, 3)));
            Assert.Equal((0f, 1f), (ahead.control, ahead.DangerLevel));
        }

        [Fact]
        public void MapAgentFollowsThePathAndArrivesOnce()
        {
            Map map = Grid(Vector3.zero);
            MapAgent agent = Make<MapAgent>("Agent", new Vector3(-4.5f, 0, -4.5f), a =>
            {
                a.gameObject.AddComponent<TransformMovement>().Set("maxSpeed", 3f).Set("rotationSpeed", 30f).Set("stoppingDistance", 0.3f);
                return a.Set("map", map).Set("turnDistance", 0.8f);
            });
            int reached = 0;
            agent.onTargetReached += () => reached++;
            // Marks cells (5, 0) to (5, 8) unavailable. This puts a wall between the start at
            // (-4.5, -4.5) and the goal at (4.5, -4.5), so the path must go around it.
            for (int y = 0; y < 9; y++) map.Grid[map.GetIndex(5, y)].available = false;
            agent.OurTarget = new Target(new Vector3(4.5f, 0, -4.5f));
            Assert.True(StandIn.StepUntil(() => reached > 0, 3000));
            Assert.InRange(Vector3.Distance(agent.transform.position, new Vector3(4.5f, 0, -4.5f)), 0f, 0.6f);
            StandIn.Step(30);
            // 30 more steps after arriving still count one arrival, and the agent's movement is no
            // longer allowed.
            Assert.Equal((1, false), (reached, agent.GetComponent<Movement>().CanMove));

            // Adding a map obstacle with a single point leads to a second arrival within 500
            // steps.
            Make<MapObstacle>("Rock", new Vector3(-3.5f, 0, 0.5f), o => o.Set("map", map).Set("points", new List<Vector3> { Vector3.zero }));
            Assert.True(StandIn.StepUntil(() => reached == 2, 500));
            // Setting the target to the agent's own position counts as a third arrival.
            agent.OurTarget = new Target(agent.transform.position);
            StandIn.Step(30);
            Assert.Equal(3, reached);
        }

        [Fact]
        public void MoversAccelerateArriveAndStop()
        {
            TransformMovement walker = Mover<TransformMovement>(Vector3.zero).Set("acceleration", 10f);
            int news = 0;
            walker.OnNewTarget += () => news++;
            walker.Move(new Target(new Vector3(0, 0, 10)));
            Assert.Equal((1, true, true, true), (news, walker.CanMove, walker.CanRotate, walker.Moving));
            // 5 steps of 0.02 s is 0.1 s; at acceleration 10 the speed is 10 × 0.1 = 1.
            StandIn.Step(5, 0.02f);
            Assert.Equal(1f, walker.Speed, 3);
            walker.Pause();
            Vector3 paused = walker.transform.position;
            StandIn.Step(5);
            // Paused, the walker keeps its position and reports neither rotating nor moving.
            Assert.Equal((paused, false, false), (walker.transform.position, walker.CanRotate, walker.Moving));
            // Moving to the kept target resumes the trip. Stop then empties the target but leaves
            // CanMove true.
            walker.Move(walker.Target);
            Assert.True(StandIn.StepUntil(() => !walker.Moving, 1000));
            walker.Stop();
            Assert.True(walker.Target.IsEmpty && walker.CanMove);

            DirectionalMovement glider = Mover<DirectionalMovement>(new Vector3(20, 0, 0)).Set("acceleration", 10f);
            int arrivals = 0;
            glider.OnTargetReached += () => arrivals++;
            glider.Move(new Target(new Vector3(20, 0, 5)));
            StandIn.Step();
            // One default step of 1/60 s at acceleration 10 gives 10/60.
            Assert.Equal(10f / 60f, glider.Speed, 3);
            // Waits for a second OnTargetReached on the same target.
            Assert.True(StandIn.StepUntil(() => arrivals == 2, 1000));
            glider.Stop();
            Vector3 stopped = glider.transform.position;
            StandIn.Step(10);
            Assert.Equal(stopped, glider.transform.position);
            // Avoiding a point one unit ahead puts the target two units behind the stopped
            // position.
            glider.Avoid(stopped + Vector3.forward);
            Assert.True(Vector3.Distance(stopped + Vector3.back * 2, glider.Target.Position) < 0.001f);
        }

        [Fact]
        public void NavMoverDrivesTheAgentAndFollowsMovingTargets()
        {
            NavMovement nav = Make<NavMovement>("Nav", Vector3.zero);
            var (agent, sheep, arrivals) = (nav.GetComponent<NavMeshAgent>(), Make<Transform>("Sheep", new Vector3(0, 0, 8)), 0);
            nav.OnTargetReached += () => arrivals++;
            nav.Move(new Target(sheep));
            StandIn.Step(2);
            // After two steps the NavMeshAgent heads for the sheep. The mover can move, reports
            // speed 3.5, and feeds a positive VelocityZ to the animator.
            Assert.Equal((sheep.position, true, 3.5f), (agent.destination, nav.CanMove, nav.Speed));
            Assert.True(nav.GetComponent<Animator>().GetFloat("VelocityZ") > 0f);
            sheep.position = new Vector3(4, 0, 8);
            StandIn.Step();
            // Moving the sheep updates the agent's destination on the next step.
            Assert.Equal(sheep.position, agent.destination);
            Assert.True(StandIn.StepUntil(() => arrivals > 0, 1000));
            nav.Pause();
            // Pause disables the NavMeshAgent.
            Assert.Equal((false, false), (agent.enabled, nav.Moving));
            nav.Avoid(nav.transform.position + Vector3.right);
            // Avoiding a point one unit to the right re-enables the agent and sends it two units
            // to the left.
            Assert.True(agent.enabled && Vector3.Distance(nav.transform.position + Vector3.left * 2, agent.destination) < 0.001f);
            // At time scale 0 the step and the animator update must still leave the agent's
            // velocity a number, not NaN.
            Time.timeScale = 0f;
            StandIn.Step();
            nav.GetComponent<Animator>().Update(1f / 60f);
            Assert.False(float.IsNaN(agent.velocity.x));
        }

        [Fact]
        public void WaypointAgentRelaysItsWaypointsAndSpeeds()
        {
            Entity route = Asset<Entity>("Route");
            var (waypoints, speeds) = (new List<Transform>(), new List<float>());
            Make<WaypointAgent>("Car", Vector3.zero, a =>
            {
                // A kinematic rigidbody and a collider on the car; Unity raises trigger events
                // only when one of the two colliders has a rigidbody.
                a.gameObject.AddComponent<Rigidbody>().isKinematic = true;
                a.gameObject.AddComponent<BoxCollider>();
                (a.OnSetWaypoint, a.OnSetDesiredSpeed) = (new UnityTransformEvent(), new UnityFloatEvent());
                a.OnSetWaypoint.AddListener(waypoints.Add);
                a.OnSetDesiredSpeed.AddListener(speeds.Add);
                return a.Set("key", route);
            });
            // A trigger waypoint under the same route key, set to desired speed 12.
            SpeedWaypoint fast = Make<SpeedWaypoint>("W1", Vector3.zero, w => { w.gameObject.AddComponent<BoxCollider>().isTrigger = true; return w.Set("key", route).Set("desiredSpeed", 12f); });
            StandIn.Step(2);
            // After two steps, exactly one waypoint and one speed have been relayed: the W1
            // transform and 12.
            Assert.Equal((fast.transform, 12f), (waypoints.Single(), speeds.Single()));
        }
    }
}
