// Stand-in for the Rewired input plug-in: players whose action values the host or a test sets; controllers are plain holders.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public enum ControllerType { Keyboard, Mouse, Joystick, Custom }

    public abstract class Controller
    {
        protected Controller(int id, string name) { this.id = id; this.name = name; }
        public int id { get; }
        public string name { get; }
        public abstract ControllerType type { get; }
    }

    public class Joystick : Controller
    {
        public Joystick(int id, string name) : base(id, name) { }
        public override ControllerType type => ControllerType.Joystick;
    }

    /// <summary>Rewired's entry point. Players are made on first request; joysticks are connected with the stand-in-only
    /// ReInput.controllers.Connect; the stand-in-only Clear forgets both.</summary>
    public static class ReInput
    {
        public static PlayerHelper players { get; private set; } = new PlayerHelper();
        public static ControllerHelper controllers { get; private set; } = new ControllerHelper();

        /// <summary>Stand-in-only: forgets every player, action value and joystick.</summary>
        public static void Clear() { players = new PlayerHelper(); controllers = new ControllerHelper(); }

        public sealed class PlayerHelper
        {
            private readonly Dictionary<int, Player> byId = new Dictionary<int, Player>();
            public Player GetPlayer(int playerId) => byId.TryGetValue(playerId, out Player p) ? p : byId[playerId] = new Player(playerId);
        }

        public sealed class ControllerHelper
        {
            private readonly List<Joystick> joysticks = new List<Joystick>();
            private Controller lastActive;

            public int joystickCount => joysticks.Count;
            public IList<Joystick> Joysticks => joysticks.AsReadOnly();
            public T GetLastActiveController<T>() where T : Controller => lastActive as T;

            /// <summary>Stand-in-only: connects a joystick, which becomes the last active controller.</summary>
            public Joystick Connect(string name)
            {
                var joystick = new Joystick(joysticks.Count, name);
                joysticks.Add(joystick);
                lastActive = joystick;
                return joystick;
            }
        }
    }

    /// <summary>A player. Each action has a value (buttons 1 or 0, axes -1..1) set with the stand-in-only SetAction; the
    /// action's button is pressed while the value is positive and its negative button while it is negative. A press that
    /// starts between frames or during frame N reads as Down in the next frame only, and as a timed press once held that
    /// many seconds of unscaled time since it was set.</summary>
    public class Player
    {
        private sealed class Action { public float value; public int sign, signFrame; public float signTime; }

        private readonly Dictionary<string, Action> actions = new Dictionary<string, Action>();

        internal Player(int id) { this.id = id; }

        public int id { get; }
        public ControllerHelper controllers { get; } = new ControllerHelper();

        /// <summary>Stand-in-only: sets an action's value.</summary>
        public void SetAction(string actionName, float value)
        {
            if (!actions.TryGetValue(actionName, out Action action)) actions[actionName] = action = new Action();
            int sign = Math.Sign(value);
            if (sign != action.sign) { action.sign = sign; action.signFrame = Time.frameCount; action.signTime = Time.unscaledTime; }
            action.value = value;
        }

        public float GetAxis(string actionName) => actions.TryGetValue(actionName, out Action a) ? a.value : 0f;
        public bool GetButtonDown(string actionName) => Down(actionName, 1);
        public bool GetNegativeButtonDown(string actionName) => Down(actionName, -1);
        public bool GetButtonTimedPress(string actionName, float time) => Held(actionName, 1, time);
        public bool GetNegativeButtonTimedPress(string actionName, float time) => Held(actionName, -1, time);

        private bool Down(string name, int sign) => actions.TryGetValue(name, out Action a) && a.sign == sign && a.signFrame == Time.frameCount - 1;
        private bool Held(string name, int sign, float time) =>
            actions.TryGetValue(name, out Action a) && a.sign == sign && Time.frameCount > a.signFrame && Time.unscaledTime - a.signTime >= time;

        public sealed class ControllerHelper
        {
            private readonly List<Joystick> joysticks = new List<Joystick>();

            public int joystickCount => joysticks.Count;
            public IList<Joystick> Joysticks => joysticks.AsReadOnly();

            public void AddController(Controller controller, bool removeFromOtherPlayers)
            {
                if (!(controller is Joystick joystick) || joysticks.Contains(joystick)) return;
                joysticks.Add(joystick);
            }
        }
    }
}
