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

        // The mouse position
        public Vector3 mousePosition {
            get { return Input.mousePosition; }
        }

        public void SetAxis(string axis, float value) {
            input[axis] = value;
        }

        // Axis input that is filtered by the system's dead zone
        public float GetAxis(string axis) {
            return input[axis];
        }

        // Axis input with zero filter
        public float GetAxisRaw(string axis) {
            return input[axis];
        }

        // Returns if a button is being pressed
        public bool GetButton(string buttonName) {
            return input[buttonName] == 0 ? false : true;
        }

        // Returns on the first frame a button is pressed
        public bool GetButtonDown(string buttonName) {
            return input[buttonName] == 0 ? false : true;
        }

        // Returns on the last frame a button is pressed
        public bool GetButtonUp(string buttonName) {
            return input[buttonName] == 1 ? false : true;
        }
    }

}
