using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

namespace Zenrovan.UserInput {

    /// <summary>
    /// Creates an object that uses the CrossPlatformInput system to manage user input
    /// </summary>
    [CreateAssetMenu(menuName = "Scriptable Object/Input/Cross Platform Input")]
    public class CrossPlatformUserInput : ScriptableObject, IInput {

        // The mouse position
        public Vector3 mousePosition {
            get { return CrossPlatformInputManager.mousePosition; }
        }

        // Axis input that is filtered by the system's dead zone
        public float GetAxis(string axis) {
            return CrossPlatformInputManager.GetAxis(axis);
        }

        // Axis input with zero filter
        public float GetAxisRaw(string axis) {
            return CrossPlatformInputManager.GetAxisRaw(axis);
        }

        // Returns if a button is being pressed
        public bool GetButton(string buttonName) {
            return CrossPlatformInputManager.GetButton(buttonName);
        }

        // Returns on the first frame a button is pressed
        public bool GetButtonDown(string buttonName) {
            return CrossPlatformInputManager.GetButtonDown(buttonName);
        }

        // Returns on the last frame a button is pressed
        public bool GetButtonUp(string buttonName) {
            return CrossPlatformInputManager.GetButtonUp(buttonName);
        }
    }
}
