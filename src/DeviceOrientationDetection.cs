/*
 * Keeps the device's landscape orientation in a static field and fires an inspector event when it
 * switches between left and right landscape.
 */
using UnityEngine;
using UnityEngine.Events;
using Zenrovan.Events;
using UnityEngine.Analytics;

public class DeviceOrientationDetection : MonoBehaviour
{
	public static DeviceOrientation CurrentDeviceOrientation = DeviceOrientation.LandscapeLeft;

    [SerializeField]
    private UnityEvent onDeviceOrientationChanged;
    
    void Update()
    {
        if (Input.deviceOrientation != CurrentDeviceOrientation)
        {
            // Portrait, face-up and unknown readings are ignored, so the value and the event
            // change only between the two landscape states.
            if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft || Input.deviceOrientation == DeviceOrientation.LandscapeRight)
            {
                CurrentDeviceOrientation = Input.deviceOrientation;

                onDeviceOrientationChanged.Invoke();
            }
        }
    }
}
