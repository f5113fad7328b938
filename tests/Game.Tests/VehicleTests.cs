using System.Collections.Generic;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenrovan;
using Zenrovan.FauxPhysics;
using Zenrovan.Particles;
using Zenrovan.Vehicle;
using static Game.Tests.PhysicsGenerationTests;

namespace Game.Tests;

/// <summary>The rigidbody telemetry, constraints, contact controls and vehicle kit of the framework (area 12), built as a scene holds them.</summary>
public class VehicleTests : EngineTest
{
    /// <summary>
    /// The default maxSpeed of 20 is the value later tests read back as MaxSpeed, or as the speed
    /// cap, once the box is in gear "1".
    /// </summary>
    private static Gearbox.Gear Gear(string name, float maxSpeed = 20f) { return new Gearbox.Gear { name = name, maxSpeed = maxSpeed }; }

    private static Gearbox Gears(GameObject car, bool automatic, params Gearbox.Gear[] forward)
    {
        // Neutral and reverse are named "N" and "R" so tests can check CurrentGear.name.
        // onGearChanged gets a fresh event so listeners can be added after the build.
        return car.AddComponent<Gearbox>().Set("automatic", automatic).Set("forwardGears", forward).Set("neutralGear", Gear("N"))
            .Set("reverseGear", Gear("R")).Set("onGearChanged", new UnityEngine.Events.UnityEvent());
    }

    /// <summary>A spring under the car that touches the ground but pushes with no force.</summary>
    private static RaycastSpring Spring(Rigidbody car, Vector3 local)
    {
        RaycastSpring spring = new GameObject("Spring").AddComponent<RaycastSpring>();
        // With worldPositionStays false, the local offset below is measured in the car's space, so
        // the spring moves with the car.
        spring.transform.SetParent(car.transform, false);
        spring.transform.localPosition = local;
        return spring.Set("rBody", car).Set("forcePoint", spring.transform).Set("layerMask", Default).Set("rebound", 0f).Set("damping", 0f)
            .Set("compressionGraph", AnimationCurve.Constant(0, 1, 1));
    }

    [Fact]
    public void RigidbodyExtensionReportsLocalMotionAndItsHelpersChangeIt()
    {
        RigidbodyExtension car = null;
        // The offset is expected to land directly on the rigidbody's centerOfMass.
        StandIn.Build(() => car = new GameObject("Car").AddComponent<RigidbodyExtension>().Set("centerOfMassOffset", new Vector3(0, -0.5f, 0)));
        Rigidbody body = car.RigidBody;
        Assert.Equal(new Vector3(0, -0.5f, 0), body.centerOfMass);
        Assert.True(car.CanMove && car.CanRotate);
        // After a 90 degree yaw the car faces +X. With no velocity, NormalizedVelocity is expected
        // to report that facing direction.
        car.transform.rotation = Quaternion.Euler(0, 90, 0);
        StandIn.Step(3);
        Near(car.transform.forward, car.NormalizedVelocity);
        // Velocity (3,0,0) lies along the new forward, so Speed and ForwardSpeed are both expected
        // to be 3.
        body.velocity = new Vector3(3, 0, 0);
        body.angularVelocity = new Vector3(0, 2, 0);
        StandIn.Step(2);
        Assert.Equal(3f, car.Speed, 4);
        Assert.Equal(3f, car.ForwardSpeed, 4);
        Near(new Vector3(0, 2, 0), car.LocalAngularVelocity);
        Near(Vector3.right, car.NormalizedVelocity);
        // Passing false is expected to drop the offset back to zero.
        car.SetCOM(false);
        Assert.Equal(Vector3.zero, body.centerOfMass);
        // The forward force is expected to raise the +X velocity from 3 to 4.
        car.AddForwardForce(50);
        Near(new Vector3(4, 0, 0), body.velocity);
    }

    [Fact]
    public void ConstraintsClampEnabledAxesAndPullValuesNearALimitBackOnlyWithATarget()
    {
        TransformConstraints camera = null;
        // Only the X axis is constrained, to the range -2..2, with an elasticity of 0.1.
        StandIn.Build(() => camera = new GameObject("Camera").AddComponent<TransformConstraints>().Set("positionAxis", new AxisToggle { x = true })
            .Set("xPositionConstraint", new Vector2(-2, 2)).Set("elasticity", 0.1f));
        // Without a target, even an out-of-range x of 5 is left alone.
        camera.transform.position = new Vector3(5, 7, 0);
        StandIn.Step();
        Assert.Equal(new Vector3(5, 7, 0), camera.transform.position);
        camera.Set("target", camera.transform);
        StandIn.Step();
        // Once a target is set, x is expected at 1.9, which is the limit 2 minus the 0.1
        // elasticity. Y stays at 7 because its axis is off.
        Assert.Equal(1.9f, camera.transform.position.x, 4);
        Assert.Equal(7f, camera.transform.position.y);
        // A value well inside the limits is not pulled at all.
        camera.transform.position = Vector3.zero;
        StandIn.Step();
        Assert.Equal(Vector3.zero, camera.transform.position);
    }

    [Fact]
    public void CombinedContactIsAnyOfItsSensorsAndReportsTheFirstOnesContact()
    {
        GameObject ground = Box("Ground", new Vector3(0, -0.5f, 0));
        Zenrovan.Control.GroundedControl feet = null;
        RaycastGroundedControl left = null, right = null;
        StandIn.Build(() =>
        {
            left = new GameObject("Left").AddComponent<RaycastGroundedControl>();
            right = new GameObject("Right").AddComponent<RaycastGroundedControl>();
            foreach (RaycastGroundedControl foot in new[] { left, right })
                foot.Set("checkPoint", foot.transform).Set("checkDistance", 1f).Set("layerMask", Default).transform.position = new Vector3(0, 0.5f, 0);
            // The list mixes a GameObject and a component, and both are expected to act as
            // sensors.
            feet = new GameObject("Feet").AddComponent<Zenrovan.Control.GroundedControl>().Set("contactObjects", new Object[] { left.gameObject, right });
        });
        // Lifting the left sensor to y 5 puts the ground beyond its 1-unit check distance, while
        // the right one still touches. The group counts as contacting but not all-contacting, and
        // Contact is null because the first sensor has nothing.
        left.transform.position = new Vector3(0, 5, 0);
        StandIn.Step(3);
        Assert.True(feet.Contacting);
        Assert.False(feet.ContactedAll);
        Assert.Null(feet.Contact);
        // With both sensors down, Contact comes from the first sensor and its point sits on the
        // ground top at y 0.
        left.transform.position = new Vector3(0, 0.5f, 0);
        StandIn.Step(3);
        Assert.True(feet.ContactedAll);
        Assert.Same(ground.transform, feet.Contact);
        Assert.Equal(0f, feet.ContactPoint.y, 4);
    }

    [Fact]
    public void ArcadeCarDrivesThroughItsGearboxKeepsReverseSignAndBrakesOnItsSprings()
    {
        // The ground is widened to 100 by 100 so the car stays over it while it drives.
        Box("Ground", new Vector3(0, -0.9f, 0)).transform.localScale = new Vector3(100, 1, 100);
        ArcadeVehicleController car = null;
        Gearbox gearbox = null;
        StandIn.Build(() =>
        {
            var go = new GameObject("Car");
            car = go.AddComponent<ArcadeVehicleController>().Set("accelerationPoint", go.transform);
            gearbox = Gears(go, false, Gear("1"));
            Spring(go.GetComponent<Rigidbody>(), Vector3.zero);
        });
        Rigidbody body = car.RigidBody;
        StandIn.Step(2);
        // The box starts in neutral, so acceleration is expected to leave the car at rest.
        car.Accelerate(100);
        Assert.Equal(Vector3.zero, body.velocity);
        // The ten steps cover the shift delay before the gear engages.
        gearbox.ChangeUpGear();
        StandIn.Step(10);
        car.Accelerate(100);
        float forward = body.velocity.z;
        Assert.True(forward > 0f);
        StandIn.Step(2);
        // Moving forward in a forward gear, ContextBrake is expected to slow the car.
        car.ContextBrake(1);
        Assert.True(body.velocity.z < forward);
        // In reverse while rolling backwards, ContextBrake is expected to push further back, so z
        // drops below -1 instead of rising toward zero.
        gearbox.SetReverseGear();
        body.velocity = new Vector3(0, 0, -1);
        StandIn.Step(10);
        car.ContextBrake(1);
        Assert.True(body.velocity.z < -1f);
        Assert.True(car.Grounded && car.GroundedAll);
        // A velocity of 50 is expected to be capped at gear "1"'s maxSpeed of 20 within two steps.
        body.velocity = new Vector3(0, 0, 50);
        StandIn.Step(2);
        Assert.Equal(20f, body.velocity.magnitude, 3);
        car.Brake(1);
        Assert.True(body.velocity.magnitude < 20f);
    }

    [Fact]
    public void VehicleExtensionRatesSpeedAgainstItsGearAndCountsGroundedWheels()
    {
        Box("Ground", new Vector3(0, -0.9f, 0));
        RigidbodyVehicleExtension car = null;
        StandIn.Build(() =>
        {
            car = new GameObject("Car").AddComponent<RigidbodyVehicleExtension>();
            // Wheels sit at x 0 and x 9. Only the first is over the ground box, so Grounded is
            // expected true and GroundedAll false.
            foreach (float x in new[] { 0f, 9f })
            {
                var wheel = new GameObject("Wheel").AddComponent<WheelCollider>();
                wheel.transform.SetParent(car.transform, false);
                wheel.transform.localPosition = new Vector3(x, 0, 0);
            }
        });
        car.MaxSpeed = 20;
        // A backward speed of 5 against a MaxSpeed of 20 still rates as a positive 0.25, since the
        // magnitude is used.
        car.RigidBody.velocity = new Vector3(0, 0, -5);
        StandIn.Step(3);
        Assert.Equal(0.25f, car.SpeedRatio, 4);
        Assert.True(car.Grounded);
        Assert.False(car.GroundedAll);
    }

    [Fact]
    public void GearboxShiftsAfterItsDelayAndTheDisplayShowsTheNewGear()
    {
        Text text = null;
        Gearbox manual = null;
        var seen = new List<string>();
        StandIn.Build(() =>
        {
            var car = new GameObject("Car");
            car.AddComponent<RigidbodyVehicleExtension>();
            manual = Gears(car, false, Gear("1"));
            text = new GameObject("Gear").AddComponent<Text>();
            text.gameObject.AddComponent<GearDisplay>().Set("targetGearbox", manual).Set("format", "Gear {0}");
        });
        // Records the gear name each time the change event fires.
        manual.onGearChanged.AddListener(() => seen.Add(manual.CurrentGear.name));
        StandIn.Step();
        Assert.Equal("N", manual.CurrentGear.name);
        manual.ChangeUpGear();
        // Still in neutral right after the request, power is 100 times input 1 times the 0.5
        // factor, which is 50.
        Assert.Equal(0f, manual.GetAppliedPower(100, 1, 0.5f) - 50f);
        // The shift has not happened after 3 steps but has after 9. It raises exactly one event,
        // updates the display text and copies the gear's 20 into MaxSpeed.
        StandIn.Step(3);
        Assert.Equal("N", manual.CurrentGear.name);
        StandIn.Step(6);
        Assert.Equal("1", manual.CurrentGear.name);
        Assert.Equal(new[] { "1" }, seen);
        Assert.Equal("Gear 1", text.text);
        Assert.Equal(20f, manual.GetComponent<RigidbodyVehicleExtension>().MaxSpeed);
        // Asking for a higher gear from the top forward gear raises no further event.
        manual.ChangeUpGear();
        StandIn.Step(9);
        Assert.Equal(new[] { "1" }, seen);
    }

    [Fact]
    public void GearboxPowerFollowsGearAndInputAndAutomaticBoxesShiftOnTorque()
    {
        Gearbox auto = null;
        StandIn.Build(() =>
        {
            var car = new GameObject("Car");
            car.AddComponent<RigidbodyVehicleExtension>();
            auto = Gears(car, true, Gear("1", 10), Gear("2", 30));
        });
        StandIn.Step();
        Assert.Equal("1", auto.CurrentGear.name);
        // In a forward gear the sign of the power is dropped: -80 with input 1 gives 80, while a
        // negative input gives 0.
        Assert.Equal(80f, auto.GetAppliedPower(-80, 1));
        Assert.Equal(0f, auto.GetAppliedPower(80, -1));
        // A first argument of 0.99 with input 1 is expected to move the automatic box up to gear
        // "2" after the delay, and MaxSpeed follows to 30.
        auto.CheckToChangeGear(0.99f, 1);
        StandIn.Step(9);
        Assert.Equal("2", auto.CurrentGear.name);
        Assert.Equal(30f, auto.GetComponent<RigidbodyVehicleExtension>().MaxSpeed);
        auto.SetReverseGear();
        StandIn.Step(9);
        // In reverse, a negative input yields negative power: 80 with -1 gives -80.
        Assert.Equal(-80f, auto.GetAppliedPower(80, -1));
        auto.SetNeutralGear();
        StandIn.Step(9);
        // In neutral, power is scaled by the third argument: 80 times 1 times 0.1 gives 8.
        Assert.Equal(8f, auto.GetAppliedPower(80, 1, 0.1f), 4);
    }

    [Fact]
    public void SpringGroupsRaiseControlDriveAndGroundedEveryFrame()
    {
        Box("Ground", new Vector3(0, -0.9f, 0));
        var events = new List<string>();
        StandIn.Build(() =>
        {
            Rigidbody car = new GameObject("Car").AddComponent<Rigidbody>();
            // The spring at x 0 is over the ground and the one at x 9 is not.
            RaycastSpring down = Spring(car, Vector3.zero), up = Spring(car, new Vector3(9, 0, 0));
            UnityBoolEvent Note(string name) { var e = new UnityBoolEvent(); e.AddListener(on => events.Add(name + " " + on)); return e; }
            car.gameObject.AddComponent<GroundedControl>().Set("controlSprings", new[] { down, up }).Set("driveSprings", new[] { up, down })
                .Set("groundedSprings", new[] { up }).Set("OnControl", Note("control")).Set("OnDrive", Note("drive")).Set("OnGrounded", Note("grounded"));
        });
        StandIn.Step(3);
        // Events are cleared after the car settles so that only one frame's calls are checked.
        events.Clear();
        StandIn.Step();
        // Each event fires once in the frame even without a change. Control needs all its springs,
        // drive needs any, and grounded watches only the off-ground spring.
        Assert.Equal(new[] { "control False", "drive True", "grounded False" }, events);
    }

    [Fact]
    public void WheelsSpinWithTheCarAndFollowTheirColliderPose()
    {
        Box("Ground", new Vector3(0, -0.9f, 0));
        Transform spinning = null, rolling = null;
        StandIn.Build(() =>
        {
            var car = new GameObject("Car").AddComponent<RigidbodyExtension>();
            spinning = new GameObject("Rim").AddComponent<WheelMovement>().transform;
            spinning.SetParent(car.transform);
            var collider = new GameObject("Axle").AddComponent<WheelCollider>();
            collider.transform.SetParent(car.transform);
            rolling = new GameObject("Tyre").AddComponent<RollingWheel>().Set("wheelCollider", collider).transform;
            // The car rolls forward at pi units per second so the rim has motion to turn with.
            car.RigidBody.velocity = new Vector3(0, 0, Mathf.PI);
        });
        StandIn.Step(4);
        // The rim is expected to rotate positively about its local X axis.
        Assert.True(spinning.localEulerAngles.x > 0f);
        // The tyre is expected to take the collider's wheel pose.
        Near(new Vector3(0, 0.1f, 0), rolling.position);
    }

    [Fact]
    public void WheelParticlesShareOneGroundHitPerColliderGrowWithDriveAndFadeWhenCoasting()
    {
        Box("Ground", new Vector3(0, -1.2f, 0));
        WheelParticles smoke = null;
        WheelCollider collider = null;
        StandIn.Build(() =>
        {
            collider = new GameObject("Wheel").AddComponent<WheelCollider>();
            // Both systems read the same collider, and smoke ends up holding the last one built.
            foreach (string name in new[] { "Smoke", "Dust" })
            {
                var go = new GameObject(name);
                go.AddComponent<ParticleSystem>();
                // Disabling destroyWhenEmpty keeps the systems alive across steps.
                go.AddComponent<ParticleSystemExtension>().Set("destroyWhenEmpty", false);
                smoke = go.AddComponent<WheelParticles>().Set("wheelCollider", collider);
            }
        });
        ParticleSystem system = smoke.GetComponent<ParticleSystem>();
        collider.motorTorque = 2000f;
        StandIn.Step(3);
        // While driven, emission is positive and start lifetime is 10.
        float rate = system.emission.rateOverTime.constantMax;
        Assert.Equal((true, 10f), (rate > 0f, system.main.startLifetime.constantMax));
        // When coasting, the rate falls below its driven value and the lifetime drops to 0.
        collider.motorTorque = 0f;
        StandIn.Step(3);
        Assert.True(system.emission.rateOverTime.constantMax < rate);
        Assert.Equal(0f, system.main.startLifetime.constantMax);
    }
}
