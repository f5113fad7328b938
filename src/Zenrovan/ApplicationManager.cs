/*
 * The app-wide manager, created on first use and kept across scene loads. Assets run their
 * coroutines on its instance so that delayed work outlives the scene that started it. It also
 * keeps the pause flag, tells listeners when the app loses focus, and remembers the last flat
 * orientation the device was held in.
 */
using UnityEngine;

namespace Zenrovan
{
    /// <summary>
    /// Application wide state and a coroutine host for objects that are not in a scene
    /// </summary>
    [AutoCreatedSingleton]
    public class ApplicationManager : Singleton<ApplicationManager>
    {
        #region Static

        /// <summary>
        /// Raised when the application loses focus
        /// </summary>
        public static event StateChanged onLostFocus;

        /// <summary>
        /// If the application is paused, set by <see cref="Pause"/> and when the app is paused or resumed
        /// </summary>
        public static bool paused;

        /// <summary>
        /// The last of Portrait, PortraitUpsideDown, LandscapeLeft and LandscapeRight the device
        /// reported; face up, face down and unknown readings leave it as it was
        /// </summary>
        public static DeviceOrientation LastScreenOrientation { get { return lastScreenOrientation; } }

        private static DeviceOrientation lastScreenOrientation = DeviceOrientation.LandscapeLeft;

        /// <summary>
        /// Sets the paused flag
        /// </summary>
        /// <param name="pause">If the application is paused</param>
        public static void Pause(bool pause = true)
        {
            paused = pause;
        }

        #endregion

        #region MonoBehaviour

        private void Update()
        {
            switch (Input.deviceOrientation)
            {
                case DeviceOrientation.Portrait:
                case DeviceOrientation.PortraitUpsideDown:
                case DeviceOrientation.LandscapeLeft:
                case DeviceOrientation.LandscapeRight:
                    lastScreenOrientation = Input.deviceOrientation;
                    break;
            }
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            paused = pauseStatus;
        }

        private void OnApplicationFocus(bool hasFocus)
        {
            if (!hasFocus && onLostFocus != null)
            {
                onLostFocus();
            }
        }

        #endregion
    }
}
