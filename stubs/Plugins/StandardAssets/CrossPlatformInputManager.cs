// Stand-in for Unity Standard Assets' CrossPlatformInput: virtual axes, buttons and mouse, falling back to UnityEngine.Input.
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    /// <summary>Virtual input that code sets: an axis or button set once reads its virtual value from then on, any other
    /// name is read from UnityEngine.Input; the mouse position is virtual once either coordinate is set. A button pressed
    /// or released during frame N (or between frames) reads as Down or Up in frame N + 1 only. Set* never throw.
    /// The stand-in-only Clear forgets every virtual value.</summary>
    public static class CrossPlatformInputManager
    {
        private sealed class VirtualButton { public bool held; public int pressedFrame = -2, releasedFrame = -2; }

        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private static readonly Dictionary<string, VirtualButton> buttons = new Dictionary<string, VirtualButton>();
        private static bool virtualMouse;
        private static Vector3 virtualMousePosition;

        public static Vector3 mousePosition => virtualMouse ? virtualMousePosition : Input.mousePosition;

        public static float GetAxis(string name) => axes.TryGetValue(name, out float value) ? value : Input.GetAxis(name);
        public static float GetAxisRaw(string name) => axes.TryGetValue(name, out float value) ? value : Input.GetAxisRaw(name);
        public static bool GetButton(string name) => buttons.TryGetValue(name, out VirtualButton b) ? b.held : Input.GetButton(name);
        public static bool GetButtonDown(string name) => buttons.TryGetValue(name, out VirtualButton b) ? b.pressedFrame == Time.frameCount - 1 : Input.GetButtonDown(name);
        public static bool GetButtonUp(string name) => buttons.TryGetValue(name, out VirtualButton b) ? b.releasedFrame == Time.frameCount - 1 : Input.GetButtonUp(name);

        public static void SetAxis(string name, float value) => axes[name] = value;
        public static void SetAxisPositive(string name) => axes[name] = 1f;
        public static void SetAxisNegative(string name) => axes[name] = -1f;
        public static void SetAxisZero(string name) => axes[name] = 0f;

        public static void SetButtonDown(string name)
        {
            VirtualButton button = Button(name);
            if (button.held) return;
            button.held = true;
            button.pressedFrame = Time.frameCount;
        }

        public static void SetButtonUp(string name)
        {
            VirtualButton button = Button(name);
            button.held = false;
            button.releasedFrame = Time.frameCount;
        }

        public static void SetVirtualMousePositionX(float f) { virtualMouse = true; virtualMousePosition.x = f; }
        public static void SetVirtualMousePositionY(float f) { virtualMouse = true; virtualMousePosition.y = f; }

        /// <summary>Stand-in-only: forgets every virtual axis, button and the virtual mouse.</summary>
        public static void Clear() { axes.Clear(); buttons.Clear(); virtualMouse = false; virtualMousePosition = Vector3.zero; }

        private static VirtualButton Button(string name) => buttons.TryGetValue(name, out VirtualButton b) ? b : buttons[name] = new VirtualButton();
    }
}
