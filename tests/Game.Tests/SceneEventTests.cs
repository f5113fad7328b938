/*
 * Checks how scene objects receive events and react to them. An overlap query reaches event agents
 * by radius and layer, and context targeters snap or ease toward a context object. Animator state
 * behaviours set parameters and send messages, the transition shows the chapter card for a
 * chapter's first level, and preference calls write to PlayerPrefs or to the save manager. Each
 * test builds its objects, often inside StandIn.Build, and drives them through public calls or
 * StandIn.Step frames. It then asserts on the calls a Receiver recorded, on positions, animator
 * parameters or stored values.
 */
using System.Collections.Generic;
using Host;
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using Zenrovan;
using Zenrovan.Context;
using Zenrovan.Events;
using Zenrovan.Utility;

namespace Game.Tests
{
    /// <summary>Events reaching objects in the scene: by overlap, through the context, from animator states; the level transition; preferences from events (02.12, 02.16, 02.17, 02.22, 02.24, 02.25, 02.28).</summary>
    public class SceneEventTests : EngineTest
    {
        /// <summary>
        /// Records, in order, each method reached on it, so a test can count deliveries. Entered is
        /// private, so only a call by name, such as a Unity message, can reach it.
        /// </summary>
        public class Receiver : MonoBehaviour
        {
            public List<string> calls = new List<string>();
            public void Hit() { calls.Add("Hit"); }
            private void Entered() { calls.Add("Entered"); }
        }

        /// <summary>
        /// Builds one agent: a collider of the requested kind, a Receiver, and an EventAgent whose
        /// only handler maps key to a persistent call to Receiver.Hit. The returned Receiver is
        /// assigned inside the build callback, so it stays null until StandIn.Build has run that
        /// callback.
        /// </summary>
        private static Receiver Agent(string name, Vector3 position, GlobalEvent key, bool is2D, int layer)
        {
            Receiver receiver = null;
            StandIn.Build(() =>
            {
                // The layer decides whether the overlap's layer mask can include this agent.
                var go = new GameObject(name) { layer = layer };
                go.transform.position = position;
                // 2D and 3D physics are separate in Unity, so a 2D overlap finds only circle
                // colliders and a 3D overlap only box colliders.
                if (is2D) go.AddComponent<CircleCollider2D>();
                else go.AddComponent<BoxCollider>();
                receiver = go.AddComponent<Receiver>();
                var handler = new EventHandlerAdvanced { eventKey = key, eventHandler = new UnityEvent() };
                // The persistent listener names the method "Hit", so invoking the event calls
                // Receiver.Hit on this receiver.
                handler.eventHandler.AddPersistentListener(receiver, "Hit");
                go.AddComponent<EventAgent>().Set("handlers", new[] { handler });
            });
            return receiver;
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void OverlapSendsTheEventToAgentsInItsRadiusAndLayers(bool is2D)
        {
            GlobalEvent key = ScriptableObject.CreateInstance<GlobalEvent>();
            Receiver near = Agent("Near", new Vector3(1f, 0f, 0f), key, is2D, 0);
            Receiver far = Agent("Far", new Vector3(5f, 0f, 0f), key, is2D, 0);
            Receiver masked = Agent("Masked", new Vector3(0f, 1f, 0f), key, is2D, 8);
            // The overlap object sits at the origin with radius 1 and mask 1, which is bit 0,
            // layer 0 only. Near is at distance 1 on layer 0, so it is reached. Far is at distance
            // 5, outside the radius. Masked is at distance 1 but on layer 8 (mask bit 256), so the
            // mask excludes it.
            var overlap = new GameObject("Overlap").AddComponent<OverlapEvent>().Set("radius", 1f).Set("is2D", is2D).Set("layerMask", (LayerMask)1);
            overlap.InvokeOverlap(key);
            // Exactly one entry: the matching agent got the event once, not once per collider or
            // per pass.
            Assert.Equal(new[] { "Hit" }, near.calls);
            Assert.Empty(far.calls);
            Assert.Empty(masked.calls);
        }

        [Fact]
        public void TargeterFollowsTheContextObject()
        {
            // One context manager feeds both listeners, so a single Set moves both targeters.
            ContextManager context = ScriptableObject.CreateInstance<ContextManager>();
            var target = new GameObject("Target");
            target.transform.position = new Vector3(3f, 2f, 0f);
            ContextTargeter follower = null, mover = null;
            StandIn.Build(() =>
            {
                var follow = new GameObject("Follower");
                follow.AddComponent<ContextListener>().Set("contextManager", context);
                follower = follow.AddComponent<ContextTargeter>();
                var move = new GameObject("Mover");
                move.AddComponent<Rigidbody>();
                move.AddComponent<ContextListener>().Set("contextManager", context);
                // The mover has a Rigidbody and animates over 0.5 s, unlike the follower, which
                // carries no animation settings.
                mover = move.AddComponent<ContextTargeter>().Set("animateMovement", true).Set("moveDuration", 0.5f);
            });
            var logs = new List<string>();
            // Captures log messages so the test can later see that a bad context value was
            // reported.
            Application.logMessageReceived += (message, trace, type) => logs.Add(message);
            context.Set(target);
            // One frame is enough for the non-animated follower to land exactly on the target.
            StandIn.Step();
            Assert.Equal(target.transform.position, follower.transform.position);
            StandIn.Step(40);
            // After 40 more frames the mover must be between 0.01 and 0.3 away: it has moved
            // close, but it has not jumped exactly onto the target.
            Assert.InRange(Vector3.Distance(target.transform.position, mover.transform.position), 0.01f, 0.3f);

            // A string is not a GameObject, so the targeter is expected to log rather than move.
            context.Set("not an object");
            Assert.NotEmpty(logs);
        }

        [Fact]
        public void StateMachineBehavioursFollowTheLevelAndSendMessages()
        {
            Load(GameScenes.LevelScene(2, 5));
            Animator vines = null, prologueVines = null;
            Receiver receiver = null, bed = null;
            StandIn.Build(() =>
            {
                var go = new GameObject("Vines");
                receiver = go.AddComponent<Receiver>();
                bed = new GameObject("Bed").AddComponent<Receiver>();
                // Vines is made a child of Bed so that an upward message can reach Bed as well.
                go.transform.SetParent(bed.transform);
                vines = go.AddComponent<Animator>();
                vines.AddBehaviour(ScriptableObject.CreateInstance<EvilVineStateMachine>().Set("sceneControls", GameScenes.SceneControls));
                // With animationCount 3, the Variant parameter must fall in 0 to 2 inclusive.
                vines.AddBehaviour(ScriptableObject.CreateInstance<RandomStateMachine>().Set("parameterName", "Variant").Set("animationCount", 3));
                vines.AddBehaviour(ScriptableObject.CreateInstance<StateMachineEvents>().Set("onStateEnterMethod", "Entered"), "Grow");
                // Wilt uses SendMessageUpwards, which calls Entered on Vines and then on each
                // ancestor. Grow calls it on Vines only.
                vines.AddBehaviour(ScriptableObject.CreateInstance<StateMachineEvents>().Set("onStateEnterMethod", "Entered").Set("sendMessageUpwards", true), "Wilt");
            });
            // The vine behaviour writes a level value into the Level parameter; for this loaded
            // scene the test expects 6.
            Assert.Equal(6, vines.GetInteger("Level"));
            Assert.InRange(vines.GetInteger("Variant"), 0, 2);
            vines.Play("Grow");
            Assert.Equal(new[] { "Entered" }, receiver.calls);
            vines.Play("Wilt");
            // Vines now has two entries (Grow, Wilt), and Bed has one, which came only from the
            // upward send.
            Assert.Equal(new[] { "Entered", "Entered" }, receiver.calls);
            Assert.Equal(new[] { "Entered" }, bed.calls);

            Load("PrologueLevel");
            StandIn.Build(() =>
            {
                var go = new GameObject("PrologueVines");
                var plant = new GameObject("Plant");
                plant.transform.SetParent(go.transform);
                plant.AddComponent<SpriteRenderer>();
                prologueVines = go.AddComponent<Animator>();
                prologueVines.AddBehaviour(ScriptableObject.CreateInstance<EvilVineStateMachine>().Set("sceneControls", GameScenes.SceneControls));
            });
            // In the prologue level, the vine behaviour is expected to hide its child sprite
            // renderer.
            Assert.False(prologueVines.GetComponentInChildren<SpriteRenderer>().enabled);
        }

        [Fact]
        public void TransitionShowsTheChapterCardForAChaptersFirstLevel()
        {
            ContextManager context = ScriptableObject.CreateInstance<ContextManager>();
            TransitionController transition = new GameObject("Transition").AddComponent<TransitionController>();
            transition.sceneControls = GameScenes.SceneControls;
            transition.contextManager = context;
            foreach (string card in new[] { "Chapter", "Load" })
            {
                // Both cards start inactive, so activeSelf afterwards shows that Show chose and
                // enabled the chapter card.
                var go = new GameObject(card, typeof(DeviceOrientationUIFlip), typeof(Animator));
                go.SetActive(false);
                if (card == "Chapter") transition.chapterTransition = go; else transition.loadTransition = go;
            }
            // Puts the scene data named C3Level1 into the context, or null if the scene controls
            // hold no such list.
            context.Set(GameScenes.SceneControls.Get("scenes") is List<Zenrovan.SceneUtility.SceneData> scenes ? scenes.Find(s => s.name == "C3Level1") : null);
            transition.Show();
            Assert.True(transition.chapterTransition.activeSelf);
            Assert.True(transition.chapterTransition.GetComponent<Animator>().GetBool("Show"));
            // For a chapter's first level, only the chapter card is shown, with its Show flag set;
            // the load card stays off.
            Assert.False(transition.loadTransition.activeSelf);
        }

        [Fact]
        public void PreferenceControlWritesToTheChosenStore()
        {
            PreferenceControl prefs = ScriptableObject.CreateInstance<PreferenceControl>().Set("preference", "Counter");
            prefs.SetTrue("Sound");
            prefs.Increment("Counter");
            prefs.Increment("Counter");
            // Two increments and one decrement leave Counter at 1. SetTrue stores 1 for Sound.
            prefs.Deccrement("Counter");
            Assert.Equal(1, PlayerPrefs.GetInt("Sound"));
            Assert.Equal(1, PlayerPrefs.GetInt("Counter"));

            prefs.Set("useGameSaveManager", true);
            prefs.SetFalse("Sound");
            // The default of 5 would come back if nothing had been written, so 0 proves SetFalse
            // went to the save manager.
            Assert.Equal(0, Singleton<GameSaveManager>.Instance.GetInt("Sound", 5));
            prefs.Reset();
            // With the save manager chosen, Reset is still expected to leave no Counter key, the
            // one named in preference, in PlayerPrefs.
            Assert.False(PlayerPrefs.HasKey("Counter"));
        }
    }
}
