using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Spine.Unity;
using UnityStandardAssets._2D;
using Zenrovan;
using Zenrovan.AnalyticData;
using Zenrovan.Audio;
using Zenrovan.Events;
using Zenrovan.FauxPhysics.Triggers;
using Zenrovan.Recording;

namespace Host
{
    /// <summary>
    /// The character and the level's objects (area 04): the runner with its sprites, effects, tap control and event
    /// handlers, the ground, a portal, a spring floor, a falling platform, an ambient creature, a watching creature and the level's end.
    /// </summary>
    public static partial class GameScenes
    {
        /// <summary>Layers: the character, its collider object, its falling layer and the ground.</summary>
        public const int PlayerLayer = 8, ColliderLayer = 9, FallingLayer = 10, GroundLayer = 11;

        /// <summary>The character's shared assets: move, move-start and rewind events, death count, music and sounds.</summary>
        public static GlobalEvent MoveEvent { get; private set; }
        public static GlobalEvent MoveStartEvent { get; private set; }
        public static GlobalEvent RewindEvent { get; private set; }
        public static AudioClip Music { get; private set; }
        public static AudioCollection Footsteps { get; private set; }

        private static CustomAnalytics deathAnalytics;
        private static AudioSetting musicSetting, effectSetting;

        private static void CreateCharacterAssets()
        {
            MoveEvent = Asset<GlobalEvent>("Move");
            MoveStartEvent = Asset<GlobalEvent>("MoveStart");
            RewindEvent = Asset<GlobalEvent>("Rewind");
            deathAnalytics = Asset<CustomAnalytics>("Deaths").Set("analyticsManagers", new AnalyticsManager[0]);
            musicSetting = Asset<AudioSetting>("Music");
            musicSetting.looping = true;
            effectSetting = Asset<AudioSetting>("Effects");
            Music = AudioClip.Create("Music", 44100 * 60, 2, 44100, false);
            Footsteps = Asset<AudioCollection>("Footsteps").Set("setting", effectSetting)
                .Set("audios", new[] { AudioClip.Create("Step1", 22050, 1, 44100, false), AudioClip.Create("Step2", 22050, 1, 44100, false) });
        }

        private static GameObject Child(GameObject parent, string name, Vector3 position, int layer = 0)
        {
            var child = new GameObject(name) { layer = layer };
            child.transform.SetParent(parent ? parent.transform : null, false);
            child.transform.localPosition = position;
            return child;
        }

        private static T Box<T>(GameObject owner, Vector2 size, bool isTrigger) where T : Collider2D
        {
            T collider = owner.AddComponent<T>();
            collider.isTrigger = isTrigger;
            if (collider is BoxCollider2D box) box.size = size;
            return collider;
        }

        /// <summary>A 2D trigger that reacts to the character's layer.</summary>
        private static T AddTrigger<T>(GameObject owner, Vector2 size) where T : Trigger
        {
            Box<BoxCollider2D>(owner, size, true);
            T trigger = owner.AddComponent<T>().Set("is2D", true).Set("layerFilter", (LayerMask)(1 << PlayerLayer));
            trigger.OnTriggerEntered = new UnityComponentEvent();
            trigger.OnTriggerExited = new UnityComponentEvent();
            return trigger;
        }

        private static EventHandlerAdvanced Handler(GlobalEvent key, Object target, string method, bool? argument = null)
        {
            var handler = new EventHandlerAdvanced { eventKey = key, eventHandler = new UnityEvent() };
            if (argument.HasValue) handler.eventHandler.AddPersistentListener(target, method, argument.Value);
            else handler.eventHandler.AddPersistentListener(target, method);
            return handler;
        }

        /// <summary>The hub's menu character, with the hub's portal fall and get-in effects on its front sprite.</summary>
        private static void BuildHubCharacter()
        {
            PlatformerCharacter2D runner = BuildCharacter(true);
            GameObject front = runner.FrontCharacter;
            front.AddComponent<AudioPlayer>().Set("setting", effectSetting);
            front.AddComponent<HubCharacterEvents>().Set("fallLandAudio", AudioClip.Create("Land", 22050, 1, 44100, false))
                .Set("dustOffAudio", AudioClip.Create("DustOff", 22050, 1, 44100, false)).Set("vineSwipeAudio", Footsteps)
                .Set("dustOffEffect", Child(front, "DustOff", Vector3.zero)).Set("portalMask", Child(null, "PortalMask", Vector3.zero))
                .Set("mirrorCharacterGlowEffect", Child(front, "MirrorGlow", Vector3.zero).AddComponent<ParticleSystem>());
        }

        /// <summary>The character, idle on the ground at the origin; the menu character runs only for show.</summary>
        private static PlatformerCharacter2D BuildCharacter(bool menu)
        {
            Child(null, "Ground", new Vector3(6f, -1f, 0f), GroundLayer).AddComponent<BoxCollider2D>().size = new Vector2(30f, 1.2f);

            var character = Child(null, "Character", Vector3.zero, PlayerLayer);
            character.tag = "Player Good";
            Rigidbody2D body = character.AddComponent<Rigidbody2D>();
            body.isKinematic = true;
            Box<CircleCollider2D>(character, Vector2.zero, true);
            character.AddComponent<ComponentSnapshot>().Set("snapshotStates", new[] { Snapshot(character.transform), Snapshot(body) });
            GameObject front = Child(character, "Front", Vector3.zero), side = Child(character, "Side", Vector3.zero);
            front.AddComponent<SpriteRenderer>();
            front.AddComponent<Animator>();
            side.AddComponent<SpriteRenderer>();
            side.AddComponent<Animator>();
            AudioPlayer player = character.AddComponent<AudioPlayer>().Set("setting", musicSetting);
            side.AddComponent<AudioPlayer>().Set("setting", effectSetting);
            PlatformerCharacterEvents sounds = side.AddComponent<PlatformerCharacterEvents>().Set("footstepAudio", Footsteps)
                .Set("slideAudio", Footsteps).Set("impactAudio", Footsteps).Set("squashAudio", Footsteps).Set("onExitPortal", new UnityEvent());
            var tap = Child(null, "TapControl", Vector3.zero, 5);
            tap.AddComponent<RectTransform>();
            tap.AddComponent<Image>();
            var deathEffects = Child(character, "FallDeathEffects", Vector3.zero);
            deathEffects.SetActive(false);
            var vine = Child(character, "DeathVine", Vector3.zero);
            vine.SetActive(false);
            var colliderObject = Child(character, "Collider", Vector3.zero, ColliderLayer);
            Box<BoxCollider2D>(colliderObject, new Vector2(0.5f, 1f), false);
            colliderObject.SetActive(false);
            var move = new CharacterMoveState().Set("whatIsGround", (LayerMask)(1 << GroundLayer)).Set("groundCheck", Child(character, "GroundCheck", new Vector3(0f, -0.5f, 0f)).transform)
                .Set("reverseTrigger", Child(character, "ReverseTrigger", Vector3.zero)).Set("colliderObject", colliderObject)
                .Set("runningEffects", new[] { Child(character, "Running", Vector3.zero).AddComponent<ParticleSystem>() })
                .Set("dirtEffect", Child(character, "Dirt", Vector3.zero).AddComponent<ParticleSystem>())
                .Set("fallDeathEffects", new[] { Child(deathEffects, "Effect", Vector3.zero).transform }).Set("deathVineObject", vine).Set("fallingLayer", FallingLayer);
            PlatformerCharacter2D runner = character.AddComponent<PlatformerCharacter2D>().Set("tapControlObject", tap).Set("frontCharacter", front)
                .Set("sideCharacterRenderer", side.GetComponent<SpriteRenderer>()).Set("inverseGlowEffect", Child(character, "Glow", Vector3.zero).AddComponent<ParticleSystem>())
                .Set("sideController", new RuntimeAnimatorController()).Set("frontController", new RuntimeAnimatorController())
                .Set("inverseSideController", new RuntimeAnimatorController()).Set("inverseFrontController", new RuntimeAnimatorController())
                .Set("deathAnalytics", deathAnalytics).Set("moveEvent", MoveEvent).Set("moveStartEvent", MoveStartEvent).Set("rewindEvent", RewindEvent)
                .Set("sceneControls", SceneControls).Set("audioPlayer", player).Set("characterIdleState", new CharacterIdleState()).Set("characterMoveState", move)
                .Set("isMenuCharacter", menu).Set("characterExitPortalState", new CharacterExitPortalState()).Set("characterFallOutState", new CharacterFallOutState())
                .Set("characterEnterHubPortalState", new CharacterEnterHubPortalState());
            runner.PlayMusic = Music;
            tap.AddComponent<Button>().onClick.AddPersistentListener(runner, "TryMove");
            sounds.Set("audioPlayer", side.GetComponent<AudioPlayer>());
            ((UnityEvent)sounds.Get("onExitPortal")).AddPersistentListener(runner, "OnExitPortal");
            character.AddComponent<EventAgent>().Set("handlers", new[] { Handler(MoveEvent, runner, "OnMove"), Handler(MoveStartEvent, runner, "OnMoveStart"),
                Handler(RewindEvent, runner, "OnRewind"), Handler(FinishLevel, runner, "OnLevelFinished") });
            return runner;
        }

        /// <summary>
        /// A level: the character and the level's objects, placed along the ground from x 0 to the end at x 12; a UFO
        /// that abducts the good character in chapter 5, and in a chapter's last level the vines that grow at its end.
        /// </summary>
        private static void BuildCharacterLevel(string sceneName)
        {
            PlatformerCharacter2D runner = BuildCharacter(false);

            // The level's objects: a portal that opens its mask on the side the runner comes from, a spring floor, a
            // falling platform whose trigger the runner crosses, an ambient creature and the end of the level.
            var portal = Child(null, "Portal", new Vector3(3f, 0f, 0f));
            PortalController portalController = portal.AddComponent<PortalController>();
            portalController.maskLeft = Child(portal, "MaskLeft", Vector3.zero);
            portalController.maskRight = Child(portal, "MaskRight", Vector3.zero);
            portalController.maskLeft.SetActive(false);
            portalController.maskRight.SetActive(false);
            PortalAnimationEventHandler portalSounds = portal.AddComponent<PortalAnimationEventHandler>();
            portalSounds.audioPlayer = portal.AddComponent<AudioPlayer>().Set("setting", effectSetting);
            portalSounds.portalOpenAudio = portalSounds.portalCloseAudio = Footsteps;
            portalSounds.onPortalClose = new UnityEvent();
            portalSounds.onPortalClose.AddPersistentListener(portalController, "Reset");
            Trigger entry = AddTrigger<Trigger>(Child(portal, "Entry", Vector3.zero), Vector2.one);
            entry.OnTriggerEntered.AddPersistentListener(portalController, "EnablePortalMaskBasedOnTargetPositionDelay");
            entry.OnTriggerEntered.AddPersistentListener(portalSounds, "PortalOpen");
            AddTrigger<SpringFloorTrigger>(Child(null, "SpringFloor", new Vector3(6f, 0f, 0f)), Vector2.one).Set("springForce", new Vector2(0f, 500f)).Set("triggerOnceOnly", true);
            var platform = Child(null, "FallingPlatform", new Vector3(8f, -0.3f, 0f), GroundLayer);
            platform.isStatic = true;
            platform.AddComponent<BoxCollider2D>().size = new Vector2(2f, 0.4f);
            AddTrigger<FallingPlatformTrigger>(Child(null, "FallingPlatformTrigger", new Vector3(8f, 0f, 0f)), Vector2.one).Set("target", platform);
            var creatures = new GameObject[5];
            for (int i = 0; i < creatures.Length; i++)
            {
                (creatures[i] = Child(null, "Creature" + (i + 1), Vector3.zero)).SetActive(false);
            }
            Child(null, "CreatureManager", new Vector3(5f, 4f, 0f)).AddComponent<CreatureManager>().Set("Prefab1", creatures[0]).Set("Prefab2", creatures[1])
                .Set("Prefab3", creatures[2]).Set("Prefab4", creatures[3]).Set("Prefab5", creatures[4]);
            Trigger end = AddTrigger<Trigger>(Child(null, "LevelEnd", new Vector3(12f, 0f, 0f)), Vector2.one);
            end.OnTriggerEntered.AddPersistentListener(runner, "Portal");
            end.OnTriggerEntered.AddPersistentListener(FinishLevel, "InvokeGlobalAfter", 1f);

            var ufo = Child(null, "UFO", new Vector3(4f, 30f, 0f));
            UFOController abduction = ufo.AddComponent<UFOController>();
            (abduction.skeletonRenderer = ufo.AddComponent<SkeletonAnimation>()).skeleton.AddBone("caw");
            ufo.AddComponent<SpineAnimationExtension>();
            abduction.tapTrigger = Child(ufo, "TapTrigger", Vector3.zero);
            abduction.particle = Child(ufo, "Particle", Vector3.zero);
            abduction.particle.SetActive(false);
            abduction.tapTrigger.SetActive(false);
            AudioSource beam = Child(ufo, "Beam", Vector3.zero).AddComponent<AudioSource>();
            beam.clip = abduction.beamAudio = AudioClip.Create("Beam", 44100, 1, 44100, false);
            beam.loop = true;
            abduction.sceneControls = SceneControls;
            abduction.goodZee = Child(ufo, "GoodZee", new Vector3(0f, -10f, 0f)).transform;
            if (sceneName.EndsWith("Level8"))
            {
                var vines = Child(null, "EndChapterVines", Vector3.zero).AddComponent<EndChapterVineController>();
                vines.vineAnimators = new[] { Child(vines.gameObject, "Vine1", Vector3.zero).AddComponent<Animator>(), Child(vines.gameObject, "Vine2", Vector3.zero).AddComponent<Animator>() };
                vines.particles = new[] { Child(vines.gameObject, "Leaves", Vector3.zero) };
                vines.particles[0].SetActive(false);
                end.OnTriggerEntered.AddPersistentListener(vines, "StartVineAnimations");
            }
            Child(null, "BeachBall", new Vector3(2f, 1f, 0f)).AddComponent<BeachBall>();
            var background = Child(null, "Background", new Vector3(0f, 0f, 5f));
            Box<BoxCollider2D>(background, new Vector2(40f, 40f), true);
            ParticleTouch touch = background.AddComponent<ParticleTouch>();
            touch._particleSystem = Child(background, "Sparks", Vector3.zero).AddComponent<ParticleSystem>();
            touch.emitAmount = 3;
            touch.onClick = new UnityEvent();
            MaterialPropertyModifier wave = background.AddComponent<MaterialPropertyModifier>();
            wave.material = new Material(Shader.Find("Sprites/Default"));
            wave.propertyName = "_Wave";
            background.AddComponent<MeshRenderer>().sharedMaterial = wave.material;
            background.AddComponent<CommandBufferWave>();
            BuildWatcher();
            if (sceneName == LevelScene(9, 8)) BuildEnding();
        }

        /// <summary>
        /// A creature above the ground line whose spine eye looks at the selected block, or at the character once it is
        /// tapped to run until a rewind; its atlas material is drawn with the level's tinted one. Tapped three times before a
        /// rewind, it squeaks: the achievement is reported.
        /// </summary>
        private static void BuildWatcher()
        {
            var watcher = Child(null, "Watcher", new Vector3(-4f, 3f, 0f));
            MeshRenderer skin = watcher.AddComponent<MeshRenderer>();
            skin.sharedMaterial = new Material(Shader.Find("Spine/Skeleton")) { name = "WatcherAtlas" };
            ChangeSpineMaterial tint = watcher.AddComponent<ChangeSpineMaterial>();
            tint.materialToReplace = skin.sharedMaterial;
            tint.meterialIWantToUse = new Material(Shader.Find("Spine/Skeleton Tint")) { name = "WatcherTint" };
            tint.meshRenderer = skin;
            SpineBoneFollowMouse look = watcher.AddComponent<SpineBoneFollowMouse>();
            Spine.Bone eye = (look.skeletonRenderer = watcher.AddComponent<SkeletonAnimation>()).skeleton.AddBone("eye");
            eye.Rotation = 90f; // the eye bone points up
            eye.Update();
            look.boneName = "eye";
            AchievementUnlocker squeak = watcher.AddComponent<AchievementUnlocker>().Set("achievementID", "ACH_SQUEAK").Set("requiredTap", 3);
            watcher.AddComponent<EventAgent>().Set("handlers", new[] { Handler(MoveEvent, look, "SetMoving", true), Handler(RewindEvent, look, "SetMoving", false),
                Handler(RewindEvent, squeak, "ResetTapCount") });
        }

        /// <summary>The game's ending in its last level: the "Music Loop" and the grid pieces that collapse.</summary>
        private static void BuildEnding()
        {
            AudioSource loop = Child(null, "Music Loop", Vector3.zero).AddComponent<AudioSource>();
            loop.volume = 0f;
            var grid = Child(null, "Grid", Vector3.zero);
            EndingController ending = Child(null, "Ending", Vector3.zero).AddComponent<EndingController>();
            ending.topBlocks = new[] { Child(grid, "Top1", new Vector3(0f, 3f, 0f)).transform, Child(grid, "Top2", new Vector3(1f, 3f, 0f)).transform };
            ending.bottomBlocks = new[] { Child(grid, "Bottom1", new Vector3(0f, -3f, 0f)).transform };
            (ending.particlePrefab = Child(null, "Dust", Vector3.zero)).SetActive(false);
            ending.audioPlayer = ending.gameObject.AddComponent<AudioPlayer>().Set("setting", effectSetting);
            ending.impactCollection = Footsteps;
        }

        private static ComponentSnapshot.SnapshotState Snapshot(Component component)
        {
            return new ComponentSnapshot.SnapshotState().Set("component", component);
        }
    }
}
