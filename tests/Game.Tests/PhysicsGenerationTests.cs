/*
 * Exercises the faux physics components, triggers, object pools and grid map generation by
 * building small scenes of unit boxes and bodies, stepping the simulation and then checking
 * positions, velocities, recorded events and mesh data. The helpers at the top create boxes,
 * bodies, raycast sensors, trigger zones and events that fill lists, so each test mostly sets
 * positions and reads results. Most tests create their components inside StandIn.Build and advance
 * with StandIn.Step before asserting. The tile map helper is shared by the map tests, which check
 * indexing, seeded building, pooled detail spawning and streamed meshes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Host;
using UnityEngine;
using Xunit;
using Zenrovan;
using Zenrovan.FauxPhysics;
using Zenrovan.FauxPhysics.Colliders;
using Zenrovan.FauxPhysics.Triggers;
using Zenrovan.Generation;
using Zenrovan.Generation.Building;
using Zenrovan.Generation.Demolition;
using Zenrovan.Generation.MapBuilding;
using static Game.Tests.Wiring;

namespace Game.Tests;

/// <summary>The faux physics, triggers, pools and map generation of the framework (area 11), built as a scene holds them.</summary>
public class PhysicsGenerationTests : EngineTest
{
    /// <summary>
    /// Layer mask with only bit 0 set, the Default layer; objects moved to layer 8 in these tests
    /// fall outside it.
    /// </summary>
    internal static readonly LayerMask Default = 1;
    /// <summary>
    /// A unit box centred at Under spans y -1.4 to -0.4, so a unit box at the origin, whose bottom
    /// is at -0.5, starts 0.1 inside it; Fall is a 20 units per second drop used to make hits hard.
    /// </summary>
    private static readonly Vector3 Under = new Vector3(0, -0.9f, 0), Fall = new Vector3(0, -20, 0);

    /// <summary>An object with a unit box collider (a trigger if asked), optionally a rigidbody, at a world position.</summary>
    internal static GameObject Box(string name, Vector3 position, bool body = false, Transform parent = null, bool trigger = false)
    {
        // The parent is set before the position, so the position given is a world position even
        // under a parent; the stay trigger test relies on this with a parent at x -50.
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        go.transform.position = position;
        go.AddComponent<BoxCollider>().isTrigger = trigger;
        if (body) go.AddComponent<Rigidbody>();
        return go;
    }

    /// <summary>
    /// Same unit box with a rigidbody, returned as the body.
    /// </summary>
    internal static Rigidbody Body(string name, Vector3 position) { return Box(name, position, true).GetComponent<Rigidbody>(); }

    /// <summary>
    /// Checks from the sensor's own transform over a distance of 1 on the Default layer, so a
    /// sensor at y 0.5 above a box whose top is at y 0 is within reach, and one at y 5 is not.
    /// </summary>
    internal static T Sensor<T>(string name, Vector3 position) where T : RaycastGroundedControl
    {
        var go = new GameObject(name);
        go.transform.position = position;
        return go.AddComponent<T>().Set("checkPoint", go.transform).Set("checkDistance", 1f).Set("layerMask", Default);
    }

    /// <summary>
    /// Event whose only listener appends each raised float, so tests compare the list in order
    /// against expected values; Components does the same for component events.
    /// </summary>
    private static UnityFloatEvent Floats(List<float> into) { var e = new UnityFloatEvent(); e.AddListener(into.Add); return e; }

    private static UnityComponentEvent Components(List<Component> into) { var e = new UnityComponentEvent(); e.AddListener(into.Add); return e; }

    /// <summary>
    /// Returns the boxed value of a non-public nested enum looked up by name, for fields whose type
    /// the tests cannot name; Enum.ToObject passes the integer through without checking that it is
    /// a defined member.
    /// </summary>
    internal static object Private(Type owner, string nested, int value)
    {
        return Enum.ToObject(owner.GetNestedType(nested, BindingFlags.NonPublic), value);
    }

    /// <summary>
    /// Trigger box named after the trigger type, filtering on the Default layer, with fresh empty
    /// entered and exited events.
    /// </summary>
    private static T Zone<T>(Vector3 position) where T : Trigger
    {
        return Box(typeof(T).Name, position, trigger: true).AddComponent<T>().Set("layerFilter", Default).Set("OnTriggerEntered", new UnityComponentEvent()).Set("OnTriggerExited", new UnityComponentEvent());
    }

    /// <summary>
    /// Passes only when the vectors are strictly closer than the tolerance; the failure message
    /// shows both.
    /// </summary>
    internal static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f)
    {
        Assert.True((expected - actual).magnitude < tolerance, expected + " != " + actual);
    }

    /// <summary>
    /// Records each force handed to it and ignores the position, so the propagation test can see
    /// which objects received force and how often.
    /// </summary>
    private class Receiver : MonoBehaviour, IForceReceiver
    {
        public readonly List<Vector3> forces = new List<Vector3>();
        public void ApplyForce(Vector3 position, Vector3 force) { forces.Add(force); }
    }

    [Fact]
    public void CollapsedPartLeavesItsParentWithABodyAndTellsListeners()
    {
        var robot = new GameObject("Robot");
        Probe probe = NewProbe();
        CollapsablePart arm = null;
        StandIn.Build(() => arm = new GameObject("Arm").AddComponent<CollapsablePart>().Set("addRigidbody", true).Set("onCollapse", Call(probe, "collapsed")));
        arm.transform.SetParent(robot.transform);
        arm.transform.position = new Vector3(1, 2, 3);
        // The arm sits under Robot at world (1,2,3); after Collapse it must have no parent, the
        // same world position and a Rigidbody, and its onCollapse call must have run exactly once.
        arm.Collapse();
        Assert.True(arm.transform.parent == null && arm.transform.position == new Vector3(1, 2, 3) && arm.GetComponent<Rigidbody>());
        Assert.Equal(new[] { "collapsed" }, probe.calls);
    }

    [Fact]
    public void PropagatedCollisionsGiveAnInactiveChildItsContactState()
    {
        // Ground spans y -1.5 to -0.5 and the car box spans -0.6 to 0.4, so they overlap by 0.1
        // from the first step.
        GameObject ground = Box("Ground", new Vector3(0, -1, 0)), car = null;
        ColliderGroundedControl wheel = null;
        StandIn.Build(() =>
        {
            (car = Box("Car", new Vector3(0, -0.1f, 0), true)).AddComponent<CollisionPropagator>();
            var child = new GameObject("Wheel");
            child.transform.SetParent(car.transform);
            // The wheel object has no collider and is inactive, so the contact state asserted
            // below is expected to come from the car's CollisionPropagator.
            child.SetActive(false);
            wheel = child.AddComponent<ColliderGroundedControl>();
        });
        StandIn.Step(3);
        Assert.True(wheel.Contacting && wheel.Contact == ground.transform);
        // -0.55 lies midway between the ground top at -0.5 and the car bottom at -0.6.
        Assert.Equal(-0.55f, wheel.ContactPoint.y, 3);
        car.transform.position = new Vector3(0, 5, 0);
        StandIn.Step(2);
        Assert.True(!wheel.Contacting && wheel.Contact == null);
        // Once the car is lifted to y 5, Contact clears to null and Contacting turns off, but the
        // contact point keeps its last value.
        Assert.Equal(-0.55f, wheel.ContactPoint.y, 3);
    }

    [Fact]
    public void HardHitsDentTheMeshWithinTheLimitAndTheRepairKeyUndoesIt()
    {
        GameObject ground = Box("Ground", Under), car = null;
        // Vertices 0 and 1 sit on the bottom edge nearest the ground and vertex 2 on the top; the
        // bumper node below hangs 0.4 under the car centre.
        var mesh = new Mesh { vertices = new[] { new Vector3(0, -0.5f, 0), new Vector3(0.6f, -0.5f, 0), new Vector3(0, 0.5f, 0) } };
        CollisionDeformation deformation = null;
        Transform node = null;
        StandIn.Build(() =>
        {
            car = Box("Car", Vector3.zero, true);
            (node = new GameObject("Bumper").transform).SetParent(car.transform);
            node.localPosition = new Vector3(0, -0.4f, 0);
            car.AddComponent<MeshFilter>().sharedMesh = mesh;
            deformation = car.AddComponent<CollisionDeformation>();
            deformation.meshes = new[] { car.GetComponent<MeshFilter>() };
            deformation.colliders = new MeshCollider[0];
            deformation.nodes = new[] { node };
            deformation.multiplier = 0.001f;
        });
        // Fall is set after Build, so the first steps bring a 20 units per second hit into the
        // ground the car already overlaps.
        car.GetComponent<Rigidbody>().velocity = Fall;
        Func<Vector3[]> vertices = () => car.GetComponent<MeshFilter>().mesh.vertices;
        StandIn.Step(3);
        Vector3[] first = vertices();
        // Vertex 0 has risen from -0.5 to 0, a full 0.5, vertex 1 has risen less, and the top
        // vertex 2 stays at 0.5, with damage recorded on both the mesh and the nodes.
        Assert.True(first[0].y == 0f && first[1].y > -0.5f && first[2].y == 0.5f && deformation.meshDamage > 0f && deformation.nodeDamage > 0f);

        // Moving the ground far down for two steps and back ends the contact, so the following
        // steps meet the ground again.
        ground.transform.position = new Vector3(0, -9, 0);
        StandIn.Step(2);
        ground.transform.position = Under;
        StandIn.Step(2);
        Vector3[] second = vertices();
        // After the second hit vertex 0 is still held at 0, 0.5 from its rest, while vertex 1
        // moves more than 0.04 further, so only the vertex at the limit stops.
        Assert.True(second[0].y == 0f && second[1].y > first[1].y + 0.04f);
        // The bumper node may move at most 0.5 from its rest of (0,-0.4,0); 0.5001 leaves room for
        // float error.
        Assert.True((node.localPosition - new Vector3(0, -0.4f, 0)).magnitude <= 0.5001f);

        // The R key is held for a single step, which starts a repair that then runs over later
        // steps until isRepairing turns off.
        Input.SetKey(KeyCode.R, true);
        StandIn.Step();
        Input.SetKey(KeyCode.R, false);
        Assert.True(deformation.isRepairing);
        Assert.True(StandIn.StepUntil(() => !deformation.isRepairing));
        // The repaired vertex is checked within 0.003 of its rest, while the node and the mesh
        // damage must return exactly.
        Near(new Vector3(0, -0.5f, 0), vertices()[0], 0.003f);
        Assert.Equal(new Vector3(0, -0.4f, 0), node.localPosition);
        Assert.Equal(0f, deformation.meshDamage);
    }

    [Fact]
    public void HardHitsDentTheColliderMeshNearTheContactAndTheRepairKeyRestoresIt()
    {
        GameObject ground = Box("Ground", Under), car = null;
        // Two collider vertices, bottom and top, on a MeshCollider, with no render meshes or
        // nodes.
        var mesh = new Mesh { vertices = new[] { new Vector3(0, -0.5f, 0), new Vector3(0, 0.5f, 0) } };
        CollisionDeformation deformation = null;
        StandIn.Build(() =>
        {
            car = Box("Car", Vector3.zero, true);
            car.AddComponent<MeshCollider>().sharedMesh = mesh;
            deformation = car.AddComponent<CollisionDeformation>().Set("meshes", new MeshFilter[0]).Set("nodes", new Transform[0]).Set("multiplier", 0.001f);
            deformation.colliders = new[] { car.GetComponent<MeshCollider>() };
        });
        // A drop of 1 unit per second into the ground is a soft hit: the collider mesh and its
        // damage must stay unchanged.
        car.GetComponent<Rigidbody>().velocity = Vector3.down;
        StandIn.Step(3);
        Assert.True(mesh.vertices[0].y == -0.5f && deformation.colliderDamage == 0f);

        ground.transform.position = new Vector3(0, -9, 0);
        StandIn.Step(2);
        // Speed is set to Fall before the ground returns, so the next contact is a hard one.
        car.GetComponent<Rigidbody>().velocity = Fall;
        ground.transform.position = Under;
        StandIn.Step(2);
        Assert.True(mesh.vertices[0].y > -0.5f && mesh.vertices[1].y == 0.5f && deformation.colliderDamage > 0f);
        // The collider keeps the same Mesh instance, so the dent is written into the shared mesh
        // that the test holds.
        Assert.Same(mesh, car.GetComponent<MeshCollider>().sharedMesh);

        Input.SetKey(KeyCode.R, true);
        StandIn.Step();
        Input.SetKey(KeyCode.R, false);
        // Unlike the render mesh test, the collider mesh must be back at rest and its damage zero
        // after the single step with the key.
        Assert.True(mesh.vertices[0].y == -0.5f && deformation.colliderDamage == 0f);
    }

    [Fact]
    public void HitsOnTheMaskAboveTheThresholdSpawnPooledEffectsAndRaiseForceEvents()
    {
        // The spark prefab is inactive and poolable; the effect spawned on a hit must come from
        // its pool.
        var spark = new GameObject("Spark");
        spark.SetActive(false);
        Poolable effect = spark.AddComponent<Poolable>();
        var forces = new List<float>();
        Box("Ground", Under);
        GameObject car = null;
        StandIn.Build(() =>
        {
            car = Box("Car", Vector3.zero, true);
            car.AddComponent<CollisionEffects>().Set("collisionEffects", new[] { new CollisionEffect().Set("effect", effect).Set("layermask", Default) });
            // Two events share one list: one on the Default layer that the ground uses, and one
            // masked to layer 8 only, so exactly one value is expected.
            car.AddComponent<CollisionEvents>().Set("collisionEvents", new[]
            {
                new CollisionEvent().Set("layermask", Default).Set("onCollision", Floats(forces)),
                new CollisionEvent().Set("layermask", (LayerMask)(1 << 8)).Set("onCollision", Floats(forces)),
            });
        });
        car.GetComponent<Rigidbody>().velocity = Fall;
        StandIn.Step(3);
        // The expected value is the fall speed of 20 divided by one fixed step, the whole speed
        // lost within a single step.
        Assert.Equal(new[] { 20f / Time.fixedDeltaTime }, forces);
        // FindObjectsOfType skips inactive objects, so the inactive spark prefab is not counted
        // and the single result is the spawned copy.
        Poolable spawned = Assert.Single(UnityEngine.Object.FindObjectsOfType<Poolable>());
        Assert.Same(PoolManager.GetPool(effect), spawned.Pool);
        // The effect is placed at y -0.45, midway between the car bottom at -0.5 and the ground
        // top at -0.4.
        Assert.Equal(-0.45f, spawned.transform.position.y, 3);
    }

    [Fact]
    public void SlidingOnAListedMaterialPlaysItsEffectUntilExitAndWheelsReportGroundForce()
    {
        var mud = new PhysicMaterial("Mud");
        Box("Ground", Under).GetComponent<Collider>().sharedMaterial = mud;
        ParticleSystem dust = new GameObject("Dust").AddComponent<ParticleSystem>();
        // The dust system is stopped first, so isPlaying below shows that the stay effect started
        // it.
        dust.Stop();
        GameObject car = null;
        var scaled = new List<float>();
        StandIn.Build(() =>
        {
            car = Box("Car", Vector3.zero, true);
            car.AddComponent<RigidbodyExtension>();
            // The effect is tied to the car's own collider and lists only the mud material that
            // the ground carries.
            car.AddComponent<CollisionStayEffects>().Set("collisionEffects", new[]
            {
                new CollisionStayEffect().Set("effect", dust).Set("colliderObject", car.GetComponent<Collider>()).Set("responsiveMaterials", new[] { mud }),
            });
            // The wheel sits 5 units away over its own road, apart from the car and the mud.
            var wheel = new GameObject("Wheel");
            wheel.transform.position = new Vector3(5, 0, 0);
            WheelCollider collider = wheel.AddComponent<WheelCollider>();
            collider.suspensionSpring = new JointSpring { spring = 100 };
            collider.suspensionDistance = 0.5f;
            wheel.AddComponent<WheelColliderEvents>().Set("OnCollisionEntered", Floats(scaled));
        });
        // The road box, top at y -0.5, is added after Build under the wheel at y 0.
        Box("Road", new Vector3(5, -1, 0));
        car.GetComponent<Rigidbody>().velocity = Fall;
        StandIn.Step(4);
        Assert.True(dust.isPlaying);
        // 0.5 equals the suspensionDistance set above; the list of values the wheel reported must
        // contain it.
        Assert.Contains(0.5f, scaled);
        // Lifting the car to y 9 ends its ground contact, and the dust must stop.
        car.transform.position = new Vector3(0, 9, 0);
        StandIn.Step(2);
        Assert.False(dust.isPlaying);
    }

    [Fact]
    public void ContactReceiverShowsItsTargetOnlyWhileTheSensorTouchesGround()
    {
        // Ground top at y 0; the sensor at y 0.5 is within its check distance of 1.
        Box("Ground", new Vector3(0, -0.5f, 0));
        var lamp = new GameObject("Lamp");
        Transform sensor = null;
        StandIn.Build(() => new GameObject("Receiver").AddComponent<ContactReceiver>().Set("target", lamp)
            .Set("contactControl", (sensor = Sensor<RaycastGroundedControl>("Sensor", new Vector3(0, 0.5f, 0)).transform).gameObject));
        // The lamp starts hidden, so finding it active shows that the receiver turned it on.
        lamp.SetActive(false);
        StandIn.Step(3);
        Assert.True(lamp.activeSelf);
        // At y 5 the sensor is 5 above the ground top, beyond its reach, so the lamp must hide;
        // back at y 0.5 it shows again.
        sensor.position = new Vector3(0, 5, 0);
        StandIn.Step(3);
        Assert.False(lamp.activeSelf);
        sensor.position = new Vector3(0, 0.5f, 0);
        StandIn.Step(3);
        Assert.True(lamp.activeSelf);
    }

    [Fact]
    public void TiltedBodiesGetTorqueBackUprightAndGroundModeNeedsGround()
    {
        Rigidbody world = null, ground = null;
        StandIn.Build(() =>
        {
            world = new GameObject("World").AddComponent<Rigidbody>();
            world.gameObject.AddComponent<CorrectRotation>();
            ground = new GameObject("Ground").AddComponent<Rigidbody>();
            // The second body's correctionDirection is set through value 1 of the private
            // UpDirection enum; no collider exists anywhere in this test.
            ground.gameObject.AddComponent<CorrectRotation>().Set("correctionDirection", Private(typeof(CorrectRotation), "UpDirection", 1));
        });
        // Both bodies are tilted 30 degrees about z; the first must gain negative z angular
        // velocity, turning back towards upright, while the second must gain none.
        world.rotation = ground.rotation = Quaternion.Euler(0, 0, 30);
        StandIn.Step(3);
        Assert.True(world.angularVelocity.z < 0f);
        Assert.Equal(Vector3.zero, ground.angularVelocity);
    }

    [Fact]
    public void ExplosionsPushEachBodyOnTheMaskOnceOnTheNextFrame()
    {
        // Near and Twin lie 3 units either side of the origin on z, and Hidden lies 3 units along
        // x on layer 8, which the Default mask leaves out.
        Rigidbody near = Body("Near", new Vector3(0, 0, 3)), twin = Body("Twin", new Vector3(0, 0, -3)), hidden = Body("Hidden", new Vector3(3, 0, 0));
        // Twin gets a second collider as a child, so two of its colliders are in range.
        Box("Part", new Vector3(0, 0.2f, -3), false, twin.transform);
        hidden.gameObject.layer = 8;
        // A 2D body whose box is placed 2 units along x, for the 2D explosion.
        Rigidbody2D flat = new GameObject("Flat").AddComponent<Rigidbody2D>();
        flat.gameObject.AddComponent<BoxCollider2D>().transform.position = new Vector3(2, 0, 0);
        var bomb = new GameObject("Bomb");
        // Explode is called before any step; the velocities must stay zero until the simulation
        // steps.
        bomb.AddComponent<Explosion>().Set("layermask", Default).Explode();
        bomb.AddComponent<Explosion2D>().Set("layermask", Default).Explode();
        Assert.Equal(Vector3.zero, near.velocity);
        StandIn.Step(2);
        Assert.True(near.velocity.z > 0f);
        // Equal speeds to four places show that Twin's second collider did not push it a second
        // time.
        Assert.Equal(near.velocity.magnitude, twin.velocity.magnitude, 4);
        Assert.Equal(Vector3.zero, hidden.velocity);
        Assert.True(flat.velocity.x > 0f);
    }

    [Fact]
    public void ForcePropagatorPassesForceToItsChildrenButNotItself()
    {
        // Wall is a child of the propagator and Roof a grandchild; the propagator object itself
        // has no receiver.
        Receiver a = null, b = null;
        ForcePropagator root = null;
        StandIn.Build(() =>
        {
            root = new GameObject("Building").AddComponent<ForcePropagator>();
            a = new GameObject("Wall").AddComponent<Receiver>();
            b = new GameObject("Roof").AddComponent<Receiver>();
            a.transform.SetParent(root.transform);
            b.transform.SetParent(a.transform);
        });
        // One call must reach both levels below with the same force, and each receives it once.
        root.ApplyForce(Vector3.zero, Vector3.up);
        Assert.Equal(new[] { Vector3.up }, a.forces);
        Assert.Equal(new[] { Vector3.up }, b.forces);
    }

    [Fact]
    public void GroundSubstanceReactsOnceWhenTheMaterialBelowChanges()
    {
        // Mud ground at the origin and ice ground 5 units along x, both with tops at y 0.
        PhysicMaterial mud = new PhysicMaterial("Mud"), ice = new PhysicMaterial("Ice");
        Box("Mud", new Vector3(0, -0.5f, 0)).GetComponent<Collider>().sharedMaterial = mud;
        Box("Ice", new Vector3(5, -0.5f, 0)).GetComponent<Collider>().sharedMaterial = ice;
        Probe probe = NewProbe();
        GroundSubstanceReactions feet = null;
        // Only mud has a reaction, which calls the probe with "mud" on entry; ice has none.
        StandIn.Build(() => feet = Sensor<GroundSubstanceReactions>("Feet", new Vector3(0, 0.5f, 0))
            .Set("substanceReactions", Elements(typeof(GroundSubstanceReactions), "SubstanceReaction", new object[] { "substance", mud, "onEnterSubstance", Call(probe, "mud") })));
        // Five steps let the feet find the mud and report it as the current substance.
        StandIn.Step(5);
        Assert.True(feet.Contacting && feet.CurrentSubstance == mud);
        // Over the ice the current substance changes to ice, while the probe still holds the
        // single mud call.
        feet.transform.position = new Vector3(5, 0.5f, 0);
        StandIn.Step(3);
        Assert.Same(ice, feet.CurrentSubstance);
        Assert.Equal(new[] { "mud" }, probe.calls);
    }

    [Fact]
    public void HollywoodHitsBounceTheBodyOffTheContact()
    {
        Box("Ground", Under);
        Rigidbody car = null;
        // The ground overlaps the car by 0.1 at start, so the 20 units per second drop hits at
        // once; explosionRadius is 5.
        StandIn.Build(() => (car = Body("Car", Vector3.zero)).gameObject.AddComponent<HollywoodCollisions>().Set("layerMask", Default)
            .Set("hollywoodCollision", new HollywoodCollision { explosionRadius = 5 }));
        car.velocity = Fall;
        StandIn.Step(3);
        // After the hit the body must fall slower than 20 units per second and have some spin.
        Assert.True(car.velocity.y > -20f);
        Assert.NotEqual(Vector3.zero, car.angularVelocity);
    }

    [Fact]
    public void SpringAttachedLaterPushesTheBodyUpAndPlacesTheWheelAtTheHit()
    {
        // Ground top at y 0 and car at y 0.4; the spring and the wheel sit at the car's origin.
        Box("Ground", new Vector3(0, -0.5f, 0));
        Rigidbody car = null;
        RaycastSpring spring = null;
        Transform wheel = null;
        List<string> logs = Logs();
        StandIn.Build(() =>
        {
            car = new GameObject("Car").AddComponent<Rigidbody>();
            car.transform.position = new Vector3(0, 0.4f, 0);
            spring = new GameObject("Spring").AddComponent<RaycastSpring>();
            spring.transform.SetParent(car.transform, false);
            wheel = new GameObject("Wheel").transform;
            wheel.SetParent(spring.transform, false);
            // Damping 0 and a compression graph fixed at 1 from 0 to 1 keep the first push simple.
            spring.Set("forcePoint", spring.transform).Set("connectedBody", wheel).Set("layerMask", Default).Set("damping", 0f).Set("compressionGraph", AnimationCurve.Constant(0, 1, 1));
        });
        // Before AttachToRootRigidbody the spring is not grounded and nothing is logged.
        StandIn.Step(3);
        Assert.Empty(logs);
        Assert.False(spring.Grounded);
        // After attaching, the spring must be grounded and push the car upward.
        spring.AttachToRootRigidbody();
        StandIn.Step(3);
        Assert.True(spring.Grounded && car.velocity.y > 0f);
        // The wheel is placed at the hit: local y -0.4 from a car near y 0.4 is world y 0, the
        // ground top.
        Assert.Equal(-0.4f, wheel.localPosition.y, 3);

        // Damping alone: landing from the air compresses the spring, and a steady sink is damped alike in every step.
        spring.Set("rebound", 0f).Set("damping", 200f);
        // Three steps at y 2 hold the car out of reach before the landing.
        car.transform.position = new Vector3(0, 2, 0);
        StandIn.Step(3);
        car.velocity = Vector3.zero;
        // The velocity is cleared and the car placed at y 0.45, so the upward velocity checked
        // next is produced within these three steps.
        car.transform.position = new Vector3(0, 0.45f, 0);
        StandIn.Step(3);
        Assert.True(spring.Grounded && car.velocity.y > 0f, "landing kick: " + car.velocity.y);
        // Sink drives the car down at a steady 0.5 units a second; after the first two steps every
        // recorded push must be 0.04 to four places.
        Sink sink = car.gameObject.AddComponent<Sink>();
        StandIn.Step(20);
        Assert.All(sink.pushes.Skip(2), push => Assert.Equal(0.04f, push, 4));
    }

    /// <summary>Sinks its body 0.5 units a second, noting and clearing the velocity the last step gave it.</summary>
    private class Sink : MonoBehaviour
    {
        /// <summary>
        /// Velocity y is read in each FixedUpdate before it is cleared, so each entry is what the
        /// body gained since the previous one.
        /// </summary>
        public readonly List<float> pushes = new List<float>();
        private void FixedUpdate()
        {
            Rigidbody body = GetComponent<Rigidbody>();
            pushes.Add(body.velocity.y);
            body.velocity = Vector3.zero;
            // Moving the transform directly fixes the sink at 0.5 * fixedDeltaTime per step, apart
            // from any forces acting on the body.
            transform.position += Vector3.down * 0.5f * Time.fixedDeltaTime;
        }
    }

    [Fact]
    public void LocalVelocitySettersChangeOneLocalAxisOfATurnedMovingBody()
    {
        RigidbodyExtension kart = null;
        StandIn.Build(() => kart = new GameObject("Kart").AddComponent<RigidbodyExtension>());
        // Turned 90 degrees about y, local z points along world +x, local x along world -z, and
        // local y stays world y.
        kart.transform.rotation = Quaternion.Euler(0, 90, 0);
        Rigidbody body = kart.RigidBody;
        // Both velocity and angular velocity start at (1,2,3).
        body.velocity = body.angularVelocity = new Vector3(1, 2, 3);
        kart.SetLocalZVelocity(5);
        // Setting local z to 5 rewrites only world x, so (1,2,3) becomes (5,2,3).
        Near(new Vector3(5, 2, 3), body.velocity);
        kart.SetLocalYVelocity(7);
        Near(new Vector3(5, 7, 3), body.velocity);
        kart.SetLocalYAngularVelocity(4);
        // Angular velocity changes on its own: local y 4 turns (1,2,3) into (1,4,3), while linear
        // velocity keeps (5,7,3).
        Near(new Vector3(1, 4, 3), body.angularVelocity);
        kart.SetLocalXAngularVelocity(6);
        // Local x is world -z, so setting it to 6 makes world z -6.
        Near(new Vector3(1, 4, -6), body.angularVelocity);
    }

    [Fact]
    public void SeperatorGivesObjectsBodiesAndThrusterPushesAtItsPointWhileFuelLasts()
    {
        var a = new GameObject("A");
        // Seperate on a bare object must add both a BoxCollider and a Rigidbody to it.
        new GameObject("Seperator").AddComponent<RigidbodySeperator>().Set("seperationObjects", new[] { a }).Seperate();
        Assert.True(a.GetComponent<BoxCollider>() && a.GetComponent<Rigidbody>());

        Rigidbody rocket = null;
        Thruster thruster = null;
        StandIn.Build(() =>
        {
            rocket = new GameObject("Rocket").AddComponent<Rigidbody>();
            // Thrust of 10 upward, with fuel 0.05 used at rate 1.
            thruster = new GameObject("Booster").AddComponent<Thruster>().Set("force", new Vector3(0, 10, 0)).Set("fuelRate", 1f).Set("fuel", 0.05f);
            thruster.transform.SetParent(rocket.transform);
            // The thruster sits 1 unit along x from the rocket centre, so an upward force there
            // gives positive z torque: (1,0,0) × (0,10,0) = (0,0,10).
            thruster.transform.position = new Vector3(1, 0, 0);
            thruster.Set("forcePoint", thruster.transform);
        });
        StandIn.Step(3);
        Assert.True(rocket.velocity.y > 0f && rocket.angularVelocity.z > 0f);
        // Ten more steps are expected to use up the fuel; after that the velocity must stay the
        // same over three steps, and Mass must be at or below 0.
        StandIn.Step(10);
        Vector3 spent = rocket.velocity;
        StandIn.Step(3);
        Assert.True(spent == rocket.velocity && thruster.Mass <= 0f);
    }

    [Fact]
    public void DelayedTriggerFiresOnlyForCollidersStillInsideAfterTheDelay()
    {
        DelayedTrigger zone = null;
        var delayed = new List<Component>();
        // Unit trigger at the origin with a 0.5 second delay.
        StandIn.Build(() => zone = Zone<DelayedTrigger>(Vector3.zero).Set("delay", 0.5f).Set("onDelayedEnter", Components(delayed)));
        // Both boxes are added after Build and overlap the zone, one from each side.
        GameObject stays = Box("Stays", new Vector3(0.5f, 0, 0), true), leaves = Box("Leaves", new Vector3(-0.5f, 0, 0), true);
        StandIn.Step(3);
        Assert.True(zone.IsIntersecting());
        // Leaves is moved out before the delay ends; forty steps then run past the delay, and only
        // the collider still inside is reported.
        leaves.transform.position = new Vector3(-9, 0, 0);
        StandIn.Step(40);
        Assert.Equal(new Component[] { stays.GetComponent<Collider>() }, delayed);
    }

    [Fact]
    public void PortalMovesTheTravellerToItsLinkAndIgnoresItThereUntilItLeaves()
    {
        PortalTrigger a = null, b = null;
        var traversed = new List<Component>();
        StandIn.Build(() =>
        {
            a = Zone<PortalTrigger>(Vector3.zero).Set("onPortalTraversed", new UnityComponentEvent());
            b = Zone<PortalTrigger>(new Vector3(10, 0, 0)).Set("onPortalTraversed", Components(traversed)).Set("linkedPortal", a);
            // The portals link to each other; a's link is set once b exists, and only b's
            // traversal event records.
            a.Set("linkedPortal", b);
        });
        // The traveller starts 0.2 inside a and must arrive at the same offset in b, x 10.2.
        GameObject traveller = Box("Traveller", new Vector3(0.2f, 0, 0), true);
        StandIn.Step(6);
        Near(new Vector3(10.2f, 0, 0), traveller.transform.position);
        Assert.Single(traversed);
        traveller.transform.position = new Vector3(20, 0, 0);
        StandIn.Step(3);
        // Once the traveller has moved to x 20, out of b, b's private ignoreList must be empty.
        Assert.Empty((List<GameObject>)b.Get("ignoreList"));
    }

    [Fact]
    public void PositionProximityAndSpeedTriggersJudgeWhatEnters()
    {
        Probe probe = NewProbe();
        List<float> sensed = new List<float>(), caught = new List<float>();
        StandIn.Build(() =>
        {
            // The three triggers sit 10 units apart, so each box meets only one of them.
            Zone<PositionTrigger>(Vector3.zero).Set("onEnterDirectionCorrect", Call(probe, "right way")).Set("onEnterDirectionIncorrect", Call(probe, "wrong way"));
            Zone<ProximitySensor>(new Vector3(10, 0, 0)).Set("range", 1.8f).Set("onSense", Floats(sensed));
            // SpeedTrigger reports a component and a speed; only the speed is kept.
            Zone<SpeedTrigger>(new Vector3(20, 0, 0)).Set("OnSpeedCaught", new UnityComponentFloatEvent()).OnSpeedCaught.AddListener((c, speed) => caught.Add(speed));
        });
        // FromRight enters the position trigger from +x in the first batch and FromLeft from -x
        // only after three steps, which fixes the expected order of the two calls.
        Box("FromRight", new Vector3(0.6f, 0, 0), true);
        // Near sits 0.9 from the proximity sensor's centre, which is 0.5 of the 1.8 range, the
        // value expected among those sensed.
        Box("Near", new Vector3(10.9f, 0, 0), true);
        // Two bodies cross the speed trigger at 15 and 5; only 15 must be caught.
        Body("Fast", new Vector3(20.5f, 0, 0)).velocity = new Vector3(15, 0, 0);
        Body("Slow", new Vector3(19.5f, 0, 0)).velocity = new Vector3(5, 0, 0);
        StandIn.Step(3);
        Box("FromLeft", new Vector3(-0.6f, 0, 0), true);
        StandIn.Step(6);
        Assert.Equal(new[] { "right way", "wrong way" }, probe.calls);
        Assert.Contains(sensed, v => Mathf.Abs(v - 0.5f) < 1e-4f);
        Assert.Equal(new[] { 15f }, caught);
    }

    [Fact]
    public void MaterialRaycastAndStayTriggersFilterWhatTheyReport()
    {
        var rubber = new PhysicMaterial("Rubber");
        Probe probe = NewProbe();
        List<Component> hits = new List<Component>(), stays = new List<Component>();
        List<string> logs = Logs();
        // The expected ray hit is Wall at z 3; Hidden, spanning z 0.5 to 1.5, is on layer 8,
        // outside the filter.
        GameObject ray = new GameObject("Eye"), wall = Box("Wall", new Vector3(0, 0, 3)), hidden = Box("Hidden", new Vector3(0, 0, 1));
        hidden.layer = 8;
        StandIn.Build(() =>
        {
            // Only rubber has an event on the pad; Ball, with rubber, and Other, with no material,
            // both overlap it, and exactly one call is expected.
            Box("Pad", new Vector3(10, 0, 0), trigger: true).AddComponent<MaterialTrigger>().Set("layerFilter", Default)
                .Set("materialTriggers", Elements(typeof(MaterialTrigger), "MaterialEvent", new object[] { "material", rubber, "onMaterialEntered", Call(probe, "rubber") }));
            // A 2D trigger with an empty list of material events; the 2D Disc overlapping it must
            // not cause any log.
            GameObject flat = new GameObject("Flat");
            flat.AddComponent<BoxCollider2D>().isTrigger = true;
            flat.AddComponent<MaterialTrigger>().Set("is2D", true).Set("layerFilter", Default).Set("materialTriggers", Elements(typeof(MaterialTrigger), "MaterialEvent"));
            ray.AddComponent<RaycastTrigger>().Set("raycastPoint", ray.transform).Set("raycastLength", 5f).Set("layerFilter", Default).Set("OnRaycastHit", Components(hits));
            // With positionPerfect on, the stay list is expected to hold only colliders whose
            // position lies inside the area.
            Box("Area", new Vector3(20, 0, 0), trigger: true).AddComponent<TriggerStay>().Set("positionPerfect", true).Set("layerFilter", Default).Set("onTriggerStay", Components(stays));
        });
        Box("Ball", new Vector3(10.5f, 0, 0), true).GetComponent<Collider>().sharedMaterial = rubber;
        Box("Other", new Vector3(9.5f, 0, 0), true);
        new GameObject("Disc").AddComponent<Rigidbody2D>().gameObject.AddComponent<BoxCollider2D>();
        var scene = new GameObject("Scene").transform;
        scene.position = new Vector3(-50, 0, 0);
        // Nested's parent is at x -50, but its world position is 19.8, inside the area, as is
        // Inside at 20.3.
        GameObject inside = Box("Inside", new Vector3(20.3f, 0, 0), true), nested = Box("Nested", new Vector3(19.8f, 0, 0), true, scene);
        // Edge's box, 20.4 to 21.4, overlaps the area's 19.5 to 20.5, but its position 20.9 is
        // outside, so it must not appear.
        Box("Edge", new Vector3(20.9f, 0, 0), true);
        StandIn.Step(4);
        Assert.Empty(logs);
        Assert.Equal(new[] { "rubber" }, probe.calls);
        // Hits are compared as a set, so repeated reports of the wall over several steps count
        // once.
        Assert.Equal(new[] { wall.GetComponent<Collider>() }, new HashSet<Component>(hits));
        Assert.Equal(new[] { inside.GetComponent<Collider>(), nested.GetComponent<Collider>() }, new HashSet<Component>(stays));
    }

    [Fact]
    public void TravellersAttachToFreeNodesAlignedAndParentedAndDetachFreeingThem()
    {
        // Socket favours plug, the data on the shelf's back node.
        NodeData socket = Asset<NodeData>("Socket"), plug = Asset<NodeData>("Plug");
        socket.favouredConnections = new[] { plug };
        Node hook = null;
        NodeTraveller shelf = null, other = null, follower = null;
        StandIn.Build(() =>
        {
            hook = Box("Hook", new Vector3(0, 2, 0), false, new GameObject("Wall").transform).AddComponent<Node>();
            hook.data = socket;
            shelf = new GameObject("Shelf").AddComponent<NodeTraveller>().Set("setParentMode", ParentSetting.CHILD);
            Node back = Box("Back", new Vector3(0, -0.5f, 0), false, shelf.transform).AddComponent<Node>();
            back.data = plug;
            other = new GameObject("Other").AddComponent<NodeTraveller>();
            follower = new GameObject("Follower").AddComponent<NodeTraveller>().Set("mode", Private(typeof(NodeTraveller), "NodeDetectMode", 1));
        });
        // After Build the hook's box collider must be a trigger.
        Assert.True(hook.GetComponent<Collider>().isTrigger);
        shelf.TryAttach(hook);
        Assert.True(shelf.ConnectedNode == hook && shelf.transform.parent == hook.transform && hook.Attacher == shelf && !hook.Available);
        // The shelf is moved so that its back node, 0.5 below it, meets the hook at y 2, putting
        // the shelf at y 2.5.
        Assert.Equal(new Vector3(0, 2.5f, 0), shelf.transform.position);
        // A second traveller cannot take an occupied hook; the cast picks the TryAttach overload
        // that takes a Component.
        other.TryAttach((Component)hook);
        Assert.Null(other.ConnectedNode);
        shelf.TryDetach();
        Assert.True(shelf.transform.parent == null && hook.Available);

        // The follower, in private NodeDetectMode value 1, is connected by being parented under
        // the hook and stepped, without TryAttach; unparenting frees the hook again after a step.
        follower.transform.SetParent(hook.transform);
        StandIn.Step();
        Assert.Same(hook, follower.ConnectedNode);
        follower.transform.SetParent(null);
        StandIn.Step();
        Assert.True(follower.ConnectedNode == null && hook.Available);
    }

    [Fact]
    public void ChunksDropTheirCollidersThenReturnToThePoolWhichReusesKilledCopies()
    {
        var chunkPrefab = new GameObject("Chunk");
        chunkPrefab.SetActive(false);
        chunkPrefab.AddComponent<MeshCollider>();
        // Alive time 0.5 and no debris drop.
        chunkPrefab.AddComponent<ChunkInitializer>().Set("aliveTime", 0.5f).Set("debrisDropRate", 0f);
        Pool pool = PoolManager.GetPool(chunkPrefab.AddComponent<Poolable>());
        // Spawned high at y 50 and initialized by hand.
        Poolable chunk = pool.Spawn(new Vector3(0, 50, 0), Quaternion.identity, false);
        chunk.GetComponent<ChunkInitializer>().Initialize();
        // After 36 steps the collider is off but the chunk is still active; after 36 more it is
        // inactive but not destroyed, as the Unity null check still passes.
        StandIn.Step(36);
        Assert.True(!chunk.GetComponent<MeshCollider>().enabled && chunk.gameObject.activeSelf);
        StandIn.Step(36);
        Assert.True(chunk && !chunk.gameObject.activeSelf);
        // Spawning again must return that same inactive chunk from the pool.
        Assert.Same(chunk, pool.Spawn(Vector3.zero, Quaternion.identity, true));

        Poolable prefab = new GameObject("Coin").AddComponent<Poolable>();
        Pool scenePool = new GameObject("Coins").AddComponent<Pool>();
        // Once a scene pool is given the prefab, PoolManager must return that pool for it.
        scenePool.poolablePrefab = prefab;
        Assert.Same(scenePool, PoolManager.GetPool(prefab));
        Poolable first = PoolManager.Spawn(prefab, Vector3.one, Quaternion.identity);
        // While the first copy is alive a second spawn makes a new copy; after Kill the next spawn
        // reuses the first.
        Assert.NotSame(first, PoolManager.Spawn(prefab, Vector3.zero, Quaternion.identity));
        first.Kill();
        Assert.Same(first, PoolManager.Spawn(prefab, Vector3.zero, Quaternion.identity));
        scenePool.WarmUpPool<Transform>();
        // FindObjectsOfType(true) counts inactive objects too, so copies waiting in pools are
        // included in the total.
        Assert.Equal(7, UnityEngine.Object.FindObjectsOfType<Poolable>(true).Length - 3);
        // After Kill on the prefab itself and one step, it must read as destroyed through Unity's
        // null comparison.
        prefab.Kill();
        StandIn.Step();
        Assert.False(prefab);
    }

    internal static TileMap Tiles()
    {
        // A 4 by 4 all-white height map; with maxHeight 10 the cell checked below is expected at
        // height 10.
        var height = new Texture2D(4, 4);
        for (int x = 0; x < 4; x++) for (int y = 0; y < 4; y++) height.SetPixel(x, y, Color.white);
        TileMap map = Asset<TileMap>("Island").Set("size", new Int2(4, 4)).Set("maxHeight", 10f).Set("segmentSize", 2).Set("heightMap", height)
            .Set("tileStyles", new[] { new TileStyle { rarity = 1 } });
        // The map serves as its own height map object.
        return map.Set("heightMapObject", map);
    }

    [Fact]
    public void TileMapBuildMakesASeededMapAndOneQuadPerCellAtItsHeight()
    {
        TileMap map = Tiles();
        map.Build();
        // 4 by 4 gives 16 cells, and all are filled by the single style of rarity 1.
        Assert.Equal(16, map.Map.Length);
        Assert.All(map.Map, bit => Assert.True(bit.notEmpty));
        // The build tiles and the collider tiles must be the same array instance.
        Assert.True(map.BuildTiles.Length == 16 && map.BuildTiles == map.ColliderTiles);
        // Tile 5 is cell (1,1) on a grid 4 wide. Cells are centred on the origin, so cell i spans
        // i-2.5 to i-1.5; for 1 that is -1.5 to -0.5, matching the corners at height 10.
        BuildVertex[] corners = map.BuildTiles[5].Vertices;
        Near(new Vector3(-1.5f, 10, -0.5f), corners[0].position);
        Near(new Vector3(-0.5f, 10, -1.5f), corners[2].position);
        Assert.Equal(10f, map.GetHeightAtCoordinates(1, 1), 3);
        // Index is -1 outside 0..3 on either axis, and the origin falls in cell (2,2).
        Assert.True(map.GetIndex(4, 0) == -1 && map.GetIndex(0, -1) == -1 && map.GetCoordinates(Vector3.zero) == new Int2(2, 2));
        // Segments of 2 make a 2 by 2 grid of 4; segment (1,1) is 1 + 1*2 = 3, and x 2 is out of
        // range.
        Assert.True(map.SegmentCount == 4 && map.GetSegmentIndex(1, 1) == 3 && map.GetSegmentIndex(2, 0) == -1);

        DetailMap one = Asset<DetailMap>("Rocks").Set("size", new Int2(4, 4)).Set("seed", 7).Set("segmentSize", 2).Set("detailStyles", new[] { new DetailMap.DetailStyle() });
        // The copy made with Instantiate keeps seed 7, and both builds must produce equal maps.
        DetailMap two = UnityEngine.Object.Instantiate(one);
        one.Build();
        two.Build();
        Assert.Equal(one.Map, two.Map);
        int updates = 0;
        // SetDetail and RemoveDetail must each raise onMapUpdated once; cell index 1, at (1,0), is
        // then empty.
        one.onMapUpdated += () => updates++;
        one.SetDetail(0, 0, 0);
        one.RemoveDetail(1, 0);
        Assert.True(updates == 2 && !one.Map[1].notEmpty);
    }

    [Fact]
    public void DetailMapSpawnsTheStylesPooledPrefabOnEachFilledCellOfTheSegment()
    {
        GameObject rock = new GameObject("Rock"), bush = new GameObject("Bush");
        rock.transform.rotation = Quaternion.Euler(0, 90, 0);
        var styles = new[] { new DetailMap.DetailStyle { prefab = rock }, new DetailMap.DetailStyle { prefab = bush } };
        Array.ForEach(styles, style => style.prefab.AddComponent<Poolable>());
        // A 10 by 10 map with seed 3 and emptySpace 100 takes heights from the 4 by 4 tile map;
        // the styles are rock, turned 90 degrees about y, and bush.
        DetailMap map = Asset<DetailMap>("Details").Set("size", new Int2(10, 10)).Set("seed", 3).Set("emptySpace", 100).Set("detailStyles", styles).Set("heightMapObject", Tiles());
        map.Build();
        foreach (int segment in new[] { 0, 3 })
        {
            // Segments are read as 5 by 5 blocks; with two segments per row, segment 3 is (1,1)
            // and starts at cell (5,5).
            Int2 corner = map.GetSegmentCoordinates(segment) * 5;
            // Counts the filled cells of the segment, walking i over 25 cells as x i%5 and y i/5.
            int filled = Enumerable.Range(0, 25).Count(i => map.Map[map.GetIndex(corner.x + i % 5, corner.y + i / 5)].notEmpty);
            Poolable[] spawned = map.Spawn(segment);
            // Some but not all cells are filled, and each filled cell must get exactly one spawn
            // at its own position.
            Assert.True(filled > 0 && filled < 25 && spawned.Select(p => p.transform.position).Distinct().Count() == filled);
            foreach (Poolable poolable in spawned)
            {
                Int2 cell = map.GetCoordinates(poolable.transform.position);
                MapBit bit = map.Map[map.GetIndex(cell.x, cell.y)];
                Assert.True(bit.notEmpty && map.GetSegmentIndex(cell.x / 5, cell.y / 5) == segment && poolable.gameObject.activeSelf);
                // Each copy must come from the pool of the prefab that its cell's style id picks
                // and carry that prefab's rotation.
                Assert.True(poolable.Pool.poolablePrefab.gameObject == styles[bit.id].prefab && poolable.transform.rotation == styles[bit.id].prefab.transform.rotation);
            }
        }
    }

    [Fact]
    public void GeneratorStreamsTheCellsAroundItsTargetIntoTheRenderAndColliderMeshes()
    {
        TileMap map = Tiles();
        map.Build();
        GridMapGenerator generator = null;
        StandIn.Build(() =>
        {
            // A Dispatcher object is created alongside the generator.
            new GameObject("Dispatcher").AddComponent<Dispatcher>();
            generator = new GameObject("Terrain").AddComponent<GridMapGenerator>().Set("map", map).Set("generationSize", new Int2(2, 2));
        });
        MeshFilter filter = generator.GetComponent<MeshFilter>();
        MeshCollider collider = generator.GetComponent<MeshCollider>();
        // Waits, sleeping 1 ms on each try, until both meshes exist and the render mesh has
        // vertices, with 2000 as the limit passed to StepUntil.
        Assert.True(StandIn.StepUntil(() => { Thread.Sleep(1); return filter.sharedMesh && filter.sharedMesh.vertexCount > 0 && collider.sharedMesh; }, 2000));
        // 36 vertices and 54 indices match nine quads of four vertices and two triangles each; the
        // collider mesh has the same 36 vertices.
        Assert.True(filter.sharedMesh.vertexCount == 36 && filter.sharedMesh.triangles.Length == 54 && collider.sharedMesh.vertexCount == 36);
        var mapMesh = (MapMesh)generator.Get("mapMesh");
        int version = mapMesh.Version;
        // Two Generate calls for cell 0 alone must raise Version by two in total.
        mapMesh.Generate(new List<int> { 0 });
        mapMesh.Generate(new List<int> { 0 });
        Assert.True(StandIn.StepUntil(() => { Thread.Sleep(1); return mapMesh.Version == version + 2; }, 2000));
        StandIn.Step(2);
        // After the latest generation the render mesh holds a single quad of four vertices, for
        // cell 0.
        Assert.Equal(4, filter.sharedMesh.vertexCount);
    }
}
