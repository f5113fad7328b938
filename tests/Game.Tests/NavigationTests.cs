/*
 * These tests cover navigation: a forward sphere probe that scales its reach with speed, the A*
 * `Map` grid and its paths, terrain weights, obstacles and waypoint routes. Scenes are built with
 * `Make`, whose callback configures the new component, often by setting private fields by name
 * with `Set`. `StandIn.Step` then advances frames so that `Start`, physics and triggers can run.
 * `Grid` builds a map the way a level holds one, and several tests share it.
 */
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;
using Zenrovan;
using Zenrovan.Navigation;
using Zenrovan.Navigation.AStar;
using Zenrovan.Navigation.Avoidance;
using static Game.Tests.AiTests;
using static Game.Tests.Wiring;

namespace Game.Tests
{
    /// <summary>
    /// This is a minimal waypoint agent: `Key` exposes the public `key` field so a test can put the
    /// agent on a route, and the waypoint test reads `Target` and `DesiredSpeed` after the agent
    /// reaches a waypoint.
    /// </summary>
    public class Follower : MonoBehaviour, IWaypointAgent { public Entity key; public Entity Key { get { return key; } } public Transform Target { get; set; } public float DesiredSpeed { get; set; } }

    /// <summary>Forward probes, the A* grid and its paths, obstacles, weights and waypoints (10.12-10.16, 10.20).</summary>
    public class NavigationTests : EngineTest
    {
        /// <summary>A map with its generator, as a level holds them: cells of one unit over the dimensions.</summary>
        internal static Map Grid(Vector3 position, float size = 10f, params Map.MapTerrainType[] regions)
        {
            return Make<Map>("Map", position, m =>
            {
                // The generator points back at the map and gets square dimensions, so the default
                // size of 10 gives a 10 × 10 grid of one-unit cells centred on `position`.
                m.gameObject.AddComponent<MapGenerator>().Set("map", m).Set("dimensions", new Vector2(size, size));
                // With no regions passed, the array is empty and every cell keeps its default
                // weight.
                return m.Set("mapRegions", regions);
            });
        }

        [Fact]
        public void SphereProbeLooksFurtherWithSpeedAndScoresTheDanger()
        {
            Rigidbody body = Make<RigidbodyExtension>("Car", Vector3.zero).GetComponent<Rigidbody>();
            AvoidanceSphere probe = null;
            StandIn.Build(() =>
            {
                var go = new GameObject("Probe");
                go.transform.SetParent(body.transform, false);
                // The mask `~0` covers every layer, and `faceVelocity` turns the probe along the
                // body's velocity; because it is parented to the body, it moves with the car.
                probe = go.AddComponent<AvoidanceSphere>().Set("layerMask", (LayerMask)~0).Set("faceVelocity", true);
            });
            Make<BoxCollider>("Wall", new Vector3(0, 0, 20));
            body.velocity = new Vector3(0, 0, 50);
            StandIn.Step(2);
            // At speed 50 the reach is 12.5, which stops short of the wall at z = 20, so the
            // danger is 0; at speed 200 the reach is 25, and the wall is hit at 18.5.
            Assert.Equal((12.5f, 0f), (probe.CalculatedRange, probe.DangerLevel));
            body.velocity = new Vector3(0, 0, 200);
            StandIn.Step(2);
            Assert.Equal((25f, 18.5f), (probe.CalculatedRange, probe.hit.distance));
            Assert.Equal(0.4225f, probe.DangerLevel, 4);
            body.velocity = new Vector3(200, 0, 0);
            // With the velocity turned sideways, the probe faces away from the wall, so it finds
            // nothing and the danger drops back to 0.
            StandIn.Step(2);
            Assert.Equal((0f, (Collider)null), (probe.DangerLevel, probe.hit.collider));
        }

        [Fact]
        public void PathReachesTheTargetCellAndGoesAroundBlockedCells()
        {
            Map map = Grid(Vector3.zero);
            // Cell centres sit on .5 offsets; start is the centre of the leftmost column and end
            // is the centre of the rightmost, in the same row.
            Vector3 start = new Vector3(-4.5f, 0, 0.5f), end = new Vector3(4.5f, 0, 0.5f);
            Assert.Equal(end, map.FindPath(start, end).Last());
            // The target (-4.8, 0.7) lies in the start cell, which spans x -5..-4 and z 0..1, so
            // the result is an empty path rather than null.
            Assert.Empty(map.FindPath(start, start + new Vector3(-0.3f, 0, 0.2f)));
            // A path to the neighbouring cell holds only that cell's centre; the start point is
            // never part of the path.
            Assert.Equal(new[] { start + Vector3.right }, map.FindPath(start, start + Vector3.right));

            // Blocking column 5 for rows 0 to 8 leaves only row 9 open, so any path must pass
            // through it at z = 4.5, which is what the check for z > 3.9 looks for.
            for (int y = 0; y < 9; y++)
                map.Grid[map.GetIndex(5, y)].available = false;
            Vector3[] around = map.FindPath(start, end);
            Assert.Equal(end, around.Last());
            Assert.Contains(around, p => p.z > 3.9f);
            map.Grid[map.GetIndex(5, 9)].available = false;
            // Once the last gap is closed, no route exists and `FindPath` returns null, which
            // differs from the empty array returned for a target in the same cell.
            Assert.Null(map.FindPath(start, end));
        }

        [Fact]
        public void GeneratedGridSitsOnTheMapAndIsFoundFromAbove()
        {
            // A 6 × 6 map centred on (100, 0, 50) spans x 97..103 and z 47..53.
            Map map = Grid(new Vector3(100, 0, 50), 6f);
            map.gameObject.layer = 8;
            map.gameObject.AddComponent<BoxCollider>().size = new Vector3(6, 1, 6);
            Assert.Equal((6, 6, 36), (map.SizeX, map.SizeY, map.Grid.Length));
            Node node = map.GetNode(new Vector3(101.4f, 0, 48.4f));
            // In this example, (101.4, 48.4) gives x = floor(101.4 - 97) = 4 and y = floor(48.4 -
            // 47) = 1, and the node's position is that cell's centre.
            Assert.Equal((4, 1, new Vector3(101.5f, 0, 48.5f)), (node.x, node.y, node.position));
            // An interior cell has 8 neighbours including the diagonals, while the corner cell at
            // (97, 47) has only 3.
            Assert.Equal((8, 3), (node.neighbours.Count, map.GetNode(new Vector3(97, 0, 47)).neighbours.Count));

            Transform walker = Make<Transform>("Walker", new Vector3(99, 0.5f, 52));
            // The map is found only when the layer mask includes its layer 8; a mask for layer 9
            // alone finds nothing.
            Assert.Same(map, Map.FindMap(walker, 1 << 8));
            Assert.Null(Map.FindMap(walker, 1 << 9));
        }

        [Fact]
        public void TerrainWeightsBlurAndSteerThePathAwayFromMud()
        {
            var mud = new Map.MapTerrainType { layer = 1 << 9, weight = 200 };
            // The mud box spans x -2..2 and z -5..3 on layer 9; it already exists in the scene
            // when `Grid` generates the map.
            Make<BoxCollider>("Mud", new Vector3(0, 0, -1), b => { b.size = new Vector3(4, 1, 8); b.gameObject.layer = 9; return b; });
            Map map = Grid(Vector3.zero, 10f, mud);
            Assert.Equal(200, map.GetNode(new Vector3(0.5f, 0, -1)).weight);
            // A cell inside the mud but next to its edge gets a weight between the extremes,
            // because blurring spreads the 200 outward and lowers it near the border; a cell far
            // away stays at 0.
            Assert.InRange(map.GetNode(new Vector3(-1.5f, 0, -1)).weight, 1, 199);
            Assert.Equal(0, map.GetNode(new Vector3(-4.5f, 0, -1)).weight);
            Vector3[] path = map.FindPath(new Vector3(-4.5f, 0, -4.5f), new Vector3(4.5f, 0, -4.5f));
            // Both ends lie at z = -4.5 on either side of the mud, so the cheaper route climbs
            // past the mud's top edge at z = 3 instead of crossing it.
            Assert.Contains(path, p => p.z > 2.9f);
        }

        [Fact]
        public void ObstacleBlocksItsCellsWhileEnabledAndBumpsTheVersion()
        {
            Map map = Grid(Vector3.zero);
            // The two points, taken relative to the obstacle's position, fall in the cells centred
            // at (0.5, 0.5) and (1.5, 0.5), which are nodes a and b below.
            MapObstacle obstacle = Make<MapObstacle>("Rock", new Vector3(0.5f, 0, 0.5f), o => o.Set("map", map).Set("points", new List<Vector3> { Vector3.zero, new Vector3(1, 0, 0) }));
            Node a = map.GetNode(new Vector3(0.5f, 0, 0.5f)), b = map.GetNode(new Vector3(1.5f, 0, 0.5f));
            Assert.Equal((false, false, 1), (a.available, b.available, map.Version));
            obstacle.gameObject.SetActive(false);
            // Disabling the obstacle frees both cells, and the map's version goes up again, from 1
            // to 2.
            Assert.Equal((true, true, 2), (a.available, b.available, map.Version));
        }

        [Fact]
        public void WaypointsHandThemselvesToAgentsOfTheirPath()
        {
            Entity route = Asset<Entity>("Route"), other = Asset<Entity>("Other");
            Waypoint first = Make<Waypoint>("W1", Vector3.zero, w => { w.gameObject.AddComponent<BoxCollider>().isTrigger = true; return w.Set("key", route); });
            // Both waypoints get trigger colliders so agents can touch them; `fast` also carries a
            // desired speed of 30 for its agents.
            SpeedWaypoint fast = Make<SpeedWaypoint>("W2", new Vector3(0, 0, 10), w => { w.gameObject.AddComponent<BoxCollider>().isTrigger = true; return w.Set("key", route).Set("desiredSpeed", 30f).Set("addMethod", InitializeMethod.START); });
            Follower car = Make<Follower>("Car", new Vector3(0, 0, -5), f =>
            {
                f.gameObject.AddComponent<Rigidbody>().isKinematic = true;
                var bumper = new GameObject("Bumper");
                bumper.transform.SetParent(f.transform, false);
                // The car's only collider at first is on this child object.
                bumper.AddComponent<BoxCollider>();
                f.key = route;
                return f;
            });
            Follower stranger = Make<Follower>("Stranger", new Vector3(5, 0, 0), f => { f.gameObject.AddComponent<Rigidbody>().isKinematic = true; f.gameObject.AddComponent<BoxCollider>(); f.key = other; return f; });
            StandIn.Step(2);
            // Once `Start` has run, waypoints on the same route get 1-based positions in the order
            // they registered.
            Assert.Equal((1, 2), ((int)first.Get("indexInPath"), (int)fast.Get("indexInPath")));

            car.transform.position = stranger.transform.position = Vector3.zero;
            StandIn.Step(2);
            // The stranger is on another route, so it gets nothing; the car, with only its child
            // collider, is not given the first waypoint either.
            Assert.True(car.Target == null && stranger.Target == null);
            car.transform.position = new Vector3(0, 0, 10);
            StandIn.Step(2);
            // Reaching the speed waypoint hands the car both that waypoint's transform and its
            // speed of 30.
            Assert.Equal((fast.transform, 30f), (car.Target, car.DesiredSpeed));

            car.gameObject.AddComponent<BoxCollider>();
            car.transform.position = new Vector3(0, 0, 0.3f);
            StandIn.Step(2);
            // With a collider on its own object, the car is now given the first waypoint.
            Assert.Same(first.transform, car.Target);

            Waypoint third = Make<Waypoint>("W3", new Vector3(0, 0, 20), w => w.Set("key", route).Set("addMethod", InitializeMethod.ENABLE));
            Waypoint fourth = Make<Waypoint>("W4", new Vector3(0, 0, 30), w => w.Set("key", route).Set("addMethod", InitializeMethod.ENABLE));
            Object.Destroy(fast.gameObject);
            StandIn.Step();
            // After `fast` is destroyed, disabling `third` removes it from the route too, so
            // `fourth` moves up to position 2.
            third.enabled = false;
            Assert.Equal((1, 2), ((int)first.Get("indexInPath"), (int)fourth.Get("indexInPath")));
            third.enabled = true;
            // Reflection reads the private static table of routes, keyed by `Entity`, so the test
            // can check the order of the list itself.
            var path = ((Dictionary<Entity, List<Waypoint>>)typeof(Waypoint).GetField("wayPoints", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null))[route];
            // Re-enabling `third` appends it to the end of the route rather than restoring its
            // earlier place, which gives it position 3.
            Assert.Equal(new[] { first, fourth, third }, path);
            Assert.Equal(3, (int)third.Get("indexInPath"));
        }
    }
}
