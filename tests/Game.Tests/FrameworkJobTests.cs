using System.Collections.Generic;
using Host;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;
using Zenrovan;
using Zenrovan.Behavioural;
using Zenrovan.FauxPhysics;
using Zenrovan.Generation;
using Zenrovan.Generation.Building;
using Zenrovan.Generation.Demolition;
using Zenrovan.Serialization;
using Zenrovan.UserInput;
using static Game.Tests.PhysicsGenerationTests;
using static Game.Tests.Wiring;

namespace Game.Tests;

/// <summary>The framework components of areas 11 and 13 whose files joined the build last, built as a scene holds them.</summary>
public class FrameworkJobTests : EngineTest
{
    private static CollapsableObject Breakable(string name, float chance, float threshold, out Transform[] parts)
    {
        GameObject wall = Box(name, Vector3.zero, true);
        parts = new Transform[3];
        for (int i = 0; i < parts.Length; i++)
        {
            parts[i] = new GameObject("Brick" + i).AddComponent<CollapsablePart>().transform;
            parts[i].SetParent(wall.transform, false);
        }
        return wall.AddComponent<CollapsableObject>().Set("breakageChance", chance).Set("collapseForceThreshold", threshold);
    }

    [Fact]
    public void HardHitsBreakPartsOffByChanceAndCollapseAllTakesTheRest()
    {
        Box("Ground", new Vector3(0, -0.9f, 0));
        CollapsableObject weak = null, sure = null, firm = null;
        Transform[] weakParts = null, sureParts = null, firmParts = null;
        StandIn.Build(() =>
        {
            sure = Breakable("Sure", 1f, 100f, out sureParts);
            weak = Breakable("Weak", 0f, 100f, out weakParts);
            firm = Breakable("Firm", 1f, 5000f, out firmParts);
        });
        foreach (CollapsableObject wall in new[] { sure, weak, firm }) wall.GetComponent<Rigidbody>().velocity = new Vector3(0, -20, 0);
        StandIn.Step(3);
        Assert.All(sureParts, part => Assert.Null(part.parent));
        Assert.All(weakParts, part => Assert.Same(weak.transform, part.parent));
        Assert.All(firmParts, part => Assert.Same(firm.transform, part.parent));
        weak.CollapseAll();
        Assert.All(weakParts, part => Assert.Null(part.parent));
    }

    [Fact]
    public void RailBodyDrivesToItsSpeedSteersToTheTargetAndCancelsSideSlip()
    {
        RailMovement cart = null;
        var target = new GameObject("Target").transform;
        target.position = new Vector3(10, 0, 0);
        StandIn.Build(() =>
        {
            var go = new GameObject("Cart");
            cart = go.AddComponent<RailMovement>().Set("autoAccelerate", true).Set("accelerationPoint", go.transform).Set("accelerationPower", 500f)
                .Set("autoSteer", true).Set("steerStiffness", 0f).Set("desiredSpeed", 5.5f);
        });
        Rigidbody body = cart.GetComponent<Rigidbody>();
        body.velocity = new Vector3(0, 0, 5);
        StandIn.Step();
        Assert.Equal(Vector3.zero, body.angularVelocity);
        cart.SetTarget(target);
        body.velocity = new Vector3(1, 0, 5);
        StandIn.StepUntil(() => body.velocity.z >= 5.5f, 100);
        Assert.Equal(0f, body.velocity.x, 3);
        float spin = body.angularVelocity.y;
        Assert.True(spin > 0.5f, "weak steering: " + spin);
        float speed = body.velocity.z;
        StandIn.Step(3);
        Assert.Equal(speed, body.velocity.z, 4);

        target.position = new Vector3(-10, 0, -10);
        body.angularVelocity = Vector3.zero;
        StandIn.Step();
        Assert.True(body.angularVelocity.y < 0f);
        cart.Set("autoDirectionalTargeting", true);
        body.angularVelocity = Vector3.zero;
        StandIn.Step();
        Assert.True(body.angularVelocity.y > 0f, "reverse targeting turns the back toward the target: " + body.angularVelocity.y);
        cart.SetFalseTarget();
        body.angularVelocity = Vector3.zero;
        StandIn.Step();
        Assert.Equal(0f, body.angularVelocity.y, 4);
    }

    [Fact]
    public void DraggedPieceSnapsToTheNodeUnderThePointerAndStaysThereOnRelease()
    {
        CrossPlatformInputManager.Clear();
        Node slot = null;
        NodeDragable piece = null;
        StandIn.Build(() =>
        {
            new GameObject("Cameras").AddComponent<CameraManager>();
            new GameObject("Camera").AddComponent<CameraExtension>().transform.position = new Vector3(0, 0, -10);
            slot = Box("Slot", new Vector3(0, 0, 0), trigger: true).AddComponent<Node>();
            slot.gameObject.layer = 8;
            slot.data = Asset<NodeData>("Socket");
            piece = new GameObject("Piece").AddComponent<NodeDragable>().Set("inputObject", ScriptableObject.CreateInstance<CrossPlatformUserInput>())
                .Set("nodeLayerMask", (LayerMask)(1 << 8));
            piece.transform.position = new Vector3(3, 0, 0);
        });
        NodeTraveller traveller = piece.GetComponent<NodeTraveller>();
        Input.SetMousePosition(new Vector3(Screen.width / 2f, Screen.height / 2f, 0));
        CrossPlatformInputManager.SetButtonDown("Fire1");
        piece.ForceSelect();
        StandIn.Step();
        Assert.Same(slot, traveller.ConnectedNode);
        Input.SetMousePosition(new Vector3(10, 10, 0));
        StandIn.Step();
        Assert.Null(traveller.ConnectedNode);
        Input.SetMousePosition(new Vector3(Screen.width / 2f, Screen.height / 2f, 0));
        StandIn.Step();
        piece.ForceDeselect();
        StandIn.Step();
        Assert.True(traveller.ConnectedNode == slot && !piece.Selected);
        piece.ForceSelect();
        Assert.Null(traveller.ConnectedNode);
    }
}
