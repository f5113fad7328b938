/*
 * Tests the vehicle kit's control, AI, engine, audio and damage components. Each test builds
 * objects inside StandIn.Build, writes private fields through Set, drives them through
 * CrossPlatformInputManager axes and buttons, the Input mouse position or direct calls, then steps
 * frames and checks velocities, transforms, wheel torques and callbacks. Player, Axis and Engine
 * build the shared pieces: an input asset, an axis binding and a Motor whose backfires fire at
 * once. The constructor clears the static input state, so values set in one test cannot reach the
 * next.
 */
using System;
using Host;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;
using Zenrovan;
using Zenrovan.Control;
using Zenrovan.Control.Movement;
using Zenrovan.FauxPhysics;
using Zenrovan.UserInput;
using Zenrovan.Vehicle;
using static Game.Tests.PhysicsGenerationTests;

namespace Game.Tests;

/// <summary>The input-driven controls, AI drivers, engine and damage of the vehicle kit (area 12) whose files joined the build last.</summary>
public class VehicleControlTests : EngineTest
{
    /// <summary>
    /// xUnit creates a new instance for each test, so the static axis and button values in
    /// CrossPlatformInputManager are cleared before every test.
    /// </summary>
    public VehicleControlTests() { CrossPlatformInputManager.Clear(); }

    /// <summary>
    /// Each call makes a fresh input asset, which the tests pass as the inputObject or input field
    /// of a component.
    /// </summary>
    private static CrossPlatformUserInput Player() { return ScriptableObject.CreateInstance<CrossPlatformUserInput>(); }

    /// <summary>
    /// Binds an axis name to a direction and a power; the expected values below treat the axis
    /// value times power as the amount along that direction.
    /// </summary>
    private static ControlInput Axis(string key, Vector3 axis, float power = 1f)
    {
        return new ControlInput().Set("axisKey", key).Set("axis", axis).Set("power", power);
    }

    [Fact]
    public void InputForcePushesInTheBodysOwnFrameOnlyWhileTheGroundGateAllows()
    {
        RigidbodyMovement mover = null;
        Rigidbody body = null;
        StandIn.Build(() =>
        {
            body = new GameObject("Hovercraft").AddComponent<Rigidbody>();
            body.gameObject.AddComponent<RaycastGroundedControl>().Set("checkPoint", body.transform).Set("checkDistance", 1f).Set("layerMask", Default);
            mover = body.gameObject.AddComponent<RigidbodyMovement>().Set("inputObject", Player()).Set("space", Space.Self).Set("forcePosition", body.transform)
                .Set("rotateWhenGrounded", GroundedMode.GROUNDED).Set("controlInput", new[] { Axis("Vertical", Vector3.forward, 10), Axis("Horizontal", Vector3.right, 2) });
        });
        // A 90 degree yaw turns local forward into world +x and local right into world -z, so a
        // force applied in Space.Self shows up on different world axes from its inputs.
        body.transform.rotation = Quaternion.Euler(0, 90, 0);
        // The input resolves from the inputObject asset, and the Rigidbody is the one on the
        // mover's own object.
        Assert.IsType<CrossPlatformUserInput>(mover.Input);
        Assert.Same(body, mover.Rigidbody);
        CrossPlatformInputManager.SetAxis("Vertical", 1);
        CrossPlatformInputManager.SetAxis("Horizontal", 0.5f);
        // Nothing lies under the check point yet, so the grounded gate withholds the force and the
        // body stays still.
        StandIn.Step(3);
        Assert.Equal(Vector3.zero, body.velocity);
        // The ground box comes within the ray's check distance of 1, so the gate now lets input
        // through.
        Box("Ground", new Vector3(0, -0.5f, 0));
        StandIn.Step(3);
        Assert.True(body.velocity.x > 0 && body.velocity.y == 0);
        // Vertical 1 times power 10 along local forward gives 10 on world x; Horizontal 0.5 times
        // power 2 along local right gives 1 on world -z; so x / z = 10 / -1 = -10, and y stays 0.
        Assert.Equal(-10f, body.velocity.x / body.velocity.z, 3);

        RigidbodyMovement loose = null;
        // The input object is a GameObject without an input component, so Input comes out null
        // instead of the Build failing.
        StandIn.Build(() => loose = new GameObject("Loose").AddComponent<RigidbodyMovement>().Set("inputObject", new GameObject("NoInput")));
        Assert.Null(loose.Input);
    }

    [Fact]
    public void HubMoverEasesInWorldSpaceToItsDefaultPlusInputWhileInputIsEnabledOrPlacesItWithoutLerp()
    {
        TransformExactMovement screens = null;
        StandIn.Build(() =>
        {
            var parent = new GameObject("Canvas").transform;
            parent.position = new Vector3(10, 0, 0);
            parent.localScale = new Vector3(2, 2, 2);
            screens = new GameObject("Screens").AddComponent<TransformExactMovement>().Set("inputObject", Player()).Set("lerpMultiplier", 1000f)
                .Set("movementControls", new[] { Axis("Horizontal", Vector3.right, 3) });
            // SetParent with worldPositionStays false keeps the local position at zero, so the
            // world position becomes the parent's x of 10.
            screens.transform.SetParent(parent, false);
        });
        StandIn.Step();
        Assert.Equal(new Vector3(10, 0, 0), screens.transform.position);
        // The new default is a world position: with Horizontal 1 times power 3 the target is 20 +
        // 3 = 23, not scaled by the parent's scale of 2. A lerpMultiplier of 1000 makes one step
        // reach it.
        screens.DefaultPosition = new Vector3(20, 0, 0);
        CrossPlatformInputManager.SetAxis("Horizontal", 1);
        StandIn.Step();
        Assert.Equal(new Vector3(23, 0, 0), screens.transform.position);
        // With input disabled the target is the default alone, so the mover settles back at 20.
        screens.InputEnabled = false;
        StandIn.Step();
        Assert.Equal(new Vector3(20, 0, 0), screens.transform.position);
        // A lerpMultiplier of 1 makes one step cover only part of the way from 20 toward 0, so x
        // lands strictly between the two.
        screens.Set("lerpMultiplier", 1f);
        screens.DefaultPosition = Vector3.zero;
        StandIn.Step();
        Assert.InRange(screens.transform.position.x, 0.1f, 19.9f);
        // With lerpMovement off the mover is placed exactly on its target in one step.
        screens.Set("lerpMovement", false);
        StandIn.Step();
        Assert.Equal(Vector3.zero, screens.transform.position);
    }

    [Fact]
    public void PivotMoverTranslatesInThePivotsFrameFasterFarAwayAndCarriesMomentum()
    {
        TransformMovement orbit = null;
        Transform pivot = null;
        StandIn.Build(() =>
        {
            pivot = new GameObject("Pivot").transform;
            // The pivot's 90 degree yaw makes its right axis point along world -z, so Horizontal
            // input moves the camera along -z.
            pivot.rotation = Quaternion.Euler(0, 90, 0);
            orbit = new GameObject("Camera").AddComponent<TransformMovement>().Set("inputObject", Player()).Set("pivot", pivot)
                .Set("movementControls", new[] { Axis("Horizontal", Vector3.right) }).Set("increaseSensitivityWithDistance", true)
                .Set("carryMomentum", true).Set("drag", 1f);
            // Puts the camera 50 units from the pivot at the origin; PivotDistance reports this,
            // and with increaseSensitivityWithDistance on it scales the move.
            orbit.transform.position = new Vector3(50, 0, 0);
        });
        CrossPlatformInputManager.SetAxis("Horizontal", 1);
        StandIn.Step();
        // One step of full Horizontal input moves the camera 3 units along world -z, and x stays
        // at 50.
        Near(new Vector3(50, 0, -3), orbit.transform.position);
        Assert.Equal(50f, orbit.PivotDistance, 3);
        CrossPlatformInputManager.SetAxis("Horizontal", 0);
        // After input is released, carried momentum with drag 1 moves the camera a further 1.5,
        // half of the last step.
        StandIn.Step();
        Near(new Vector3(50, 0, -4.5f), orbit.transform.position);
        orbit.Set("carryMomentum", false);
        // Turning carryMomentum off drops the leftover momentum, so the camera stays at -4.5.
        StandIn.Step();
        Near(new Vector3(50, 0, -4.5f), orbit.transform.position);
    }

    [Fact]
    public void PlayerInputDrivesBrakesReversesAndTurnsTheArcadeCar()
    {
        ArcadeVehicleController car = null;
        StandIn.Build(() =>
        {
            var go = new GameObject("Car");
            car = go.AddComponent<ArcadeVehicleController>().Set("accelerationPoint", go.transform);
            // ArcadeControls on the same object reads the player input and feeds it to the
            // controller.
            go.AddComponent<ArcadeControls>().Set("input", Player());
        });
        Rigidbody body = car.RigidBody;
        CrossPlatformInputManager.SetAxis("Vertical", 1);
        StandIn.Step(3);
        Assert.True(body.velocity.z > 0);
        // The car already rolls backward at 2; full reverse input makes that speed grow rather
        // than brake it, and Horizontal 1 adds a yaw rate.
        body.velocity = new Vector3(0, 0, -2);
        CrossPlatformInputManager.SetAxis("Vertical", -1);
        CrossPlatformInputManager.SetAxis("Horizontal", 1);
        StandIn.Step(3);
        Assert.True(body.velocity.z < -2);
        Assert.NotEqual(0f, body.angularVelocity.y);
        // With the body stopped and all input at zero, three steps must leave ForwardSpeed at
        // exactly 0.
        body.velocity = body.angularVelocity = Vector3.zero;
        CrossPlatformInputManager.SetAxis("Vertical", 0);
        CrossPlatformInputManager.SetAxis("Horizontal", 0);
        StandIn.Step(3);
        Assert.Equal(0f, car.ForwardSpeed);
        // Reverse input from a standstill must give a negative ForwardSpeed.
        CrossPlatformInputManager.SetAxis("Vertical", -1);
        StandIn.Step(3);
        Assert.True(car.ForwardSpeed < 0, "reverses from a standstill");
    }

    /// <summary>
    /// The linear torque curve maps torque point p to p; a backfire chance of 1 and a delay of 0
    /// make every backfire condition fire on the same call; a null input gives an AI motor.
    /// </summary>
    private static Motor Engine(GameObject car, UnityEngine.Object input)
    {
        return car.AddComponent<Motor>().Set("inputObject", input).Set("torqueCurve", AnimationCurve.Linear(0, 0, 1, 1))
            .Set("backfireListeners", new UnityEngine.Events.UnityEvent()).Set("backfireChance", 1f).Set("backfireDelay", 0f).Set("refillOnAwake", true);
    }

    [Fact]
    public void MotorPowerFollowsTheTorqueCurveBoostsWhileHeldAndBackfiresOnDropsLimiterAndCoasting()
    {
        Motor motor = null, ai = null;
        StandIn.Build(() =>
        {
            motor = Engine(new GameObject("Car"), Player());
            ai = Engine(new GameObject("Rival"), null);
        });
        int backfires = 0;
        ((UnityEngine.Events.UnityEvent)motor.Get("backfireListeners")).AddListener(() => backfires++);
        // Input 1 at torque point 0.5 reads 0.5 off the curve, and the expected 50 means a scale
        // of 100 on it.
        Assert.Equal(50f, motor.CalculatePower(1, 0.5f), 3);
        // Holding Boost drains BoostLevel below MaxBoost and lifts the same call to 75, 1.5 times
        // the unboosted 50.
        CrossPlatformInputManager.SetButtonDown("Boost");
        StandIn.Step(2);
        Assert.True(motor.BoostLevel < motor.MaxBoost);
        Assert.Equal(75f, motor.CalculatePower(1, 0.5f), 3);
        CrossPlatformInputManager.SetButtonUp("Boost");
        StandIn.Step();
        // After release the boost no longer applies: input 0.5 times curve 0.5 times 100 gives 25.
        Assert.Equal(25f, motor.CalculatePower(0.5f, 0.5f), 3);
        // Adding more boost than fits clamps BoostLevel at MaxBoost.
        motor.AddBoost(100);
        Assert.Equal(motor.MaxBoost, motor.BoostLevel);
        Assert.Equal(0, backfires);
        // Each step feeds one condition: point 0.1 falls from the earlier 0.5, point 1 reaches the
        // limiter, and point 0.6 with input 0 coasts; each produces one backfire, for 3 in all.
        foreach (float point in new[] { 0.1f, 1f, 0.6f })
        {
            StandIn.Step();
            motor.CalculatePower(point == 0.6f ? 0 : 1, point);
        }
        Assert.Equal(3, backfires);
        // After ShutDown both Power and any new power calculation read 0.
        motor.ShutDown();
        Assert.True(motor.Power == 0 && motor.CalculatePower(1, 0.5f) == 0);
        // The AI motor has no input to spend boost, so after refillOnAwake it still holds
        // MaxBoost.
        StandIn.Step(2);
        Assert.Equal(ai.MaxBoost, ai.BoostLevel);
    }

    [Fact]
    public void EngineLayersFadeByRpmAndFollowTheMotorsOwnThrottle()
    {
        EngineAudio player = null, rival = null;
        EngineAudio.RPMAudio playerLayer = null;
        StandIn.Build(() =>
        {
            foreach (bool human in new[] { true, false })
            {
                var car = new GameObject(human ? "Car" : "Rival");
                Engine(car, human ? Player() : null);
                // One layer centred at rpm 0.5, with a mono clip of 60 seconds at 44100 Hz.
                var layer = new EngineAudio.RPMAudio { rpm = 0.5f, clip = AudioClip.Create("Idle", 44100 * 60, 1, 44100, false), setting = ScriptableObject.CreateInstance<Zenrovan.Audio.AudioSetting>() };
                EngineAudio audio = car.AddComponent<EngineAudio>().Set("rpmAudios", new[] { layer });
                if (human) (player, playerLayer) = (audio, layer); else rival = audio;
            }
        });
        CrossPlatformInputManager.SetAxis("Vertical", 1);
        // Both the cross-platform axis and the Input axis are set, because the constructor clears
        // only the former; the Input value is reset at the end of the test.
        Input.SetAxis("Vertical", 1);
        player.GetComponent<Motor>().TorquePoint = 0.375f;
        // The rival's torque point sits exactly on the layer's rpm, yet its motor has no input, so
        // its layer must stay silent; this shows the volume follows each motor's own throttle.
        rival.GetComponent<Motor>().TorquePoint = 0.5f;
        StandIn.Step();
        AudioSource source = player.GetComponent<AudioSource>();
        // At torque point 0.375 with full throttle the test expects a volume of the square root of
        // 0.5 and a pitch of 0.9.
        Assert.Equal(Mathf.Sqrt(0.5f), source.volume, 3);
        Assert.Equal(0.9f, source.pitch, 3);
        Assert.Equal(0f, rival.GetComponent<AudioSource>().volume);
        // Setting Playing to false stops the source by the next step.
        player.Playing = false;
        StandIn.Step();
        Assert.False(source.isPlaying);
        // With desiredInput set to 0.5, a throttle of 0.5 matches the layer and gives the same
        // volume as full throttle did before.
        playerLayer.desiredInput = 0.5f;
        CrossPlatformInputManager.SetAxis("Vertical", 0.5f);
        player.Playing = true;
        StandIn.Step();
        Assert.Equal(Mathf.Sqrt(0.5f), source.volume, 3);
        // An inactive layer keeps the source stopped on each following frame, even with Playing
        // true.
        playerLayer.active = false;
        for (int frame = 0; frame < 2; frame++)
        {
            StandIn.Step();
            Assert.False(source.isPlaying);
        }
        // Input is not cleared by the constructor, so the axis is put back to 0 here to keep it
        // from reaching other tests.
        Input.SetAxis("Vertical", 0);
    }

    [Fact]
    public void CrashesOnDamagingGroundHurtByForceAndScrapingWearsInWholePoints()
    {
        var rock = new PhysicMaterial("Rock");
        // Only the ground under the car at x 0 has the rock material listed as damaging; the grass
        // under the car at x 10 has no material set.
        Box("Ground", new Vector3(0, -0.9f, 0)).GetComponent<Collider>().sharedMaterial = rock;
        Box("Grass", new Vector3(10, -0.9f, 0));
        var paint = new Material(Shader.Find("Standard"));
        VehicleHealth car = null, safe = null;
        StandIn.Build(() =>
        {
            foreach (float x in new[] { 0f, 10f })
            {
                GameObject go = Box(x == 0 ? "Car" : "Safe", new Vector3(x, 0, 0), true);
                go.AddComponent<RigidbodyExtension>();
                VehicleHealth health = go.AddComponent<VehicleHealth>().Set("damagingMaterials", new[] { rock }).Set("applyShaderDamage", true)
                    .Set("damageMaterial", paint).Set("collisionStayDamage", 50f).Set("collisionStayDamageMinSpeed", 10f);
                // Both cars fall at 20 units per second, so each hits its ground within the first
                // steps.
                go.GetComponent<Rigidbody>().velocity = new Vector3(0, -20, 0);
                if (x == 0) car = health; else safe = health;
            }
        });
        StandIn.Step(3);
        // The impact on rock leaves the car at 20 health, and with shader damage on the paint's
        // alpha reads 0.8.
        Assert.Equal(20, car.HealthAmount);
        Assert.Equal(0.8f, paint.GetColor("_Color").a, 3);
        // Resting on rock adds stay damage of 50 scaled down to whole points; after ten more steps
        // health has dropped but stays above zero, while the car on grass keeps all 100.
        StandIn.Step(10);
        Assert.InRange(car.HealthAmount, 1, 19);
        Assert.Equal(100, safe.HealthAmount);
    }

    [Fact]
    public void WheelCarSplitsMotorTorqueOverDriveWheelsBrakesWhenInputOpposesMotionAndSteers()
    {
        VehicleController car = null;
        WheelCollider left = null, right = null;
        StandIn.Build(() =>
        {
            var go = new GameObject("Car");
            var gear = new Gearbox.Gear { name = "1", maxSpeed = 20 };
            // An automatic gearbox with a single forward gear capped at a speed of 20, plus
            // neutral and reverse gears.
            go.AddComponent<Gearbox>().Set("automatic", true).Set("forwardGears", new[] { gear }).Set("neutralGear", new Gearbox.Gear { name = "N" })
                .Set("reverseGear", new Gearbox.Gear { name = "R" }).Set("onGearChanged", new UnityEngine.Events.UnityEvent());
            // A constant curve of 1 gives full torque at any point, and a backfire chance of 0
            // keeps the motor quiet.
            Engine(go, null).Set("torqueCurve", AnimationCurve.Constant(0, 1, 1)).Set("backfireChance", 0f);
            left = new GameObject("Left").AddComponent<WheelCollider>();
            right = new GameObject("Right").AddComponent<WheelCollider>();
            // BrakeWheel is a non-public nested type, so reflection builds a one-element array of
            // it holding the left wheel, used for both the brakes and the handbrake.
            Type brakeType = typeof(VehicleController).GetNestedType("BrakeWheel", System.Reflection.BindingFlags.NonPublic);
            Array brakes = Array.CreateInstance(brakeType, 1);
            brakes.SetValue(Activator.CreateInstance(brakeType).Set("wheelCollider", left), 0);
            car = go.AddComponent<VehicleController>().Set("driveWheels", new[] { left, right }).Set("steerWheels", new[] { right }).Set("brakingWheels", brakes)
                .Set("handbrakeWheels", brakes);
        });
        StandIn.Step(2);
        // Full input splits the motor's 100 evenly over the two drive wheels, 50 each, with no
        // brake.
        car.AutoInput(1);
        Assert.True(left.motorTorque == 50 && right.motorTorque == 50 && left.brakeTorque == 0);
        car.RigidBody.velocity = new Vector3(0, 0, 5);
        StandIn.Step();
        // Input of -0.5 against forward motion of 5 cuts the motor torque and brakes instead: 0.5
        // times a full brake of 1000 gives 500.
        car.AutoInput(-0.5f);
        Assert.True(left.motorTorque == 0 && left.brakeTorque == 500);
        // Steer -0.5 turns only the steer wheel, to -15 degrees, so full lock is 30; a full
        // handbrake puts 1000 on the left wheel.
        car.Steer(-0.5f);
        car.Handbrake(1);
        Assert.True(right.steerAngle == -15 && left.brakeTorque == 1000);
    }

    [Fact]
    public void MouseDragAndAxisButtonsPushAndTurnTheBodyInvertedWithRollKept()
    {
        RigidbodyMouseMovement mover = null;
        RigidbodyMouseRotation turner = null;
        // The mouse is set to the origin before Build, so the components start from a known
        // position.
        Input.SetMousePosition(Vector3.zero);
        StandIn.Build(() =>
        {
            mover = new GameObject("Drone").AddComponent<RigidbodyMouseMovement>().Set("inputObject", Player());
            turner = new GameObject("Ship").AddComponent<RigidbodyMouseRotation>().Set("inputObject", Player());
        });
        Rigidbody moved = mover.Rigidbody, turned = turner.Rigidbody;
        // Moving the mouse without Fire1 held moves and turns nothing.
        Input.SetMousePosition(new Vector3(10, 5, 0));
        StandIn.Step();
        Assert.Equal(Vector3.zero, moved.velocity + turned.angularVelocity);
        // The step with Fire1 pressed fixes where the drag starts, at (10, 5).
        CrossPlatformInputManager.SetButtonDown("Fire1");
        StandIn.Step();
        Input.SetMousePosition(new Vector3(20, 10, 0));
        StandIn.Step();
        // A drag of (10, 5) gives a velocity of -0.02 times it, (-0.2, -0.1); the turner swaps the
        // axes, so x drag turns about y (-0.2) and y drag turns about x (-0.1), both inverted.
        Near(new Vector3(-0.2f, -0.1f, 0), moved.velocity);
        Near(new Vector3(-0.1f, -0.2f, 0), turned.angularVelocity);
        CrossPlatformInputManager.SetButtonUp("Fire1");
        moved.velocity = turned.angularVelocity = Vector3.zero;
        // Each name is pressed as a button and also given an axis value of 1.
        foreach (string button in new[] { "Horizontal", "Roll" })
        {
            CrossPlatformInputManager.SetButtonDown(button);
            CrossPlatformInputManager.SetAxis(button, 1);
        }
        StandIn.Step();
        // Horizontal pushes the drone toward -x only, and the ship gets a negative roll on z while
        // keeping a positive yaw on y.
        Assert.True(moved.velocity.x < 0 && moved.velocity.y == 0);
        Assert.True(turned.angularVelocity.z < 0 && turned.angularVelocity.y > 0);
    }

    /// <summary>
    /// Records the last value the AI passed to each control; accelerate and brake start at -9 so a
    /// missed call stays visible.
    /// </summary>
    private class Driven : MonoBehaviour, IDriverControllable
    {
        public float accelerate = -9, brake = -9, steer;
        public void Accelerate(float input) { accelerate = input; }
        public void Brake(float input) { brake = input; }
        public void Steer(float input) { steer = input; }
    }

    [Fact]
    public void AiDriverSteersTowardItsWaypointAndAcceleratesOrBrakesTowardTheStylesSpeed()
    {
        Zenrovan.Vehicle.AIDriver ai = null;
        var waypoint = new GameObject("Waypoint").transform;
        waypoint.position = new Vector3(20, 0, 20);
        StandIn.Build(() =>
        {
            var car = new GameObject("Rival");
            car.AddComponent<Driven>();
            ai = car.AddComponent<Zenrovan.Vehicle.AIDriver>().Set("maxSpeed", 10f);
        });
        Driven controls = ai.GetComponent<Driven>();
        StandIn.Step(2);
        // With no waypoint the AI holds a full brake.
        Assert.Equal(1f, controls.brake);
        ai.TargetWaypoint = waypoint;
        StandIn.Step(2);
        // With a waypoint but the default style, the brake stays at 1.
        Assert.Equal(1f, controls.brake);
        ai.SetDrivingStyle(Zenrovan.Vehicle.AIDriver.DrivingStyle.NeverBrake);
        StandIn.Step(2);
        // NeverBrake releases the brake, steers right toward the waypoint at (20, 0, 20), and
        // gives partial throttle between 0.35 and 0.4.
        Assert.True(controls.steer > 0 && controls.brake == 0);
        Assert.InRange(controls.accelerate, 0.35f, 0.4f);
        // Thirty forward is three times maxSpeed 10, so throttle drops to 0 and brake goes below
        // -0.85.
        ai.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 30);
        StandIn.Step(2);
        Assert.True(controls.accelerate == 0 && controls.brake < -0.85f);
        // With steering disabled the AI no longer writes steer, so the value zeroed by hand stays
        // at 0.
        ai.SteeringEnabled = false;
        controls.steer = 0;
        StandIn.Step(2);
        Assert.Equal(0f, controls.steer);
    }

    [Fact]
    public void ArcadeAiDrivesWithMotorPowerAndPursuesATargetWithoutAWaypoint()
    {
        AIDriverAdvanced ai = null;
        RigidbodyExtension prey = null;
        StandIn.Build(() =>
        {
            var car = new GameObject("Rival");
            car.AddComponent<ArcadeVehicleController>().Set("accelerationPoint", car.transform);
            Engine(car, null).Set("torqueCurve", AnimationCurve.Constant(0, 1, 1)).Set("backfireChance", 0f);
            ai = car.AddComponent<AIDriverAdvanced>().Set("maxSpeed", 10f);
            prey = new GameObject("Prey").AddComponent<RigidbodyExtension>();
            prey.transform.position = new Vector3(-30, 0, 30);
        });
        Rigidbody body = ai.GetComponent<Rigidbody>();
        // A waypoint straight ahead at z 50 with NeverBrake drives the car forward through the
        // motor.
        ai.TargetWaypoint = new GameObject("Ahead").transform;
        ai.TargetWaypoint.position = new Vector3(0, 0, 50);
        ai.SetDrivingStyle(Zenrovan.Vehicle.AIDriver.DrivingStyle.NeverBrake);
        StandIn.Step(5);
        Assert.True(body.velocity.z > 0);
        ai.TargetWaypoint = null;
        // With no waypoint the AI pursues the prey at (-30, 0, 30), ahead and to the left, so
        // every style must produce a negative yaw rate; angular velocity is zeroed first so each
        // style starts from rest.
        ai.PursueTarget = prey;
        foreach (var style in new[] { Zenrovan.Vehicle.AIDriver.DrivingStyle.Pursue, Zenrovan.Vehicle.AIDriver.DrivingStyle.Attack,
            Zenrovan.Vehicle.AIDriver.DrivingStyle.Cruise, Zenrovan.Vehicle.AIDriver.DrivingStyle.TargetDistance })
        {
            ai.SetDrivingStyle(style);
            body.angularVelocity = Vector3.zero;
            StandIn.Step(2);
            Assert.True(body.angularVelocity.y < 0, style + " turns toward the prey");
        }
        ai.PursueTarget = null;
        // The prey's transform used as a plain waypoint also turns the car left.
        ai.TargetWaypoint = prey.transform;
        StandIn.Step(2);
        Assert.True(body.angularVelocity.y < 0);
    }

    [Fact]
    public void DriftSteeringWaitsAtFullLockUntilInputThenSteersByAngleAndScalesSlideEffects()
    {
        Zenrovan.Control.Arcade.ArcadeSteering kart = null;
        ParticleSystem sparks = null;
        StandIn.Build(() =>
        {
            var go = new GameObject("Kart");
            go.AddComponent<Rigidbody>();
            sparks = new GameObject("Sparks").AddComponent<ParticleSystem>();
            // The effect multiplier is expected to scale this base rate of 100 by the slide
            // amount.
            sparks.SetEmissionRate(100);
            var effect = new Zenrovan.Control.Arcade.ArcadeSteering.ParticleEffectMultiplier { system = sparks };
            kart = go.AddComponent<Zenrovan.Control.Arcade.ArcadeSteering>().Set("inputObject", Player()).Set("slideSound", go.AddComponent<AudioSource>())
                .Set("leftSlideEffects", new[] { effect });
        });
        StandIn.Step(40);
        // With no mode set, forty steps leave the kart waiting at full lock of 90 degrees.
        Assert.Equal(90f, kart.SteerAngle);
        // In mode 1, Horizontal 0.5 gives a steer angle of 45 and the body's yaw follows to 45
        // degrees.
        kart.SetMode(1);
        CrossPlatformInputManager.SetAxis("Horizontal", 0.5f);
        kart.Rigidbody.velocity = new Vector3(0, 0, 20);
        StandIn.Step(2);
        Assert.Equal(45f, kart.SteerAngle);
        Assert.Equal(45f, kart.transform.eulerAngles.y, 2);
        Assert.True(kart.SlideValue > 0 && kart.CruiseValue == 1);
        // The left slide effect's rate is 0.5 times SlideValue times the base 100, and the slide
        // sound's volume equals SlideValue.
        Assert.Equal(0.5f * kart.SlideValue * 100, sparks.emission.rateOverTime.constantMax, 2);
        Assert.Equal(kart.SlideValue, kart.GetComponent<AudioSource>().volume, 4);
    }

    [Fact]
    public void ReturnToLastCheckpointStopsTheKartAtTheRaceContextsTransform()
    {
        Zenrovan.Control.Arcade.ArcadeSteering kart = null;
        var race = ScriptableObject.CreateInstance<Zenrovan.Context.ContextManager>();
        var checkpoint = new GameObject("Checkpoint").transform;
        checkpoint.position = new Vector3(5, 0, 7);
        // The context manager holds the checkpoint transform that ReturnToLastCheckpoint reads
        // through raceContext.
        race.Set(checkpoint);
        StandIn.Build(() =>
        {
            var go = new GameObject("Kart");
            go.AddComponent<Rigidbody>();
            kart = go.AddComponent<Zenrovan.Control.Arcade.ArcadeSteering>().Set("inputObject", Player()).Set("raceContext", race);
        });
        kart.SetMode(1);
        CrossPlatformInputManager.SetAxis("Horizontal", 0.5f);
        kart.Rigidbody.velocity = new Vector3(0, 0, 20);
        StandIn.Step(2);
        Assert.Equal(45f, kart.SteerAngle);
        // Returning moves the kart onto the checkpoint, clears its velocity and resets the steer
        // angle to full lock of 90.
        kart.ReturnToLastCheckpoint();
        Assert.Equal(checkpoint.position, kart.transform.position);
        Assert.True(kart.Rigidbody.velocity == Vector3.zero && kart.SteerAngle == 90f);
    }

    [Fact]
    public void AiDriversTouchingAnotherAiSteerAwayFromItAndHalveSpeedWhenItIsAhead()
    {
        var cars = new Component[4];
        StandIn.Build(() =>
        {
            for (int i = 0; i < 4; i++)
            {
                // Cars 0 and 1 sit at (0, 0, 0) and (0.5, 0, 0.8), touching, with car 1 ahead;
                // cars 2 and 3 repeat this layout 20 units along x.
                GameObject car = Box("Rival" + i, new Vector3(i % 2 * 0.5f + i / 2 * 20, 0, i % 2 * 0.8f));
                Zenrovan.Vehicle.AIDriver ai;
                if (i < 2)
                {
                    cars[i] = car.AddComponent<Driven>();
                    ai = car.AddComponent<Zenrovan.Vehicle.AIDriver>();
                }
                else
                {
                    car.AddComponent<ArcadeVehicleController>().Set("accelerationPoint", car.transform);
                    Engine(car, null).Set("torqueCurve", AnimationCurve.Constant(0, 1, 1)).Set("backfireChance", 0f);
                    cars[i] = ai = car.AddComponent<AIDriverAdvanced>();
                }
                // Wander is turned off so throttle is exact; cars 0 and 1 aim at (0, 0, 50), cars
                // 2 and 3 at (20, 0, 50).
                ai.Set("maxSpeed", 10f).Set("accelWanderAmount", 0f).TargetWaypoint = new GameObject("Waypoint" + i).transform;
                ai.TargetWaypoint.position = new Vector3(i / 2 * 20, 0, 50);
                ai.SetDrivingStyle(Zenrovan.Vehicle.AIDriver.DrivingStyle.NeverBrake);
            }
        });
        StandIn.Step(30);
        Driven behind = (Driven)cars[0], ahead = (Driven)cars[1];
        // Each car aims 3 units aside, away from the other: car 0 aims at x -3 over 50 ahead, and
        // car 1 aims from x 0.5 at x 3, an offset of 2.5 over 49.2; steer is that angle in degrees
        // times 0.05.
        Assert.Equal(Mathf.Atan2(-3, 50) * Mathf.Rad2Deg * 0.05f, behind.steer, 4);
        Assert.Equal(Mathf.Atan2(2.5f, 49.2f) * Mathf.Rad2Deg * 0.05f, ahead.steer, 4);
        // The car behind gets 0.2, half of the 0.4 of the car ahead of it.
        Assert.Equal(0.2f, behind.accelerate, 4);
        Assert.Equal(0.4f, ahead.accelerate, 4);
        Rigidbody slowed = cars[2].GetComponent<Rigidbody>(), leader = cars[3].GetComponent<Rigidbody>();
        // In the arcade pair the car behind turns left and the leader turns right, and the car
        // behind moves at less than 0.6 times the leader's speed.
        Assert.True(slowed.angularVelocity.y < 0 && leader.angularVelocity.y > 0, slowed.angularVelocity + " / " + leader.angularVelocity);
        Assert.True(slowed.velocity.magnitude < leader.velocity.magnitude * 0.6f, slowed.velocity + " / " + leader.velocity);
    }
}
