/*
 * Rotates a UI element about z, adding 180 degrees when the device is in landscape right. This
 * happens on enable when flipWithCamera is set, and on each landscape change when flipWithDevice
 * is set. An attached Toggle is ticked if the saved orientation preference is 1.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zenrovan
{
    public class DeviceOrientationUIFlip : MonoBehaviour
    {
        public bool flipWithCamera = true;
        public bool flipWithDevice;

        private float defaultRotation;
        private DeviceOrientation currentOrientation;

        private const string ORIENTATION_KEY = "PrefferedOrientation";

        private void Start()
        {
            if (flipWithCamera)
            {
                Reset();
            }

            if (GetComponent<Toggle>())
            {
                // GetInt returns 0 for a missing key, and the toggle is only ever switched on
                // here, never off.
                if (PlayerPrefs.GetInt(ORIENTATION_KEY) == 1)
                {
                    GetComponent<Toggle>().isOn = true;
                }
            }
        }

        void OnEnable()
        {
            // Unity also calls Start after the first OnEnable, so on that first frame this logic
            // runs twice.
            Start();
        }

        void Update()
        {
            if (flipWithDevice)
            {
                if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft || Input.deviceOrientation == DeviceOrientation.LandscapeRight)
                {
                    // currentOrientation starts at Unknown, the enum default, so the first
                    // landscape reading applies a rotation.
                    if (currentOrientation != Input.deviceOrientation)
                    {
                        currentOrientation = Input.deviceOrientation;

                        SetRotation();
                    }
                }
            }
        }

        private void SetRotation()
        {
            // This reads the live orientation, so anything but LandscapeRight, including portrait
            // or face up, gets defaultRotation.
            if (Input.deviceOrientation != DeviceOrientation.LandscapeRight)
            {
                transform.localEulerAngles = new Vector3(0, 0, defaultRotation);
            }
            else
            {
                transform.localEulerAngles = new Vector3(0, 0, defaultRotation + 180);
            }
        }

        public void Reset()
        {
            // Skipped when no camera is tagged MainCamera. Unity also calls a method named Reset
            // when the component is reset in the editor.
            if (Camera.main == null)
                return;

            SetRotation();
        }
    }
}
