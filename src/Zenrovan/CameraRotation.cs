/*
 * Turns the object 180 degrees about z whenever the rotate event fires and, if shouldSave is set,
 * toggles a saved orientation value in PlayerPrefs. Awake applies the turn when the stored value
 * is odd.
 */
using UnityEngine;
using Zenrovan.Events;
using Zenrovan.SceneUtility;

namespace Zenrovan
{
    public class CameraRotation : MonoBehaviour
    {
        public const string ORIENTATION_KEY = "PrefferedOrientation";
        
        public EventHandlerBasic rotateEvent;
        public SceneControls sceneControls;
        public bool shouldSave;

        void Awake()
        {
            rotateEvent.Initialize(this);
            rotateEvent.onInvoke += Rotate;
            rotateEvent.onInvoke += Save;

            // GetInt returns 0 for a missing key, so the object starts unturned by default.
            if (PlayerPrefs.GetInt(ORIENTATION_KEY) % 2 == 1)
            {
                Rotate();
            }
        }

        void OnDestroy()
        {
            rotateEvent.Destroy();
            rotateEvent.onInvoke -= Rotate;
            rotateEvent.onInvoke -= Save;
        }

        void Rotate()
        {
            // The modulo keeps z in 0 to 360: 270 plus 180 gives 90.
            transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, (transform.localEulerAngles.z + 180) % 360);
        }

        void Save()
        {
            if (shouldSave)
            {
                // The stored value alternates between 0 and 1.
                PlayerPrefs.SetInt(ORIENTATION_KEY, (PlayerPrefs.GetInt(ORIENTATION_KEY) + 1) % 2);
            }
        }

    }
}
