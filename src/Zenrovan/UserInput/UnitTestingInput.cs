/*
 * Serves fixed axis and button values set in the inspector to anything reading the IInput methods.
 * Each getter looks up its key in a dictionary that is built on first access from the serialized
 * arrays. All three button getters read the same stored bool: down matches held, and up is its
 * inverse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

namespace Zenrovan.UserInput {

    //Test Script
    public class UnitTestingInput : MonoBehaviour, IInput {

        [Tooltip("Different axis inputs")]
        [SerializeField]
        private AxisInput[] axisInputs;
        [Tooltip("Different button inputs")]
        [SerializeField]
        private ButtonInput[] buttonInputs;
        //Sets of axis and button inputs
        private Dictionary<string, AxisInput> axis;
        /// <summary>
        /// Built once, on first read, by pairing each entry's key with the entry itself, and then
        /// cached for later calls.
        /// </summary>
        private Dictionary<string, AxisInput> Axis {
            get {
                if (axis == null) {
                    axis = axis.Initialize(axisInputs.Select(input => input.key).ToArray(), axisInputs);
                }
                return axis;
            }
        }

        private Dictionary<string, ButtonInput> buttons;
        private Dictionary<string, ButtonInput> Buttons {
            get {
                if (buttons == null) {
                    buttons = buttons.Initialize(buttonInputs.Select(input => input.key).ToArray(), buttonInputs);
                }
                return buttons;
            }
        }

        //An axis input
        [Serializable]
        private struct AxisInput {
            public string key;
            public float value;
            public float changeDelay;
        }

        //An button input
        [Serializable]
        private struct ButtonInput {
            public string key;
            public bool value;
            public float changeDelay;
        }

        public Vector3 mousePosition {
            get { return CrossPlatformInputManager.mousePosition; }
        }

        public float GetAxis(string axis) {
            // A key with no matching entry throws KeyNotFoundException from the dictionary
            // indexer.
            return Axis[axis].value;
        }

        public float GetAxisRaw(string axis) {
            return Axis[axis].value;
        }

        public bool GetButton(string buttonName) {
            return Buttons[buttonName].value;
        }

        public bool GetButtonDown(string buttonName) {
            // Reports true on every frame while the stored value is true, not just on the first
            // one.
            return Buttons[buttonName].value;
        }

        public bool GetButtonUp(string buttonName) {
            // True whenever the stored value is false, so a button set to false reads as up on
            // every frame.
            return !Buttons[buttonName].value;
        }
    }
}
