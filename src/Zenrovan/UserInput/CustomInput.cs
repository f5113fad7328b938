using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

namespace Zenrovan.UserInput {

    /// <summary>
    /// Used for creating custom input objects, 1 is true 0 is false unless axis
    /// </summary>
    [CreateAssetMenu(menuName = "Scriptable Object/Input/Custom Input")]
    public class CustomInput : ScriptableObject, IInput {

        // The input device
        private Dictionary<string, float> input = new Dictionary<string, float>();
        // The frame each button was last pressed or released in, read as down or up in the frame after
        private Dictionary<string, int> changedFrames = new Dictionary<string, int>();

        // The mouse position
        public Vector3 mousePosition {
            get { return Input.mousePosition; }
        }

        public void SetAxis(string axis, float value) {
            if ((GetAxis(axis) == 0) != (value == 0)) {
                changedFrames[axis] = Time.frameCount;
            }
            input[axis] = value;
        }

        // Axis input that is filtered by the system's dead zone
        public float GetAxis(string axis) {
            return input.TryGetValue(axis, out float value) ? value : 0;
        }

        // Axis input with zero filter
        public float GetAxisRaw(string axis) {
            return input.TryGetValue(axis, out float value) ? value : 0;
        }

        // Returns if a button is being pressed
        public bool GetButton(string buttonName) {
            return GetAxis(buttonName) == 0 ? false : true;
        }

        // Returns on the first frame a button is pressed
        public bool GetButtonDown(string buttonName) {
            return GetButton(buttonName) && changedFrames.TryGetValue(buttonName, out int frame) && frame == Time.frameCount - 1;
        }

        // Returns on the last frame a button is pressed
        public bool GetButtonUp(string buttonName) {
            return !GetButton(buttonName) && changedFrames.TryGetValue(buttonName, out int frame) && frame == Time.frameCount - 1;
        }
    }

}
