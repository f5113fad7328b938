/*
 * Builds framework components inside StandIn.Build the way a scene would hold them, drives them
 * with StandIn.Step and checks transforms, rigidbodies, meshes, particles and logs. Set writes a
 * named field and returns the component, so calls chain and each fixture is configured before the
 * build finishes. Breakable and Building make the wall and fracture fixtures that several tests
 * share. Within each test, every assert depends on the state left by the steps before it, so their
 * order matters.
 */
using System.Collections.Generic;
using Host;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;
using Zenrovan;
using Zenrovan.Behavioural;
using Zenrovan.Collections.InventorySystem;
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
    /// <summary>
    /// Makes a box wall with three CollapsablePart children and a CollapsableObject that has the
    /// given breakage chance and collapse force threshold. The bricks are handed back through parts
    /// so that callers can check their parents.
    /// </summary>
    private static CollapsableObject Breakable(string name, float chance, float threshold, out Transform[] parts)
    {
        GameObject wall = Box(name, Vector3.zero, true);
        parts = new Transform[3];
        for (int i = 0; i < parts.Length; i++)
        {
            parts[i] = new GameObject("Brick" + i).AddComponent<CollapsablePart>().transform;
            // Passing false keeps each brick's identity local transform, so every brick sits at
            // the wall's own origin.
            parts[i].SetParent(wall.transform, false);
        }
        return wall.AddComponent<CollapsableObject>().Set("breakageChance", chance).Set("collapseForceThreshold", threshold);
    }

    [Fact]
    public void HardHitsBreakPartsOffByChanceAndCollapseAllTakesTheRest()
    {
        // The floor lies below the walls, so their downward velocity ends in a hit.
        Box("Ground", new Vector3(0, -0.9f, 0));
        CollapsableObject weak = null, sure = null, firm = null;
        Transform[] weakParts = null, sureParts = null, firmParts = null;
        StandIn.Build(() =>
        {
            // Sure breaks every part on a hard hit (chance 1, threshold 100). Weak breaks none
            // (chance 0). Firm has chance 1, but its 5000 threshold is not reached by a fall at 20
            // units per second.
            sure = Breakable("Sure", 1f, 100f, out sureParts);
            weak = Breakable("Weak", 0f, 100f, out weakParts);
            firm = Breakable("Firm", 1f, 5000f, out firmParts);
        });
        foreach (CollapsableObject wall in new[] { sure, weak, firm }) wall.GetComponent<Rigidbody>().velocity = new Vector3(0, -20, 0);
        StandIn.Step(3);
        // A part that breaks off is unparented from its wall.
        Assert.All(sureParts, part => Assert.Null(part.parent));
        Assert.All(weakParts, part => Assert.Same(weak.transform, part.parent));
        Assert.All(firmParts, part => Assert.Same(firm.transform, part.parent));
        // CollapseAll detaches the parts that chance 0 kept, without any hit.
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
            // The cart pushes at its own transform with power 500 toward a speed of 5.5, and
            // steers with zero stiffness.
            cart = go.AddComponent<RailMovement>().Set("autoAccelerate", true).Set("accelerationPoint", go.transform).Set("accelerationPower", 500f)
                .Set("autoSteer", true).Set("steerStiffness", 0f).Set("desiredSpeed", 5.5f);
        });
        Rigidbody body = cart.GetComponent<Rigidbody>();
        body.velocity = new Vector3(0, 0, 5);
        StandIn.Step();
        // With no target set, no steering torque is applied.
        Assert.Equal(Vector3.zero, body.angularVelocity);
        cart.SetTarget(target);
        // One unit of sideways speed is added so that the steps can show side slip being
        // cancelled.
        body.velocity = new Vector3(1, 0, 5);
        // Steps until the forward speed reaches the desired 5.5, giving up after 100 steps.
        StandIn.StepUntil(() => body.velocity.z >= 5.5f, 100);
        Assert.Equal(0f, body.velocity.x, 3);
        // The target lies at +x, and positive spin about y turns the +z heading toward it. A spin
        // above 0.5 shows that the turn is not marginal.
        float spin = body.angularVelocity.y;
        Assert.True(spin > 0.5f, "weak steering: " + spin);
        float speed = body.velocity.z;
        // Once the cart is at the desired speed, driving stops adding speed, so three more steps
        // leave z unchanged to four places.
        StandIn.Step(3);
        Assert.Equal(speed, body.velocity.z, 4);

        // The target is now behind and to the left. From the +z heading, the direction (-1, -1) is
        // reached by the shorter turn through -x, so the spin is negative.
        target.position = new Vector3(-10, 0, -10);
        // Zeroing the spin before each step leaves only that step's steering in angularVelocity.
        body.angularVelocity = Vector3.zero;
        StandIn.Step();
        Assert.True(body.angularVelocity.y < 0f);
        // With autoDirectionalTargeting, the back (facing -z) is turned toward the target instead,
        // which needs positive spin.
        cart.Set("autoDirectionalTargeting", true);
        body.angularVelocity = Vector3.zero;
        StandIn.Step();
        Assert.True(body.angularVelocity.y > 0f, "reverse targeting turns the back toward the target: " + body.angularVelocity.y);
        // A false target leaves nothing to steer toward, so the spin stays zero.
        cart.SetFalseTarget();
        body.angularVelocity = Vector3.zero;
        StandIn.Step();
        Assert.Equal(0f, body.angularVelocity.y, 4);
    }

    [Fact]
    public void DraggedPieceSnapsToTheNodeUnderThePointerAndStaysThereOnRelease()
    {
        // Clears any button state held by the static input manager before this test sets its own.
        CrossPlatformInputManager.Clear();
        Node slot = null;
        NodeDragable piece = null;
        StandIn.Build(() =>
        {
            new GameObject("Cameras").AddComponent<CameraManager>();
            // The camera sits 10 units back on -z, so the ray through the screen centre passes
            // through the origin, where the slot stands.
            new GameObject("Camera").AddComponent<CameraExtension>().transform.position = new Vector3(0, 0, -10);
            slot = Box("Slot", new Vector3(0, 0, 0), trigger: true).AddComponent<Node>();
            // Layer 8 matches nodeLayerMask 1 << 8, which is the layer the piece searches for
            // nodes.
            slot.gameObject.layer = 8;
            slot.data = Asset<NodeData>("Socket");
            piece = new GameObject("Piece").AddComponent<NodeDragable>().Set("inputObject", ScriptableObject.CreateInstance<CrossPlatformUserInput>())
                .Set("nodeLayerMask", (LayerMask)(1 << 8));
            piece.transform.position = new Vector3(3, 0, 0);
        });
        NodeTraveller traveller = piece.GetComponent<NodeTraveller>();
        Input.SetMousePosition(new Vector3(Screen.width / 2f, Screen.height / 2f, 0));
        CrossPlatformInputManager.SetButtonDown("Fire1");
        // Selecting with Fire1 down and the pointer over the slot snaps the piece there, 3 units
        // from where it started, on the next step.
        piece.ForceSelect();
        StandIn.Step();
        Assert.Same(slot, traveller.ConnectedNode);
        // Moving the pointer to a corner, away from the slot, disconnects the piece while it is
        // still dragged.
        Input.SetMousePosition(new Vector3(10, 10, 0));
        StandIn.Step();
        Assert.Null(traveller.ConnectedNode);
        Input.SetMousePosition(new Vector3(Screen.width / 2f, Screen.height / 2f, 0));
        StandIn.Step();
        // Releasing over the slot keeps the connection and clears the selection.
        piece.ForceDeselect();
        StandIn.Step();
        Assert.True(traveller.ConnectedNode == slot && !piece.Selected);
        // Selecting again drops the connection at once, before any step.
        piece.ForceSelect();
        Assert.Null(traveller.ConnectedNode);
    }

    /// <summary>A building of two one-triangle chunks 1 apart whose nearest vertices lie 0.005 apart, baked as in the editor.</summary>
    private static FractureMesh Building(string name, float threshold, bool particles, Quaternion chunkRotation)
    {
        var go = new GameObject(name);
        var chunk = new GameObject("Chunk");
        // The template is kept inactive so that its ChunkInitializer does not run. It serves as
        // the prototype behind the Poolable given to chunkPoolable.
        chunk.SetActive(false);
        chunk.AddComponent<ChunkInitializer>().Set("aliveTime", 5f).Set("debrisDropRate", 0f);
        chunk.AddComponent<MeshCollider>();
        var data = ScriptableObject.CreateInstance<RigidbodyData>();
        // Mass 10 is for the whole building; the fracture test shows each of the two chunks
        // getting 5.
        data.data.mass = 10;
        FractureMesh building = go.AddComponent<FractureMesh>().Set("connectionThreshold", threshold).Set("chunkPoolable", chunk.AddComponent<Poolable>())
            .Set("rigidbodyData", data).Set("healthObject", go.AddComponent<Health>());
        // In particle mode, broken chunks are shown through the ParticlesMeshRenderer's system,
        // which must not start playing by itself.
        if (particles)
        {
            var effects = new GameObject("Debris");
            effects.AddComponent<ParticleSystem>().Set("m_PlayOnAwake", false);
            effects.AddComponent<ParticleSystemRenderer>();
            building.Set("renderMode", MeshChunk.RenderMode.PARTICLE).Set("particleRenderer", effects.AddComponent<Zenrovan.Particles.ParticlesMeshRenderer>());
        }
        // Each triangle spans x from -0.5 to 0.5 around its piece. So the first piece's right
        // vertex is at 0, the second piece's left vertex is at -0.005, and the two centres lie
        // 0.995 apart.
        foreach (float x in new[] { -0.5f, 0.495f })
        {
            var piece = new GameObject("Piece").AddComponent<MeshFilter>();
            piece.transform.SetParent(go.transform, false);
            piece.transform.localPosition = new Vector3(x, 0, 0);
            piece.transform.localRotation = chunkRotation;
            piece.sharedMesh = new Mesh { vertices = new[] { new Vector3(0.5f, 0, 0), new Vector3(-0.5f, 0, 0), new Vector3(0, 1, 0) }, triangles = new[] { 0, 1, 2 },
                normals = new[] { Vector3.up, Vector3.up, Vector3.up }, uv = new Vector2[3] };
            piece.sharedMesh.RecalculateBounds();
        }
        // Baking turns the child pieces into chunks, joined into one mesh on the building, as the
        // next test checks.
        building.BakeChunks();
        return building;
    }

    [Fact]
    public void HardForceFracturesTheBuildingIntoPooledChunksFlyingOutward()
    {
        FractureMesh building = null;
        // Threshold 2 and no particles, so fracturing spawns pooled chunk objects.
        StandIn.Build(() => building = Building("Tower", 2f, false, Quaternion.identity));
        var counts = new List<int>();
        // onFracture reports how many chunks each fracture released.
        building.onFracture += counts.Add;
        StandIn.Step();
        // A 150 upward force at the origin releases both chunks in a single fracture.
        building.ApplyForce(Vector3.zero, new Vector3(0, 150, 0));
        Assert.Equal(new[] { 2 }, counts);
        ChunkInitializer[] chunks = Object.FindObjectsOfType<ChunkInitializer>();
        Assert.Equal(2, chunks.Length);
        // Mass 10 split over two chunks gives 5 each.
        Assert.All(chunks, chunk => Assert.Equal(5f, chunk.Rigidbody.mass, 3));
        // The chunk centred at -0.5 is pushed away from the force point, toward -x.
        Assert.Contains(chunks, chunk => chunk.Rigidbody.velocity.x < 0);
        StandIn.Step();
        // The emptied building destroys itself, so Unity's null check reads false after the step.
        Assert.False(building);
    }

    [Fact]
    public void BakedChunksJoinIntoOneMeshAndBreakByTorqueAgainstHealthScaledStrength()
    {
        FractureMesh building = null, loose = null, hall = null;
        StandIn.Build(() =>
        {
            // Tower's pieces are turned 90 degrees about x, and the building itself is then turned
            // 90 degrees about y, so that a released chunk's orientation can be checked.
            building = Building("Tower", 2f, false, Quaternion.Euler(90, 0, 0));
            loose = Building("Shed", 0.1f, true, Quaternion.identity);
            hall = Building("Hall", 2f, false, Quaternion.identity);
        });
        building.transform.rotation = Quaternion.Euler(0, 90, 0);
        StandIn.Step();
        Mesh mesh = building.GetComponent<MeshFilter>().sharedMesh;
        // Two chunks of three vertices each give indices 0 to 5, in order.
        Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, mesh.triangles);
        // Vertex 0 of the first chunk and vertex 4 (the second vertex of the second chunk) come
        // out at the same position, although they were 0.005 apart in the pieces.
        Assert.Equal(mesh.vertices[0], mesh.vertices[4]);
        // A 0.1 radius around (0.5, 0, 0) reaches only the chunk whose piece sits at 0.495.
        Assert.Equal(new[] { building.GetChunk(1) }, building.FindChunks(new Vector3(0.5f, 0, 0), 0.1f));
        // The 0.995 gap between centres reads as 1 at one decimal place.
        Assert.Equal(1f, building.FindConnections(building.GetChunk(0))[0].distance, 1);

        // Neither a 60 upward nor a 1000 sideways force at the origin breaks the full-health
        // Tower, although 150 upward broke the same fixture in the previous test.
        building.ApplyForce(Vector3.zero, new Vector3(0, 60, 0));
        building.ApplyForce(Vector3.zero, new Vector3(1000, 0, 0));
        Assert.Empty(Object.FindObjectsOfType<ChunkInitializer>());
        building.gameObject.SetActive(false);
        building.gameObject.SetActive(true);
        // SeperateRandom releases one chunk. After the step, the mesh holds only the other chunk,
        // renumbered from vertex 0, with 3 vertices.
        building.SeperateRandom();
        StandIn.Step();
        Assert.Equal(0, building.GetChunk(0).vertexIndex);
        Assert.Equal(3, building.GetComponent<MeshFilter>().sharedMesh.vertexCount);
        // The released chunk keeps its world orientation, which is the building's y turn combined
        // with the piece's x turn, to within 0.1 degrees.
        Quaternion knocked = Object.FindObjectsOfType<ChunkInitializer>()[0].transform.rotation;
        Assert.True(Quaternion.Angle(Quaternion.Euler(0, 90, 0) * Quaternion.Euler(90, 0, 0), knocked) < 0.1f, knocked.eulerAngles.ToString());
        // A force of 1 now breaks the last chunk, giving 2 chunk objects in all.
        building.ApplyForce(Vector3.zero, Vector3.up);
        Assert.Equal(2, Object.FindObjectsOfType<ChunkInitializer>().Length);
        // Hurting Hall by 50 lowers its strength. The 60 upward force that left the full-health
        // Tower whole now breaks Hall, adding 2 chunks for a total of 4.
        hall.GetComponent<Health>().Hurt(50);
        hall.ApplyForce(Vector3.zero, new Vector3(0, 60, 0));
        Assert.Equal(4, Object.FindObjectsOfType<ChunkInitializer>().Length);

        // With threshold 0.1, a force of 1 breaks Shed, and in particle mode each of its two
        // chunks becomes one particle.
        loose.ApplyForce(Vector3.zero, Vector3.up);
        Assert.Equal(2, Object.FindObjectOfType<Zenrovan.Particles.ParticlesMeshRenderer>().GetComponent<ParticleSystem>().particleCount);
    }

    [Fact]
    public void EmptiedParticleSystemRemovesItselfThenItsObjectAfterTheDelay()
    {
        Zenrovan.Particles.ParticleSystemExtension smoke = null, kept = null;
        StandIn.Build(() =>
        {
            // Particles live 0.5 seconds, and the object is destroyed 1 second after the system
            // empties.
            smoke = new GameObject("Smoke").AddComponent<Zenrovan.Particles.ParticleSystemExtension>().Set("destroyDelay", 1f);
            smoke.GetComponent<ParticleSystem>().Set("m_PlayOnAwake", false).Set("m_StartLifetime", new ParticleSystem.MinMaxCurve(0.5f));
            kept = new GameObject("Kept").AddComponent<Zenrovan.Particles.ParticleSystemExtension>().Set("destroyWhenEmpty", false);
        });
        GameObject go = smoke.gameObject;
        smoke.System.Emit(3);
        StandIn.Step(10);
        Assert.True(smoke);
        // After 30 more steps the system has emptied: the component is gone, while its object
        // waits out destroyDelay.
        StandIn.Step(30);
        Assert.True(!smoke && go);
        // After 70 more steps the delay has passed and the object is destroyed.
        StandIn.Step(70);
        Assert.False(go);
        // With destroyWhenEmpty set to false, an object that never emitted is kept.
        Assert.True(kept);
        kept.System.SetEmissionRate(10);
        // One call moves the rate toward 20 by the gap times deltaTime. Starting from 10, the gap
        // is 10, so the rate becomes 10 + 10 * deltaTime.
        kept.LerpEmissionRate(20);
        Assert.Equal(10 + 10 * Time.deltaTime, kept.System.emission.rateOverTime.constantMax, 3);
    }

    [Fact]
    public void MeshSetUpTakesAnOwnCopyUnlessSharedAndSetsItsSortingPlace()
    {
        var shared = new Mesh();
        var front = new GameObject("Front").AddComponent<MeshRenderer>();
        front.sortingLayerName = "Front";
        object layer = new SortingSetLayer();
        layer.Set("id", front.sortingLayerID);
        Zenrovan.Rendering.Meshes.MeshExtension own = null, common = null;
        StandIn.Build(() =>
        {
            // The first object takes its own mesh copy and changes its sorting order. The second
            // keeps the shared mesh and leaves sorting alone.
            foreach (bool useShared in new[] { false, true })
            {
                var go = new GameObject("Flag");
                go.AddComponent<MeshFilter>().sharedMesh = shared;
                var mesh = go.AddComponent<Zenrovan.Rendering.Meshes.MeshExtension>().Set("useSharedMesh", useShared).Set("markDynamic", true)
                    .Set("alterSortingOrder", !useShared).Set("orderInLayer", 4).Set("layer", layer);
                if (useShared) common = mesh; else own = mesh;
            }
        });
        // The copy differs from the shared mesh and is assigned back to the filter, so edits to it
        // do not reach other users of the shared mesh.
        Assert.True(own.TargetMesh != shared && own.GetComponent<MeshFilter>().sharedMesh == own.TargetMesh);
        Assert.Same(shared, common.TargetMesh);
        MeshRenderer renderer = own.GetComponent<MeshRenderer>();
        Assert.True(renderer.sortingLayerName == "Front" && renderer.sortingOrder == 4);
        // Without alterSortingOrder, the renderer keeps order 0.
        Assert.Equal(0, common.GetComponent<MeshRenderer>().sortingOrder);
    }

    [Fact]
    public void MaterialEditorReportsTheChosenChannelAndItsSettersWriteTheMaterial()
    {
        var glass = new Material(Shader.Find("Standard"));
        glass.SetColor("_Tint", new Color(1, 0.5f, 0.25f, 0.75f));
        glass.SetFloat("_Shininess", 0.3f);
        var reported = new List<float>();
        MaterialPropertyEditing alpha = null, shine = null;
        StandIn.Build(() =>
        {
            var events = new UnityFloatEvent();
            events.AddListener(reported.Add);
            alpha = new GameObject("Alpha").AddComponent<MaterialPropertyEditing>().Set("material", glass).Set("property", "_Tint")
                .Set("propertyType", MaterialPropertyEditing.PropertyType.COLOR_ALPHA).Set("OnInitialize", events);
            // Given no property or type, Shine reports the float _Shininess (0.3), as the expected
            // list shows.
            shine = new GameObject("Shine").AddComponent<MaterialPropertyEditing>().Set("material", glass).Set("OnInitialize", events);
        });
        // Both objects share one event, so the reports arrive in build order: Alpha first, then
        // Shine.
        Assert.Equal(new[] { 0.75f, 0.3f }, reported);
        // Each channel setter writes only its own channel, so green keeps 0.5.
        alpha.Alpha = 0.2f;
        alpha.Red = 0f;
        alpha.Blue = 1f;
        Assert.Equal(new Color(0, 0.5f, 1, 0.2f), glass.GetColor("_Tint"));
        shine.Value = 0.9f;
        Assert.Equal(0.9f, glass.GetFloat("_Shininess"));
    }

    [Fact]
    public void LookAtTurnsToItsTargetWithTheTargetsBackAsUpAndRefusesBarePositions()
    {
        StandIn.Build(() =>
        {
            // The camera is built and stepped first, so it is current before the LookAt objects
            // are made.
            new GameObject("Cameras").AddComponent<CameraManager>();
            new GameObject("Camera").AddComponent<CameraExtension>().transform.position = new Vector3(0, 10, 0);
        });
        StandIn.Step();
        Zenrovan.Utility.LookAt eye = null, slow = null;
        StandIn.Build(() =>
        {
            eye = new GameObject("Eye").AddComponent<Zenrovan.Utility.LookAt>().Set("targetCurrentCamera", true);
            slow = new GameObject("Slow").AddComponent<Zenrovan.Utility.LookAt>().Set("targetCurrentCamera", true).Set("lerpLookAt", true).Set("lerpSpeed", 1f);
        });
        StandIn.Step();
        // From the origin, the camera at (0, 10, 0) is straight up. The camera's back, which is -z
        // for its identity rotation, becomes the eye's up.
        Near(Vector3.up, eye.transform.forward);
        Near(Vector3.back, eye.transform.up);
        // With lerpSpeed 1, one step turns Slow only part of the way from its start.
        Assert.InRange(Vector3.Angle(Vector3.forward, slow.transform.forward), 0.1f, 89.9f);
        var errors = new List<string>();
        Application.logMessageReceived += (message, trace, type) => { if (type == LogType.Error) errors.Add(message); };
        // After ClearTarget, the rotation set below is left as it is.
        eye.ClearTarget();
        eye.transform.rotation = Quaternion.identity;
        StandIn.Step();
        Assert.Equal(Quaternion.identity, eye.transform.rotation);
        // A Target made from a bare position is rejected with exactly one error, this one.
        eye.OurTarget = new Target(Vector3.one);
        StandIn.Step();
        Assert.Equal(new[] { "LookAt currently does not support Target with position" }, errors);
    }

    [Fact]
    public void IdentitiesStandForTheirEntityWhileEnabledAndFillAnInventory()
    {
        Entity crate = Asset<Entity>("Crate");
        var shelf = new GameObject("Shelf").transform;
        Identity first = null, second = null;
        StandIn.Build(() =>
        {
            first = new GameObject("First").AddComponent<Identity>().Set("key", crate);
            second = new GameObject("Second").AddComponent<Identity>().Set("key", crate);
            first.transform.SetParent(shelf);
            second.transform.SetParent(shelf);
        });
        // FirstIdentity returns the first enabled Identity for the entity; deactivating the first
        // passes that role to the second.
        Assert.Same(first, crate.FirstIdentity());
        first.gameObject.SetActive(false);
        Assert.Same(second, crate.FirstIdentity());
        Inventory items = ScriptableObject.CreateInstance<Inventory>();
        // AddAllChildren counts both children under the crate entity, including the inactive one.
        items.AddAllChildren(shelf);
        Assert.Equal(2, items.GetCount(crate));
    }
}
