using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenrovan;
using Zenrovan.AnalyticData;
using Zenrovan.Animations;
using Zenrovan.Audio;
using Zenrovan.Collections.InventorySystem;
using Zenrovan.Control;
using Zenrovan.Events;
using Zenrovan.FauxPhysics.Triggers;
using Zenrovan.Recording;
using Zenrovan.UserInput;
using Zenrovan.Utility;

namespace Host
{
    /// <summary>
    /// The block puzzle of a level: the column of tins the block inventory fills, the block prefabs the
    /// tins spawn, the grid cells the blocks snap to, a static block with the chapter's decal, the hints
    /// card the tins hide, and the camera and event system they work through.
    /// </summary>
    public static partial class GameScenes
    {
        /// <summary>The level's blocks, by prefab connection, and how many of each the tins hold.</summary>
        private static readonly string[] BlockNames = { "Square", "Bar" };
        private static readonly int[] BlockCounts = { 2, 1 };

        public static TutorialData Tutorials { get; private set; }
        public static GlobalEvent DeselectAll { get; private set; }
        public static GlobalEvent TutorialStepChange { get; private set; }
        /// <summary>Raised when the player finishes a prologue section: the next one opens.</summary>
        public static GlobalEvent SectionFinished { get; private set; }
        public static CrossPlatformUserInput UserInput { get; private set; }
        /// <summary>The layer of the grid cells the blocks snap to.</summary>
        public const int GridLayer = 8;

        private static void CreateBlockAssets()
        {
            DeselectAll = Asset<GlobalEvent>("DeselectAll");
            TutorialStepChange = Asset<GlobalEvent>("TutorialStepChange");
            UserInput = Asset<CrossPlatformUserInput>("UserInput");
            SectionFinished = Asset<GlobalEvent>("SectionFinished");
            var steps = new TutorialData.TutorialStep[27];
            for (int i = 0; i < steps.Length; i++) steps[i] = new TutorialData.TutorialStep();
            Tutorials = Asset<TutorialData>("TutorialData").Set("tutorialSteps", steps).Set("onTutorialStepChange", TutorialStepChange);
        }

        /// <summary>The block puzzle's objects of a level; the level's blocks go into the inventory as the column starts. The camera zooms in on the character at a chapter's first level.</summary>
        private static void BuildBlocks(string sceneName)
        {
            Inventory inventory = Asset<Inventory>("Blocks");
            var fill = new UnityEngine.Events.UnityEvent();
            new GameObject("EventSystem").AddComponent<EventSystem>();
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            var rig = new GameObject("CameraRig");
            camera.transform.SetParent(rig.transform, false);
            camera.transform.position = new Vector3(0f, 0f, -10f);
            Camera cam = camera.AddComponent<Camera>();
            cam.orthographic = true;
            cam.orthographicSize = 10f;
            CameraZoom zoom = camera.AddComponent<CameraZoom>();
            zoom.sceneControls = SceneControls;
            zoom.zoomCamera = cam;
            for (int x = -9; x <= 9; x += 2)
            {
                for (int y = 0; y < 4; y++)
                {
                    var cell = new GameObject("Cell", typeof(BoxCollider)) { layer = GridLayer };
                    cell.transform.position = new Vector3(x, 1.13f + 2f * y, 0f);
                    cell.GetComponent<BoxCollider>().size = new Vector3(2f, 2f, 0.1f);
                    cell.GetComponent<BoxCollider>().isTrigger = true;
                }
            }
            StaticBlockLoader ground = new GameObject("StaticBlock").AddComponent<StaticBlockLoader>();
            ground.transform.localPosition = new Vector3(1f, -7.13f, 0f);
            ground.sceneControls = SceneControls;
            ground.spriteRenderer = ground.gameObject.AddComponent<SpriteRenderer>();
            ground.spriteRenderer.sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0f, 0f, 4f, 4f), Vector2.one * 0.5f);
            ground.bottomDecalTextures = new Texture[10];
            ground.bottomDecalTint = new Color[10];
            for (int i = 0; i < 10; i++)
            {
                ground.bottomDecalTextures[i] = new Texture2D(4, 4) { name = "Decal" + i };
                ground.bottomDecalTint[i] = Color.HSVToRGB(i / 10f, 0.5f, 1f);
            }
            var prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            prefabHolder = prefabs.transform;
            var canvas = new GameObject("UICanvas", typeof(RectTransform));
            canvas.AddComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
            uiCanvas = canvas.transform;
            var column = new GameObject("BlockColumn", typeof(RectTransform));
            column.transform.SetParent(canvas.transform, false);
            var placeholders = new List<GameObject>();
            var blocks = new List<BlockController>();
            for (int i = 0; i < BlockNames.Length; i++)
            {
                var placeholder = new GameObject("Placeholder" + i, typeof(RectTransform));
                placeholder.transform.SetParent(column.transform, false);
                placeholder.transform.position = new Vector3(1800f, 900f - 200f * i, 0f);
                placeholders.Add(placeholder);
                PrefabConnection connection = Asset<PrefabConnection>(BlockNames[i]);
                connection.Prefab = BuildBlockPrefab(BlockNames[i], prefabs.transform, inventory, connection);
                blocks.Add(connection.Prefab.GetComponent<BlockController>());
                for (int n = 0; n < BlockCounts[i] && sceneName != "PrologueLevel"; n++) fill.AddPersistentListener(inventory, "AddItem", connection);
            }
            column.AddComponent<SamsaraInventoryDisplayBuilder>().Set("inventory", inventory).Set("displayPrefab", BuildTin(prefabs.transform)).Set("placeholders", placeholders);
            LifecycleEvents start = column.AddComponent<LifecycleEvents>().Set("initializeMethod", InitializeMethod.START);
            start.onInitialize = fill;
            start.onDeinitialize = new UnityEngine.Events.UnityEvent();
            if (sceneName == "PrologueLevel") BuildPrologueSections(rig, inventory, blocks);
            if (sceneName == LevelScene(1, 1)) BuildTutorialHands(placeholders[0].transform);
        }

        /// <summary>
        /// The prologue's sections: the camera rig follows the current one, whose trigger and world objects show,
        /// and its blocks come into the emptied tins; the last section's portal shows after its turn. A squirrel guides the way.
        /// </summary>
        private static void BuildPrologueSections(GameObject rig, Inventory inventory, List<BlockController> blocks)
        {
            rig.AddComponent<UnityStandardAssets.Cameras.AutoCam>();
            var packages = new BlockInitializer.BlockPackage[blocks.Count];
            for (int i = 0; i < packages.Length; i++)
            {
                var section = new GameObject("Section" + i);
                section.transform.position = new Vector3(30f * i, 0f, 0f);
                GameObject trigger = Child(section, "Trigger"), world = Child(section, i == packages.Length - 1 ? "Portal" : "Bridge");
                world.AddComponent<Animator>();
                packages[i] = new BlockInitializer.BlockPackage
                {
                    sectionTransform = section.transform, trigger = trigger, blockControllers = new[] { blocks[i] }, worldObjects = new[] { world },
                    isLast = i == packages.Length - 1, overrideGridMinX = -5f - 4f * i, overrideGridMaxX = 5f + 4f * i, overrideGridMinY = -7.13f
                };
            }
            var squirrel = new GameObject("Squirrel");
            BlockNavigator guide = squirrel.AddComponent<BlockNavigator>();
            guide.squirrelAnimator = squirrel.AddComponent<Animator>();
            guide.squirrelCollider = squirrel.AddComponent<BoxCollider2D>();
            guide.audioPlayer = squirrel.AddComponent<AudioPlayer>().Set("setting", Asset<AudioSetting>("SquirrelAudio"));
            guide.scratchAudio = AudioClip.Create("Scratch", 1, 1, 44100, false);
            BlockInitializer initializer = new GameObject("BlockInitializer").AddComponent<BlockInitializer>();
            initializer.blockInventory = inventory;
            initializer.tutorialData = Tutorials;
            initializer.blockPackages = packages;
            initializer.sectionFinishedEvent = new EventHandlerBasic { eventKey = SectionFinished };
        }

        /// <summary>The first level's tutorial: on step 1 a finger drags from the first tin to the square's target cell; a caption shows on steps 1 and 2.</summary>
        private static void BuildTutorialHands(Transform tin)
        {
            var tutorial = new GameObject("Tutorial");
            GameObject finger = Child(tutorial, "Finger"), caption = Child(tutorial, "Caption");
            finger.SetActive(false);
            var drag = new TutorialDragBlock.TutorialDragData { tutorialStep = 1, dragStartTransform = tin, dragEndPosition = new Vector3(5f, 5.13f, 0f) };
            TutorialDragBlock hand = finger.AddComponent<TutorialDragBlock>().Set("tutorialDragData", new List<TutorialDragBlock.TutorialDragData> { drag });
            TutorialStepCheck check = caption.AddComponent<TutorialStepCheck>().Set("tutorialStepIDs", new List<int> { 1, 2 });
            var step = new EventHandlerAdvanced { eventKey = TutorialStepChange, eventHandler = new UnityEngine.Events.UnityEvent(), parameterType = VariableType.INT };
            step.eventHandler.AddPersistentListener(hand, "OnTutorialStepChange", 0);
            step.eventHandler.AddPersistentListener(check, "CurrentStep", 0);
            tutorial.AddComponent<EventAgent>().Set("handlers", new[] { step });
            var target = new GameObject("SquareTarget");
            target.transform.position = drag.dragEndPosition;
            target.AddComponent<MatchTarget>();
        }

        /// <summary>A tin: a UI button whose accessor hands its key's prefab to the spawner and tells it when the key empties.</summary>
        private static GameObject BuildTin(Transform prefabs)
        {
            var tin = new GameObject("BlockTin", typeof(RectTransform));
            tin.transform.SetParent(prefabs, false);
            var display = new GameObject("Display", typeof(RectTransform));
            display.transform.SetParent(tin.transform, false);
            BlockButtonController button = tin.AddComponent<BlockButtonController>();
            InventoryAccessor accessor = tin.AddComponent<InventoryAccessor>();
            accessor.onInventoryUpdated = new UnityEngine.Events.UnityEvent();
            accessor.onInventoryPopulated = new UnityEngine.Events.UnityEvent();
            accessor.onInventoryPopulated.AddPersistentListener(button, "OnInventoryPopulated");
            accessor.onInventoryEmptied = new UnityEngine.Events.UnityEvent();
            accessor.onInventoryEmptied.AddPersistentListener(button, "OnInventoryEmptied");
            button.Set("deselectAllEvent", DeselectAll).Set("inventoryAccessor", accessor).Set("spawner", tin.AddComponent<Spawner>())
                .Set("buttonAnimator", tin.AddComponent<Animator>()).Set("canvasGroup", tin.AddComponent<CanvasGroup>())
                .Set("tutorialData", Tutorials).Set("buttonDisplayObject", display);
            var step = new EventHandlerAdvanced { eventKey = TutorialStepChange, eventHandler = new UnityEngine.Events.UnityEvent(), parameterType = VariableType.INT };
            step.eventHandler.AddPersistentListener(button, "OnTutorialStepChange", 0);
            tin.AddComponent<EventAgent>().Set("handlers", new[] { step });
            return tin;
        }

        /// <summary>
        /// A block: a body dragged by the pointer and snapped to the grid cells, put down after its release,
        /// sent back to its tin when dropped off the grid or onto another block, with its sprite, its mirrored half below the mirror line, overlap trigger and the marker group that reddens on overlaps, error marker and event trigger.
        /// </summary>
        private static GameObject BuildBlockPrefab(string name, Transform prefabs, Inventory inventory, PrefabConnection connection)
        {
            var block = new GameObject(name);
            block.transform.SetParent(prefabs, false);
            Rigidbody2D body = block.AddComponent<Rigidbody2D>();
            block.AddComponent<BoxCollider2D>().size = new Vector2(2f, 2f);
            block.AddComponent<Animator>().SetDefaultBool("Showing", true);
            block.AddComponent<DotweenAnimator>();
            GameObject sprite = Child(block, "Sprite"), error = Child(block, "Error"), control = Child(block, "UIControl");
            sprite.AddComponent<BoxCollider2D>();
            GameObject overlap = Child(block, "Overlap"), hint = Child(block, "Hint");
            BoxCollider2D overlapBox = overlap.AddComponent<BoxCollider2D>();
            overlapBox.size = new Vector2(1.8f, 1.8f);
            overlapBox.isTrigger = true;
            Trigger trigger = overlap.AddComponent<Trigger>().Set("is2D", true).Set("layerFilter", (LayerMask)~0);
            trigger.monitorColliders = true;
            trigger.intersectTriggers = false;
            trigger.OnTriggerEntered = new UnityComponentEvent();
            trigger.OnTriggerExited = new UnityComponentEvent();
            TriggerGroup markers = Child(block, "Markers").AddComponent<TriggerGroup>().Set("triggers", new[] { trigger });
            hint.SetActive(false);
            GameObject mirror = Child(block, "Mirror");
            mirror.AddComponent<Rigidbody2D>();
            mirror.AddComponent<BoxCollider2D>().size = new Vector2(2f, 2f);
            MirrorTransform mirroring = mirror.AddComponent<MirrorTransform>();
            mirroring.mirrorTransform = block.transform;
            mirroring.positionMultiplier = new Vector3(-1f, 1f, 1f);
            mirroring.mirrorRotationAxis = new AxisToggle { z = true };
            error.AddComponent<ParticleSystem>();
            error.AddComponent<Animator>();
            Child(block, "Events").AddComponent<EventTrigger>();
            BlockController controller = block.AddComponent<BlockController>();
            var dragable = block.AddComponent<DragableSnapping>().Set("inputObject", UserInput).Set("snappingLayermask", (LayerMask)(1 << GridLayer))
                .Set("onSelect", Call(controller, "OnSelect")).Set("onRelease", Call(controller, "AutoDeselect"));
            dragable.onSnap = Call(controller, "AutoDeselect");
            MatchTarget match = block.AddComponent<MatchTarget>().Set("matchID", System.Array.IndexOf(BlockNames, name));
            match.tutorialData = Tutorials;
            match.onExactMatch = new UnityEngine.Events.UnityEvent(); match.onNotExactMatch = new UnityEngine.Events.UnityEvent();
            match.controllerOnExactMatch = new UnityEngine.Events.UnityEvent();
            match.onMatch = new UnityEngine.Events.UnityEvent(); match.onMismatch = new UnityEngine.Events.UnityEvent();
            match.onMatchRotation = new UnityEngine.Events.UnityEvent(); match.onRotationMismatch = new UnityEngine.Events.UnityEvent();
            markers.onIntersect = new UnityEngine.Events.UnityEvent();
            markers.onIntersect.AddPersistentListener(controller, "SetOriginalErrorState", true);
            markers.onNotIntersect = new UnityEngine.Events.UnityEvent();
            markers.onNotIntersect.AddPersistentListener(controller, "SetOriginalErrorState", false);
            var deselect = new EventHandlerAdvanced { eventKey = DeselectAll, eventHandler = Call(controller, "TryDeselect") };
            block.AddComponent<EventAgent>().Set("handlers", new[] { deselect });
            RewindPosition rewind = block.AddComponent<RewindPosition>();
            rewind.duration = 0.3f;
            rewind.onStart = new UnityEngine.Events.UnityEvent();
            rewind.onComplete = Call(controller, "TryDestroy");
            var snapshot = new ComponentSnapshot.SnapshotState().Set("component", block.transform);
            block.AddComponent<ComponentSnapshot>().Set("snapshotStates", new[] { snapshot, new ComponentSnapshot.SnapshotState().Set("component", body) });
            AudioSetting audio = Asset<AudioSetting>("BlockAudio");
            AudioCollection sounds = Asset<AudioCollection>("BlockSounds").Set("setting", audio)
                .Set("audios", new[] { AudioClip.Create("Thud", 1, 1, 44100, false) });
            controller.Set("updateInterval", 0.25f).Set("inventory", inventory).Set("prefabConnection", connection).Set("dissolveAudio", sounds).Set("destroyeAudio", sounds)
                .Set("collisionSounds", sounds).Set("collisionAudioSetting", audio)
                .Set("missplacementAnalytics", Analytics("Missplacements")).Set("rotationsAnalytics", Analytics("Rotations"))
                .Set("originalErrorState", error).Set("blockRenderer", sprite.AddComponent<SpriteRenderer>())
                .Set("mirroredRenderer", mirror.AddComponent<SpriteRenderer>()).Set("mirrorTransform", mirroring).Set("userInput", UserInput)
                .Set("uiControlTransform", control.transform).Set("rotateClockwise", Rotation(-90f)).Set("rotateAntiClockwise", Rotation(90f)).Set("onSpawned", Call(match, "StartCheckExactMatch"))
                .Set("onDestroy", new UnityEngine.Events.UnityEvent()).Set("onDeselect", new UnityEngine.Events.UnityEvent())
                .Set("blockSelectedState", new BlockSelectedState().Set("circleUiControl", Child(control, "Circle")))
                .Set("blockUnselectedState", new BlockUnselectedState()).Set("blockRewindingState", new BlockRewindingState()).Set("blockHintState", new BlockHintState().Set("hintSprite", hint));
            return block;
        }

        private static GameObject Child(GameObject parent, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        private static UnityEngine.Events.UnityEvent Call(Object target, string method)
        {
            var call = new UnityEngine.Events.UnityEvent();
            call.AddPersistentListener(target, method);
            return call;
        }

        private static DotweenRotation Rotation(float degrees)
        {
            return Asset<DotweenRotation>("Rotate" + degrees).Set("degrees", degrees).Set("snapAngle", 90f).Set("axis", Vector3.forward).Set("duration", 0.15f);
        }

        private static CustomAnalytics Analytics(string name) { return Asset<CustomAnalytics>(name).Set("analyticsManagers", new AnalyticsManager[0]); }
    }
}
