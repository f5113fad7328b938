using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

namespace Zenrovan.UserInput {

    /// <summary>
    /// Creates an object that we used to calculate axis input based off of the accelerometer device
    /// </summary>
    [CreateAssetMenu(menuName = "Scriptable Object/Input/Accelerometer Input")]
    public class AccelerometerInput : ScriptableObject, IInput {

        [Tooltip("If we should debug this object")]
        [SerializeField]
        private bool debug;
        [Tooltip("If we should read the raw values from the accelerometer or translate them")]
        [SerializeField]
        private bool readRawValues;
        [SerializeField]
        [Tooltip("If we want to force read from the accelerometer (needed for UnityRemote)")]
        private bool accelerometerOverride;
        [SerializeField]
        [Tooltip("Disable axis input if no accelerometer found")]
        private bool disableIfHasNoAccelerometer;

        #region Axis Keys

        private const string X_AXIS = "XAxis";
        private const string Y_AXIS = "YAxis";
        private const string Z_AXIS = "ZAxis";

        private const string HORIZONTAL_AXIS = "Horizontal";
        private const string VERTICAL_AXIS = "Vertical";

        #endregion

        // The mouse position
        public Vector3 mousePosition {
            get { return CrossPlatformInputManager.mousePosition; }
        }

        public static bool HasAccelerometer {
            get { return SystemInfo.supportsAccelerometer; }
        }

        // Axis input that is filtered by the system's dead zone
        public float GetAxis(string axis) {
            CalculateInput();
            //Select the corect axis
            switch (axis) {
                //Filter the x axis
                case X_AXIS:
                    return axisInput.x;
                //Filter the y axis
                case Y_AXIS:
                    return axisInput.y;
                //Filter the z axis
                case Z_AXIS:
                    return axisInput.z;
                default:
                    throw new System.Exception("Selected axis " + axis + " does not exist");
            }
        }

        // Axis input with zero filter
        public float GetAxisRaw(string axis) {
            return GetAxis(axis);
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

        // The last frame we calculated a value
        private int lastCalculationFrame;
        // The trensiled accelerometer axis input
        private Vector3 axisInput;

        // Calculates the translated accelerometer input
        private void CalculateInput() {
            // Only calculate the input once per frame
            if (lastCalculationFrame != Time.frameCount) {
                lastCalculationFrame = Time.frameCount;
                // If we have an accelerometer on this device or it is overriden accelerometer input
                if (HasAccelerometer || accelerometerOverride) {
                    // If we should read the raw values
                    if (readRawValues) {
                        // Calculate based off hardware
                        axisInput = new Vector3(Input.acceleration.x, Input.acceleration.y, Input.acceleration.z);
                    }
                    // If we want to translate the values
                    else {
                        axisInput = new Vector3(
                            Mathf.Atan2(Input.acceleration.x, -Input.acceleration.y) / Mathf.PI,
                            Mathf.Atan2(-Input.acceleration.x, Mathf.Sqrt(Input.acceleration.y * Input.acceleration.y + Input.acceleration.z * Input.acceleration.z)) / Mathf.PI,
                            Mathf.Atan2(Input.acceleration.z, -Input.acceleration.y) / Mathf.PI
                        );
                    }
                }
                // If we have no accelerometer and we don't want to disable the axis input
                else if (!disableIfHasNoAccelerometer) {
                    //Calculate based off the keyboard input
                    axisInput = new Vector3(Input.GetAxis(HORIZONTAL_AXIS), Input.GetAxis(VERTICAL_AXIS));
                }

                if (debug) {
                    Debug.Log("Accelerator Input: " + axisInput);
                }
            }
        }

    }

}
