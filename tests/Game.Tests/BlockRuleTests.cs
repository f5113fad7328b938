/*
 * Checks the block puzzle's rules in the scene each test loads. The constructor opens
 * LevelScene(1, 2) and steps once. The tests then drive tins and blocks by sending confirm, move
 * and pointer events to their game objects, stepping with StandIn.Step before they assert. Tests
 * that need another scene load it themselves. The spawner, entity, snapshot, drag, prefab
 * collection and inventory display tests build their own objects inside StandIn.Build. An error
 * logged during any test fails it through BlockTestBase's Dispose.
 */
using System;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Zenrovan;
using Zenrovan.Collections;
using Zenrovan.Collections.InventorySystem;
using Zenrovan.Generation;
using Zenrovan.Recording;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>The gamepad, hint, tutorial and tin rules of the block puzzle, and the spawner, entity and snapshot parts under it (03).</summary>
    public class BlockRuleTests : BlockTestBase
    {
        /// <summary>
        /// Every test starts from LevelScene(1, 2) after one step, so the tins and the block
        /// inventory of that level exist before the test body runs.
        /// </summary>
        public BlockRuleTests()
        {
            Load(GameScenes.LevelScene(1, 2));
            StandIn.Step();
        }

        /// <summary>
        /// Reads the static list of tin controllers by index; the index only makes sense for as
        /// many tins as the loaded level created.
        /// </summary>
        private static BlockButtonController Tin(int i) { return BlockButtonController.AllControllers[i]; }

        /// <summary>
        /// Runs OnConfirmButton on each IConfirmButtonHandler component of the target, with event
        /// data bound to the current EventSystem, as a controller's confirm press would.
        /// </summary>
        private static void Confirm(GameObject target)
        {
            var data = new BaseEventData(EventSystem.current);
            ExecuteEvents.Execute<IConfirmButtonHandler>(target, data, (h, d) => h.OnConfirmButton(d));
        }

        /// <summary>
        /// Sends one move event to the target's move handlers. In the gamepad test each call shifts
        /// the held block by 2 units, so Left then Down takes (9, 7.13) to (7, 5.13).
        /// </summary>
        private static void Move(GameObject target, MoveDirection direction)
        {
            ExecuteEvents.Execute(target, new AxisEventData(EventSystem.current) { moveDir = direction }, ExecuteEvents.moveHandler);
        }

        [Fact]
        public void AGamepadTakesMovesTurnsAndPutsDownABlock()
        {
            // With controller use on, a confirmed tin is expected to place its block at (9, 7.13,
            // 0) rather than under a pointer position.
            CursorController.UsingController = true;
            Confirm(Tin(0).gameObject);
            BlockController block = BlockController.AllBlockControllers.Single();
            Assert.Equal(new Vector3(9f, 7.13f, 0f), block.transform.position);
            Move(block.gameObject, MoveDirection.Left);
            Move(block.gameObject, MoveDirection.Down);
            Assert.Equal(new Vector3(7f, 5.13f, 0f), block.transform.position);
            int mismatches = 0;
            // Counts rotation mismatches on the block's match target. The two rotate calls, six
            // steps apart, must settle at 270 degrees within 30 more steps and raise exactly one
            // mismatch.
            block.matchTarget.onRotationMismatch.AddListener(() => mismatches++);
            block.OnRotateBlock(null, 1f);
            StandIn.Step(6);
            block.OnRotateBlock(null, 1f);
            StandIn.Step(30);
            Assert.Equal(270f, block.transform.eulerAngles.z, 1);
            Assert.Equal(1, mismatches);
            // Up from (7, 5.13) lands on (7, 7.13). The confirm that follows deselects the block.
            Move(block.gameObject, MoveDirection.Up);
            Assert.Equal(new Vector3(7f, 7.13f, 0f), block.transform.position);
            Confirm(block.gameObject);
            Assert.False(block.IsSelected);
            Assert.NotNull(block);
        }

        [Fact]
        public void AHintBlockStaysLockedAndGivesNothingBack()
        {
            Confirm(Tin(0).gameObject);
            BlockController block = BlockController.AllBlockControllers.Single();
            // A hint block, once deselected, is expected to show its Hint child, hide its Events
            // child and set the HintBlockFadeIn animator flag.
            block.SetAsHint();
            block.OnDeselect();
            Assert.True(block.IsHint());
            Assert.True(block.transform.Find("Hint").gameObject.activeSelf);
            Assert.False(block.transform.Find("Events").gameObject.activeSelf);
            Assert.True(block.GetComponent<Animator>().GetBool("HintBlockFadeIn"));
            // One step after destruction the block list is empty. Live blocks plus the inventory
            // count of its kind still add to 1. In this level kind 0 starts at 2 and taking leaves
            // 1, so a returned block would make the sum 2.
            Object.Destroy(block.gameObject);
            StandIn.Step();
            Assert.Empty(BlockController.AllBlockControllers);
            Assert.Equal(1, BlockController.AllBlockControllers.Count + ((Inventory)block.Get("inventory")).GetCount(block.PrefabConnection));
        }

        [Fact]
        public void APlacedBlockOffItsColumnDissolves()
        {
            Confirm(Tin(0).gameObject);
            BlockController block = BlockController.AllBlockControllers.Single();
            StandIn.Step();
            block.OnDeselect();
            // x = 4 lies between the odd x positions (3, 5, 7, 9) that blocks snap to in these
            // tests. Within 60 steps the deselected block there must raise its Dissolve flag.
            block.transform.position = new Vector3(4f, 5.13f, 0f);
            StandIn.Step(60);
            Assert.True(block.GetComponent<Animator>().GetBool("Dissolve"));
        }

        [Fact]
        public void TinsFollowTheTutorialAndTheLevelsMoves()
        {
            TutorialData tutorials = GameScenes.Tutorials;
            GameObject display = Tin(1).transform.Find("Display").gameObject;
            // Completing up to step 3 makes CurrentStep 4, and Tin 1's display is hidden at that
            // step; setting step 24 shows it again.
            tutorials.CompleteTutorialUpTo(3);
            Assert.Equal(4, (int)tutorials.CurrentStep);
            Assert.False(display.activeSelf);
            tutorials.SetTutorialStep(24);
            Assert.True(display.activeSelf);
            // Undoing completion down to 2 brings CurrentStep back to 2, and a reset leaves no
            // tutorial running.
            tutorials.UndoCompleteTutorial(2);
            Assert.Equal(2, (int)tutorials.CurrentStep);
            tutorials.ResetTutorials();
            Assert.False(tutorials.InTutorial());
            // After OnMove, the pointer down on the same tin is expected to take no block at all.
            // The test then checks that rewind plus pointer enter sets the tin's Showing flag.
            Tin(0).OnMove();
            ExecuteEvents.Execute(Tin(0).gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerDownHandler);
            Assert.Empty(BlockController.AllBlockControllers);
            Tin(0).OnRewind();
            Tin(0).OnBlockButtonEnter();
            Assert.True(Tin(0).GetComponent<Animator>().GetBool("Showing"));
        }

        [Fact]
        public void AnEmptiedTinFillsAgainAndEmptyingTheInventoryClearsTheTins()
        {
            // Tin 1 holds a single block in this level, so confirming it empties the tin.
            // Dismissing that block refills the tin within 30 steps.
            Confirm(Tin(1).gameObject);
            Assert.True(Tin(1).IsEmpty());
            StandIn.Step();
            BlockController.AllBlockControllers.Single().DismissBlock();
            StandIn.Step(30);
            Assert.False(Tin(1).IsEmpty());
            // The inventory is read from the scene's display builder. Emptying it brings its count
            // to 0 and leaves no tin objects after one step.
            Inventory blocks = (Inventory)Object.FindObjectOfType<SamsaraInventoryDisplayBuilder>().Get("inventory");
            blocks.Empty();
            StandIn.Step();
            Assert.Equal(0, blocks.Count);
            Assert.Empty(Object.FindObjectsOfType<BlockButtonController>());
        }

        [Fact]
        public void ASpawnerSpawnsAtEachPositionAndPoolsFromACollection()
        {
            // The prefab itself stays in the scene as a Poolable, so later counts leave it out by
            // reference or by the "Crate(" prefix of clone names.
            var prefab = new GameObject("Crate");
            prefab.AddComponent<Poolable>();
            Spawner spawner = null, stack = null;
            StandIn.Build(() =>
            {
                spawner = new GameObject("Spawner").AddComponent<Spawner>().Set("prefabToSpawn", prefab);
                stack = new GameObject("Stack").AddComponent<Spawner>().Set("prefabToSpawn", prefab).Set("shouldPool", true);
                // SpawnableType is a non-public nested enum, so its member with value 1 is
                // obtained by reflection. This spawner pools from a collection holding only the
                // crate and spawns once inside Build.
                Type mode = typeof(Spawner).GetNestedType("SpawnableType", System.Reflection.BindingFlags.NonPublic);
                new GameObject("Pooled").AddComponent<Spawner>().Set("spawnableType", Enum.ToObject(mode, 1)).Set("shouldPool", true)
                    .Set("prefabCollection", ScriptableObject.CreateInstance<PrefabCollection>().Set("prefabs", new[] { prefab })).Spawn();
            });
            spawner.SpawnAtPositions(new[] { new Vector3(1f, 0f, 0f), new Vector3(3f, 0f, 0f) });
            // The collection spawner's crate and the two SpawnAtPositions crates, sorted, must sit
            // at x = 0, 1 and 3.
            Assert.Equal(new[] { 0f, 1f, 3f }, Object.FindObjectsOfType<Poolable>().Where(p => p.gameObject != prefab).Select(p => p.transform.position.x).OrderBy(x => x));

            // A new context prefab is pooled in place of the old one, and a looping spawner keeps one chain however many it spawns at once.
            var barrel = new GameObject("Barrel");
            barrel.AddComponent<Poolable>();
            // After ContextChanged(barrel), one Spawn on the pooling stack must leave exactly one
            // Barrel clone.
            stack.ContextChanged(barrel);
            stack.Spawn();
            Assert.Single(Object.FindObjectsOfType<Poolable>(), p => p.name.StartsWith("Barrel("));
            // Looping at rate 1, Spawn(3) plus 70 steps must bring the crate clones to 7 in total,
            // counting the three made earlier in this test.
            spawner.LoopSpawning = true;
            spawner.SpawnRate = 1f;
            spawner.Spawn(3);
            StandIn.Step(70);
            spawner.LoopSpawning = false;
            Assert.Equal(7, Object.FindObjectsOfType<Poolable>().Count(p => p.name.StartsWith("Crate(")));
        }

        /// <summary>
        /// Carries only an object and its entity key, which is all that RegisterEntity and
        /// FirstIdentity need in this test.
        /// </summary>
        private class Identity : IIdentity
        {
            public GameObject RepresentedObject { get; set; }
            public Entity Key { get; set; }
        }

        [Fact]
        public void EachEntityKnowsOnlyItsOwnIdentitiesAndSnapshotsRefuseOtherParts()
        {
            // Each entity registers one identity of its own. FirstIdentity must return that
            // identity and never the other entity's.
            Entity square = ScriptableObject.CreateInstance<Entity>(), bar = ScriptableObject.CreateInstance<Entity>();
            var first = new Identity { Key = square };
            square.RegisterEntity(first);
            bar.RegisterEntity(new Identity { Key = bar });
            Assert.Same(first, square.FirstIdentity());
            Assert.NotSame(first, bar.FirstIdentity());
            // A snapshot state whose component is a Camera must throw an Exception from
            // CreateSnapshot.
            var state = new ComponentSnapshot.SnapshotState().Set("component", new GameObject("Lens").AddComponent<Camera>());
            Assert.Throws<Exception>(() => state.CreateSnapshot());
        }

        [Fact]
        public void ThePrologueOpensItsSectionsOneAfterAnotherWithTheSquirrelLeading()
        {
            // Right after the prologue loads, the camera moves instantly and targets Section0, the
            // grid's max x is 5, and the block inventory is empty. After 65 steps it holds one
            // block of the first package's first kind.
            Load("PrologueLevel");
            StandIn.Step();
            var cam = Object.FindObjectOfType<UnityStandardAssets.Cameras.AutoCam>();
            Inventory blocks = Object.FindObjectOfType<BlockInitializer>().blockInventory;
            Assert.True(cam.MoveInstantly);
            Assert.Equal("Section0", ((Transform)cam.Get("m_Target")).name);
            Assert.Equal(5f, BlockController.GridMaxX);
            Assert.Equal(0, blocks.Count);
            StandIn.Step(65);
            Assert.Equal(1, blocks.GetCount(Object.FindObjectOfType<BlockInitializer>().blockPackages[0].blockControllers[0].PrefabConnection));
            // Raising SectionFinished retargets the camera to Section1, turns off Section0's
            // Trigger child and empties the inventory. One block comes back within 125 steps.
            GameScenes.SectionFinished.InvokeGlobal();
            StandIn.Step();
            Assert.Equal("Section1", ((Transform)cam.Get("m_Target")).name);
            Assert.False(GameObject.Find("Section0").transform.Find("Trigger").gameObject.activeSelf);
            Assert.Equal(0, blocks.Count);
            StandIn.Step(125);
            Assert.Equal(1, blocks.Count);
            // The portal's Visible flag is set by this point, and Showing follows after 100 more
            // steps.
            Animator portal = GameObject.Find("Portal").GetComponent<Animator>();
            Assert.True(portal.GetBool("Visible"));
            StandIn.Step(100);
            Assert.True(portal.GetBool("Showing"));
            // With tutorials completed up to 12, OnRewind on the initializer must set CurrentStep
            // to 9.
            GameScenes.Tutorials.CompleteTutorialUpTo(12);
            Object.FindObjectOfType<BlockInitializer>().OnRewind();
            Assert.Equal(9, (int)GameScenes.Tutorials.CurrentStep);
            BlockNavigator guide = Object.FindObjectOfType<BlockNavigator>();
            // NextSection sets the squirrel's Next flag and disables its collider, which is
            // enabled again within 65 steps.
            guide.NextSection();
            Assert.True(guide.squirrelAnimator.GetBool("Next"));
            Assert.False(guide.squirrelCollider.enabled);
            StandIn.Step(65);
            Assert.True(guide.squirrelCollider.enabled);
            guide.SFX_Scratch();
            Assert.Contains(Object.FindObjectsOfType<AudioSource>(), s => s.clip == guide.scratchAudio && s.isPlaying);
            // Loading LevelScene(1, 1) afterwards must bring GridMaxX back to 9, so the prologue's
            // 5 does not carry over.
            Load(GameScenes.LevelScene(1, 1));
            Assert.Equal(9f, BlockController.GridMaxX);
        }

        [Fact]
        public void AStaticBlockBelowTheLineWearsItsChaptersDecal()
        {
            // The static block's property block must carry the decal texture and tint from index 3
            // of the loader's arrays, the same number as the chapter passed to LevelScene. It must
            // also carry its own sprite texture as _MainTex and an x offset from 0.5 to 1.
            Load(GameScenes.LevelScene(3, 1));
            StaticBlockLoader ground = Object.FindObjectOfType<StaticBlockLoader>();
            var block = new MaterialPropertyBlock();
            ground.spriteRenderer.GetPropertyBlock(block);
            Assert.Same(ground.bottomDecalTextures[3], block.GetTexture("_DecalTex"));
            Assert.Equal(ground.bottomDecalTint[3], block.GetColor("_DecalColor"));
            Assert.Same(ground.spriteRenderer.sprite.texture, block.GetTexture("_MainTex"));
            Assert.InRange(block.GetVector("_DecalOffset").x, 0.5f, 1f);
        }

        [Fact]
        public void TheFirstLevelsTutorialFingerShowsTheDragOnItsStep()
        {
            Load(GameScenes.LevelScene(1, 1));
            StandIn.Step();
            Transform finger = GameObject.Find("Tutorial").transform.Find("Finger"), caption = GameObject.Find("Tutorial").transform.Find("Caption");
            // At step 1 the finger and caption show. The finger must hold still for 80 steps, and
            // after 100 more it must be at least 1 unit from both its start and (5, 5.13).
            GameScenes.Tutorials.SetTutorialStep(1);
            Assert.True(finger.gameObject.activeSelf && caption.gameObject.activeSelf);
            Vector3 start = finger.position;
            StandIn.Step(80);
            Assert.Equal(start, finger.position);
            StandIn.Step(100);
            Vector3 end = new Vector3(5f, 5.13f, 0f);
            Assert.InRange(Vector3.Distance(finger.position, end), 1f, Vector3.Distance(start, end) - 1f);
            // Setting step 3 hides both the finger and the caption.
            GameScenes.Tutorials.SetTutorialStep(3);
            Assert.False(finger.gameObject.activeSelf || caption.gameObject.activeSelf);
        }

        [Fact]
        public void ABlockMatchesItsTargetCellInTheFirstLevel()
        {
            // In LevelScene(1, 1), with controller use on, the new block must not match exactly at
            // first. Two moves left and one down put it on its cell, and onExactMatch then reaches
            // 3 over the next 3 steps.
            Load(GameScenes.LevelScene(1, 1));
            StandIn.Step();
            CursorController.UsingController = true;
            Confirm(Tin(0).gameObject);
            BlockController block = BlockController.AllBlockControllers.Single();
            int exact = 0, matched = 0;
            block.matchTarget.onExactMatch.AddListener(() => exact++);
            block.matchTarget.onMatch.AddListener(() => matched++);
            StandIn.Step(3);
            Assert.Equal(0, exact);
            Move(block.gameObject, MoveDirection.Left);
            Move(block.gameObject, MoveDirection.Left);
            Move(block.gameObject, MoveDirection.Down);
            StandIn.Step(3);
            Assert.Equal(3, exact);
            // Confirming on the cell fires onMatch exactly once.
            Confirm(block.gameObject);
            Assert.Equal(1, matched);
        }

        [Fact]
        public void APopGivesTheBodyARandomImpulseUpward()
        {
            Rigidbody2DExtension pop = null;
            // A 2 kg body after ApplyForce must have x velocity from -1 to 1 and y velocity from
            // 1.5 to 5, so any sideways drift within that band passes but the motion must be
            // upward.
            StandIn.Build(() => { var body = new GameObject("Nut").AddComponent<Rigidbody2D>(); body.mass = 2f; pop = body.gameObject.AddComponent<Rigidbody2DExtension>(); pop.rigidbody2d = body; });
            pop.ApplyForce();
            Assert.InRange(pop.rigidbody2d.velocity.x, -1f, 1f);
            Assert.InRange(pop.rigidbody2d.velocity.y, 1.5f, 5f);
        }

        [Fact]
        public void AGridDragableSnapsToTheRoundedPointOverASnappingCollider()
        {
            Zenrovan.Control.DragableGridSnapping drag = null;
            StandIn.Build(() =>
            {
                // The cell's layer is the one the drag's mask selects. With snapSize 0.5 the point
                // (2.3, 1.7) rounds to (2.5, 1.5), because 4.6 halves round to 5 and 3.4 round to
                // 3.
                var cell = new GameObject("Cell") { layer = GameScenes.GridLayer };
                cell.AddComponent<BoxCollider>().isTrigger = true;
                cell.transform.position = new Vector3(2.3f, 1.7f, 0f);
                drag = new GameObject("Piece").AddComponent<Zenrovan.Control.DragableGridSnapping>().Set("inputObject", GameScenes.UserInput).Set("snappingLayermask", (LayerMask)(1 << GameScenes.GridLayer)).Set("snapSize", 0.5f);
            });
            int snaps = 0;
            drag.onSnap.AddListener(() => snaps++);
            // The pointer is put over the cell and the button held before ForceSelect, so the
            // first step finds the cell under it.
            Input.SetMousePosition(Camera.main.WorldToScreenPoint(new Vector3(2.3f, 1.7f, 0f)));
            Input.SetButton("Fire1", true);
            drag.ForceSelect();
            StandIn.Step();
            Assert.Equal("Cell", drag.SnappedObject.name);
            Assert.Equal(new Vector2(2.5f, 1.5f), (Vector2)drag.transform.position);
            drag.ForceDeselect();
            Assert.Equal(1, snaps);

            // With onlySnapWhenReleased the piece stays at (2.2, 1.6) while held. On deselect it
            // still ends at (2.5, 1.5), which rounds the pointer's point (2.3, 1.7). Rounding 2.2
            // would have given 2.0.
            drag.Set("onlySnapWhenReleased", true).transform.position = new Vector3(2.2f, 1.6f, 0f);
            drag.ForceSelect();
            StandIn.Step();
            Assert.Equal(new Vector2(2.2f, 1.6f), (Vector2)drag.transform.position); // held where it was taken
            drag.ForceDeselect();
            Assert.Equal(new Vector2(2.5f, 1.5f), (Vector2)drag.transform.position);
        }

        [Fact]
        public void ASnappingDragableSkipsATakenTargetAndADragOnAPartMovesTheWholeWithThePointer()
        {
            Zenrovan.Control.DragableSnapping drag = null;
            StandIn.Build(() =>
            {
                // Two trigger cells at x = -3 and 3. The cell at 3 gets a child Nut, and
                // ignoreSnappingIfHasChildren makes the drag pass it over.
                foreach (float x in new[] { -3f, 3f })
                {
                    var cell = new GameObject(x < 0f ? "Free" : "Taken") { layer = GameScenes.GridLayer };
                    cell.AddComponent<BoxCollider>().isTrigger = true;
                    cell.transform.position = new Vector3(x, 1f, 0f);
                }
                new GameObject("Nut").transform.SetParent(GameObject.Find("Taken").transform);
                drag = new GameObject("Piece").AddComponent<Zenrovan.Control.DragableSnapping>().Set("inputObject", GameScenes.UserInput).Set("snappingLayermask", (LayerMask)(1 << GameScenes.GridLayer))
                    .Set("ignoreSnappingIfHasChildren", true).Set("onlySnapWhenReleased", true);
            });
            Input.SetMousePosition(Camera.main.WorldToScreenPoint(new Vector3(-3f, 1f, 0f)));
            Input.SetButton("Fire1", true);
            drag.ForceSelect();
            StandIn.Step();
            Assert.Equal("Free", drag.SnappedObject.name);
            // The pointer moves to the taken cell and the piece is released there; it must have no
            // snap target. Moving by the pointer's shift of (3 - (-3), 1 - 1), it ends at (6, 0).
            Input.SetMousePosition(Camera.main.WorldToScreenPoint(new Vector3(3f, 1f, 0f)));
            StandIn.Step();
            drag.ForceDeselect();
            Assert.Null(drag.SnappedObject);
            Assert.True(new Vector2(6f, 0f) == (Vector2)drag.transform.position);

            Transform whole = null;
            StandIn.Build(() =>
            {
                // Whole sits at (-4, -4) with the handle at local (1, 0), which is world (-3, -4),
                // where the pointer is pressed. Moving the pointer by (2, 1) to (-1, -3) must move
                // Whole by the same amount to (-2, -3).
                whole = new GameObject("Whole").transform;
                whole.SetParent(new GameObject("Shelf").transform);
                whole.position = new Vector3(-4f, -4f, 0f);
                drag = new GameObject("Handle").AddComponent<Zenrovan.Control.DragableSnapping>().Set("inputObject", GameScenes.UserInput).Set("draggingTransform", whole).Set("clearParentWhenDrag", true);
                drag.transform.SetParent(whole, false);
                drag.transform.localPosition = new Vector3(1f, 0f, 0f);
            });
            Input.SetMousePosition(Camera.main.WorldToScreenPoint(new Vector3(-3f, -4f, 0f)));
            drag.ForceSelect();
            Input.SetMousePosition(Camera.main.WorldToScreenPoint(new Vector3(-1f, -3f, 0f)));
            StandIn.Step();
            Assert.True(new Vector2(-2f, -3f) == (Vector2)whole.position);
            // clearParentWhenDrag takes Whole out of Shelf, while the handle stays a child of
            // Whole.
            Assert.Equal((null, "Whole"), (whole.parent, drag.transform.parent.name));
        }

        [Fact]
        public void APrefabCollectionGivesARandomPrefabToASpawner()
        {
            GameObject[] prefabs = { new GameObject("Square"), new GameObject("Bar") };
            var collection = ScriptableObject.CreateInstance<PrefabCollection>().Set("prefabs", prefabs);
            Spawner spawner = null;
            StandIn.Build(() => spawner = new GameObject("Tin").AddComponent<Spawner>());
            // Applying the collection to the spawner's root must give the spawner one of the two
            // prefabs.
            collection.Apply(spawner.transform.root.gameObject);
            Assert.Equal(2, collection.Count);
            Assert.Contains(spawner.Prefab, prefabs);
            Assert.Contains((GameObject)collection.GetRandom(), prefabs);
            // Two Random instances seeded 1 must pick the same prefab.
            Assert.Same(collection.GetRandom(new System.Random(1)), collection.GetRandom(new System.Random(1)));
        }

        [Fact]
        public void AnItemDisplayBuiltForEachItemShowsItsNameAndCount()
        {
            // A count display initialises itself in Awake from its own inventory and key, so the prefab carries both; the builder then gives each clone its item.
            Inventory items = ScriptableObject.CreateInstance<Inventory>();
            Key nut = ScriptableObject.CreateInstance<Key>();
            nut.name = "Nut";
            // DisplayType is a non-public nested enum. Its members with values 0 and 2 are
            // obtained by reflection for the row and its Count child.
            Type kind = typeof(InventoryTextDisplay).GetNestedType("DisplayType", System.Reflection.BindingFlags.NonPublic);
            GameObject display = null;
            StandIn.Build(() =>
            {
                display = new GameObject("Display", typeof(RectTransform));
                display.AddComponent<UnityEngine.UI.Text>().gameObject.AddComponent<InventoryTextDisplay>().Set("displayType", Enum.ToObject(kind, 0));
                var count = new GameObject("Count", typeof(RectTransform));
                count.transform.SetParent(display.transform);
                count.AddComponent<UnityEngine.UI.Text>().gameObject.AddComponent<InventoryTextDisplay>().Set("displayType", Enum.ToObject(kind, 2)).Set("inventory", items).Set("key", nut);
                new GameObject("List", typeof(RectTransform)).AddComponent<InventoryDisplayBuilder>().Set("inventory", items).Set("displayPrefab", display);
            });
            // Adding 3 nuts makes the builder add a first child under List. That child's text is
            // the key's name, and its Count child reads "3".
            items.Add(nut, 3);
            Transform shown = GameObject.Find("List").transform.GetChild(0);
            Assert.Equal("Nut", shown.GetComponent<UnityEngine.UI.Text>().text);
            Assert.Equal("3", shown.Find("Count").GetComponent<UnityEngine.UI.Text>().text);

            InventoryAccessor watcher = null;
            // The watcher's events are assigned after Build, and one step runs before the
            // inventory changes. Removing all 3 nuts then adding 1 must log emptied, then
            // populated.
            StandIn.Build(() => watcher = new GameObject("Watcher").AddComponent<InventoryAccessor>().Set("initializeOnAwake", true).Set("inventory", items).Set("key", nut));
            watcher.onInventoryUpdated = new UnityEngine.Events.UnityEvent();
            var changes = new System.Collections.Generic.List<string>();
            (watcher.onInventoryPopulated = new UnityEngine.Events.UnityEvent()).AddListener(() => changes.Add("populated"));
            (watcher.onInventoryEmptied = new UnityEngine.Events.UnityEvent()).AddListener(() => changes.Add("emptied"));
            StandIn.Step();
            items.Remove(nut, 3);
            items.Add(nut, 1);
            Assert.Equal(new[] { "emptied", "populated" }, changes);
        }
    }
}
