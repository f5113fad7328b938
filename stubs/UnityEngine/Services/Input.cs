// Stand-in for Unity's Input class (Unity's engine is not available here): input state the host or a test sets through stand-in-only setters, read through Unity's API.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Unity's Input. The host or a test sets the state with the stand-in-only Set* methods; held state (keys,
    /// buttons, axes, mouse position, touches, acceleration, orientation) reads back at once, while the edges (GetKeyDown/Up,
    /// GetButtonDown/Up, GetMouseButtonDown/Up, anyKeyDown), the mouse and scroll deltas and touch phase changes are made
    /// per frame by NextFrame, which the frame loop calls at the start of each frame: a change made between frames shows
    /// as Down/Up for exactly the next frame.
    /// Unity's default virtual buttons are bound as in its default input settings (Horizontal/Vertical to the arrows and
    /// WASD, Fire1/2/3 to left ctrl/alt/shift and mouse 0/1/2, Jump to space, Submit to return/enter/space/joystick
    /// button 0, Cancel to escape/joystick button 1; "Mouse X"/"Mouse Y" follow the mouse, "Mouse ScrollWheel" the wheel).
    /// GetAxis is not smoothed: it equals GetAxisRaw.</summary>
    public static class Input
    {
        private sealed class Switches<T>
        {
            private readonly HashSet<T> held, pendingDown, pendingUp, down, up;
            public Switches(IEqualityComparer<T> comparer = null)
            {
                held = new HashSet<T>(comparer); pendingDown = new HashSet<T>(comparer); pendingUp = new HashSet<T>(comparer);
                down = new HashSet<T>(comparer); up = new HashSet<T>(comparer);
            }
            public void Set(T key, bool on) { if (on ? held.Add(key) : held.Remove(key)) (on ? pendingDown : pendingUp).Add(key); }
            public bool Held(T key) => held.Contains(key);
            public bool Down(T key) => down.Contains(key);
            public bool Up(T key) => up.Contains(key);
            public bool AnyHeld => held.Count > 0;
            public bool AnyDown => down.Count > 0;
            public void NextFrame() { Move(pendingDown, down); Move(pendingUp, up); }
            public void Clear() { held.Clear(); pendingDown.Clear(); pendingUp.Clear(); down.Clear(); up.Clear(); }
            private static void Move(HashSet<T> from, HashSet<T> to) { to.Clear(); to.UnionWith(from); from.Clear(); }
        }

        private static readonly KeyCode[] None = new KeyCode[0];
        private static readonly Dictionary<string, (KeyCode[] negative, KeyCode[] positive)> bindings = new Dictionary<string, (KeyCode[], KeyCode[])>
        {
            ["Horizontal"] = (new[] { KeyCode.LeftArrow, KeyCode.A }, new[] { KeyCode.RightArrow, KeyCode.D }),
            ["Vertical"] = (new[] { KeyCode.DownArrow, KeyCode.S }, new[] { KeyCode.UpArrow, KeyCode.W }),
            ["Fire1"] = (None, new[] { KeyCode.LeftControl, KeyCode.Mouse0 }),
            ["Fire2"] = (None, new[] { KeyCode.LeftAlt, KeyCode.Mouse1 }),
            ["Fire3"] = (None, new[] { KeyCode.LeftShift, KeyCode.Mouse2 }),
            ["Jump"] = (None, new[] { KeyCode.Space }),
            ["Submit"] = (None, new[] { KeyCode.Return, KeyCode.KeypadEnter, KeyCode.Space, KeyCode.JoystickButton0 }),
            ["Cancel"] = (None, new[] { KeyCode.Escape, KeyCode.JoystickButton1 }),
        };

        private static readonly Switches<KeyCode> keys = new Switches<KeyCode>();
        private static readonly Switches<string> buttons = new Switches<string>(StringComparer.Ordinal);
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>(StringComparer.Ordinal);
        private static readonly List<Touch> touchList = new List<Touch>();
        private static bool touchesSetThisFrame, mouseSeen;
        private static Vector3 mouseAtLastFrame;
        private static Vector2 pendingScroll, mouseDelta;

        // ---- Unity API ----
        public static Vector3 mousePosition { get; private set; }
        public static Vector2 mouseScrollDelta { get; private set; }
        public static bool mousePresent => true;
        public static Vector3 acceleration { get; private set; }
        public static DeviceOrientation deviceOrientation { get; private set; } = DeviceOrientation.Unknown;
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool touchSupported => true;
        public static Touch[] touches => touchList.ToArray();
        public static int touchCount => touchList.Count;
        public static bool anyKey => keys.AnyHeld || buttons.AnyHeld;
        public static bool anyKeyDown => keys.AnyDown || buttons.AnyDown;

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= touchList.Count) throw new ArgumentException("Index out of bounds.");
            return touchList[index];
        }

        public static bool GetKey(KeyCode key) => AnyAlias(key, keys.Held);
        public static bool GetKeyDown(KeyCode key) => AnyAlias(key, keys.Down);
        public static bool GetKeyUp(KeyCode key) => AnyAlias(key, keys.Up);
        public static bool GetKey(string name) => GetKey(KeyFromName(name));
        public static bool GetKeyDown(string name) => GetKeyDown(KeyFromName(name));
        public static bool GetKeyUp(string name) => GetKeyUp(KeyFromName(name));

        public static bool GetMouseButton(int button) => keys.Held(MouseKey(button));
        public static bool GetMouseButtonDown(int button) => keys.Down(MouseKey(button));
        public static bool GetMouseButtonUp(int button) => keys.Up(MouseKey(button));

        /// <summary>A virtual button: held when set with SetButton or when one of its bound keys is held. Unknown names are never held.</summary>
        public static bool GetButton(string buttonName) => buttons.Held(buttonName) || AnyBound(buttonName, GetKey);
        public static bool GetButtonDown(string buttonName) => buttons.Down(buttonName) || AnyBound(buttonName, GetKeyDown);
        public static bool GetButtonUp(string buttonName) => buttons.Up(buttonName) || AnyBound(buttonName, GetKeyUp);

        /// <summary>A named axis: the value set with SetAxis if not 0, else -1/0/1 from its bound keys, else the mouse's
        /// "Mouse X"/"Mouse Y" (pixels moved since the last frame times 0.1) or "Mouse ScrollWheel" (wheel delta times 0.1). Unknown names read 0.</summary>
        public static float GetAxis(string axisName) => GetAxisRaw(axisName);
        public static float GetAxisRaw(string axisName)
        {
            if (axes.TryGetValue(axisName, out float value) && value != 0f) return value;
            if (bindings.TryGetValue(axisName, out var bound) && bound.negative.Length > 0)
                return (Array.Exists(bound.positive, GetKey) ? 1f : 0f) - (Array.Exists(bound.negative, GetKey) ? 1f : 0f);
            switch (axisName)
            {
                case "Mouse X": return mouseDelta.x * 0.1f;
                case "Mouse Y": return mouseDelta.y * 0.1f;
                case "Mouse ScrollWheel": return mouseScrollDelta.y * 0.1f;
                default: return 0f;
            }
        }

        /// <summary>Releases every key, button and axis, as Unity's ResetInputAxes does.</summary>
        public static void ResetInputAxes()
        {
            keys.Clear(); buttons.Clear(); axes.Clear();
        }

        // ---- stand-in-only setters ----
        public static void SetKey(KeyCode key, bool pressed) => keys.Set(key, pressed);
        public static void SetKey(string keyName, bool pressed) => keys.Set(KeyFromName(keyName), pressed);
        public static void SetMouseButton(int button, bool pressed) => keys.Set(MouseKey(button), pressed);
        public static void SetButton(string buttonName, bool pressed) => buttons.Set(buttonName, pressed);
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;
        public static void SetMousePosition(Vector3 position) => mousePosition = position;
        /// <summary>The wheel's movement, reported as mouseScrollDelta during the next frame only.</summary>
        public static void SetMouseScrollDelta(Vector2 delta) => pendingScroll = delta;
        public static void SetAcceleration(Vector3 value) => acceleration = value;
        public static void SetDeviceOrientation(DeviceOrientation value) => deviceOrientation = value;
        /// <summary>Replaces the touches, readable at once and through the next frame. Touches not replaced before a later
        /// frame go on as a device reports them: Began and Moved become Stationary with no delta, Ended and Canceled are removed.</summary>
        public static void SetTouches(params Touch[] touches)
        {
            touchList.Clear();
            if (touches != null) touchList.AddRange(touches);
            touchesSetThisFrame = true;
        }
        /// <summary>Clears all input: keys, buttons, axes, touches, mouse, acceleration and orientation.</summary>
        public static void Clear()
        {
            ResetInputAxes();
            touchList.Clear();
            touchesSetThisFrame = mouseSeen = false;
            mousePosition = mouseAtLastFrame = acceleration = default;
            mouseScrollDelta = pendingScroll = mouseDelta = default;
            deviceOrientation = DeviceOrientation.Unknown;
        }

        /// <summary>Called by the frame loop at the start of each frame.</summary>
        internal static void NextFrame()
        {
            keys.NextFrame();
            buttons.NextFrame();
            mouseScrollDelta = pendingScroll;
            pendingScroll = default;
            Vector3 position = mousePosition;
            mouseDelta = mouseSeen ? new Vector2(position.x - mouseAtLastFrame.x, position.y - mouseAtLastFrame.y) : default;
            mouseAtLastFrame = position;
            mouseSeen = true;
            if (touchesSetThisFrame) { touchesSetThisFrame = false; return; }
            touchList.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < touchList.Count; i++)
            {
                Touch touch = touchList[i];
                touch.phase = TouchPhase.Stationary;
                touch.deltaPosition = default;
                touchList[i] = touch;
            }
        }

        // ---- helpers ----
        private static KeyCode MouseKey(int button)
        {
            if (button < 0 || button > 6) throw new ArgumentException("Invalid mouseButton index " + button);
            return KeyCode.Mouse0 + button;
        }

        // JoystickButtonN means button N of any joystick.
        private static bool AnyAlias(KeyCode key, Func<KeyCode, bool> test)
        {
            if (test(key)) return true;
            int n = key - KeyCode.JoystickButton0;
            if (n < 0 || n >= 20) return false;
            for (int joystick = 0; joystick < 8; joystick++)
                if (test(KeyCode.Joystick1Button0 + joystick * 20 + n)) return true;
            return false;
        }

        private static bool AnyBound(string name, Predicate<KeyCode> test) =>
            bindings.TryGetValue(name, out var bound) && (Array.Exists(bound.positive, test) || Array.Exists(bound.negative, test));

        private static readonly Dictionary<string, KeyCode> keyNames = new Dictionary<string, KeyCode>
        {
            ["up"] = KeyCode.UpArrow, ["down"] = KeyCode.DownArrow, ["left"] = KeyCode.LeftArrow, ["right"] = KeyCode.RightArrow,
            ["enter"] = KeyCode.KeypadEnter, ["[+]"] = KeyCode.KeypadPlus, ["[-]"] = KeyCode.KeypadMinus, ["[*]"] = KeyCode.KeypadMultiply,
            ["[/]"] = KeyCode.KeypadDivide, ["[.]"] = KeyCode.KeypadPeriod, ["[equals]"] = KeyCode.KeypadEquals,
            ["left ctrl"] = KeyCode.LeftControl, ["right ctrl"] = KeyCode.RightControl, ["left cmd"] = KeyCode.LeftCommand,
            ["right cmd"] = KeyCode.RightCommand, ["alt gr"] = KeyCode.AltGr, ["sys req"] = KeyCode.SysReq,
        };

        /// <summary>Unity's key names: "a", "1", "space", "left shift", "up", "[1]", "f1", "mouse 0", "joystick button 0", "joystick 1 button 0"...</summary>
        private static KeyCode KeyFromName(string name)
        {
            if (name == null) throw new ArgumentNullException(nameof(name));
            string n = name.Trim().ToLowerInvariant();
            if (n.Length == 1 && n[0] > 32 && n[0] < 127 && Enum.IsDefined(typeof(KeyCode), (int)n[0])) return (KeyCode)n[0];
            if (keyNames.TryGetValue(n, out KeyCode named)) return named;
            if (n.Length == 3 && n[0] == '[' && n[2] == ']' && char.IsDigit(n[1])) return KeyCode.Keypad0 + (n[1] - '0');
            string[] parts = n.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 2 && parts[0] == "mouse" && int.TryParse(parts[1], out int mouse) && mouse >= 0 && mouse <= 6) return KeyCode.Mouse0 + mouse;
            if (parts.Length == 3 && parts[0] == "joystick" && parts[1] == "button" && int.TryParse(parts[2], out int b) && b >= 0 && b < 20)
                return KeyCode.JoystickButton0 + b;
            if (parts.Length == 4 && parts[0] == "joystick" && parts[2] == "button" && int.TryParse(parts[1], out int j) && j >= 1 && j <= 8
                && int.TryParse(parts[3], out int jb) && jb >= 0 && jb < 20)
                return KeyCode.Joystick1Button0 + (j - 1) * 20 + jb;
            if (n.Length > 1 && char.IsLetter(n[0]) && n.IndexOf(',') < 0 && Enum.TryParse(n.Replace(" ", ""), true, out KeyCode parsed)) return parsed;
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }
    }
}
