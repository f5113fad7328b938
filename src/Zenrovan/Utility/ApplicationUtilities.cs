/*
 * Holds app-wide screen settings as a ScriptableObject asset, so inspector events can call into
 * it. Named OrientationSetting entries each carry a default orientation, autorotation permissions
 * and a key. The lazily chosen current entry drives ToggleDeviceOrientation, which steps through
 * the allowed orientations, can save the result to PlayerPrefs and raises onOrientationChanged.
 * The static Initialize restores any saved orientation before the first scene loads. The same
 * class also wraps Application.OpenURL.
 */
using UnityEngine;
using System.Linq;

namespace Zenrovan.Utility
{
    /// <summary>
    /// Application utility, allows for applicaton based utilities from the inspector
    /// </summary>
    [CreateAssetMenu(menuName = "Scriptable Object/Application Utilities")]
    public class ApplicationUtilities : ScriptableObject
    {
        #region Constants

        /// <summary>
        /// The PlayerPrefs key shared by ToggleDeviceOrientation, which writes it, and Initialize,
        /// which reads it back on the next launch.
        /// </summary>
        private const string ORIENTATION_KEY = "SavedOrientation";

        #endregion

        #region Types
        /// <summary>
        /// One named orientation profile. mode starts at the enum's zero value and every allow flag
        /// starts false, so a fresh entry permits no autorotation.
        /// </summary>
        [System.Serializable]
        public class OrientationSetting
        {
            #region Fields
            public ScreenOrientation mode = new ScreenOrientation();
            public bool allowLandscapeLeft = new bool();
            public bool allowLandscapeRight = new bool();
            public bool allowPortrait = new bool();
            public bool allowPortraitUpsideDown = new bool();
            public string key = "Key";
            #endregion

            /// <summary>
            /// Apply all of the props
            /// </summary>
            public void ApplyLocks()
            {
                // Only changes which orientations the device may autorotate into. The current
                // Screen.orientation is left as it is.
                Screen.autorotateToLandscapeLeft = allowLandscapeLeft;
                Screen.autorotateToLandscapeRight = allowLandscapeRight;
                Screen.autorotateToPortrait = allowPortrait;
                Screen.autorotateToPortraitUpsideDown = allowPortraitUpsideDown;
            }

            /// <summary>
            /// Gets the next orientation.
            /// </summary>
            /// <param name="currentOrientation">Current orientation.</param>
            public void NextOrientation(ScreenOrientation currentOrientation)
            {
                // Steps through a fixed cycle: LandscapeLeft, then LandscapeRight, then
                // PortraitUpsideDown, then back to LandscapeLeft. Portrait enters the cycle at
                // LandscapeRight but is never chosen as a target, and any other orientation value
                // does nothing. When the next orientation is not allowed, the method recurses as
                // if already there. For example, starting from LandscapeLeft with only
                // allowLandscapeLeft set, it skips LandscapeRight and PortraitUpsideDown and lands
                // on LandscapeLeft. With none of the three allowed there is nowhere to step to, so
                // it returns at once and leaves the orientation as it is.
                if (!allowLandscapeLeft && !allowLandscapeRight && !allowPortraitUpsideDown)
                {
                    return;
                }

                switch (currentOrientation)
                {
                    case ScreenOrientation.LandscapeLeft:
                        if (allowLandscapeRight)
                        {
                            Screen.orientation = ScreenOrientation.LandscapeRight;
                        }
                        else
                        {
                            NextOrientation(ScreenOrientation.LandscapeRight);
                        }
                        break;
                    case ScreenOrientation.Portrait:
                        if (allowLandscapeRight)
                        {
                            Screen.orientation = ScreenOrientation.LandscapeRight;
                        }
                        else
                        {
                            NextOrientation(ScreenOrientation.LandscapeRight);
                        }
                        break;
                    case ScreenOrientation.LandscapeRight:
                        if (allowPortraitUpsideDown)
                        {
                            Screen.orientation = ScreenOrientation.PortraitUpsideDown;
                        }
                        else
                        {
                            NextOrientation(ScreenOrientation.PortraitUpsideDown);
                        }
                        break;
                    case ScreenOrientation.PortraitUpsideDown:
                        if (allowLandscapeLeft)
                        {
                            Screen.orientation = ScreenOrientation.LandscapeLeft;
                        }
                        else
                        {
                            NextOrientation(ScreenOrientation.LandscapeLeft);
                        }
                        break;
                }
            }
        }

        #endregion

        #region Delegates

        /// <summary>
        /// Raised with no arguments after ToggleDeviceOrientation and SetOrientationSetting.
        /// AutoLockOrientation does not raise it.
        /// </summary>
        public static event StateChanged onOrientationChanged;

        #endregion

        #region Fields

        [Tooltip("If we should auto save rotation changes")]
        [Header("Rotation")]
        [SerializeField]
        private bool saveOrientation;

        [SerializeField]
        [Tooltip("All of the orientation settings to allow for this app")]
        private OrientationSetting[] orientationSettings;

        #endregion

        #region Properties

        /// <summary>
        /// The first read picks orientationSettings[0], or a new all-false setting when the array
        /// is empty, and applies its locks once. Later reads return the cached entry until a key
        /// lookup replaces or clears it.
        /// </summary>
        public OrientationSetting CurrentOrientation
        {
            get
            {
                if (currentOrientation == null)
                {
                    if (orientationSettings.Length > 0)
                        currentOrientation = orientationSettings[0];
                    else
                        currentOrientation = new OrientationSetting();

                    currentOrientation.ApplyLocks();
                }

                return currentOrientation;
            }
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Can be set to null by a failed key lookup. The next read of CurrentOrientation then
        /// falls back to the first entry again.
        /// </summary>
        private OrientationSetting currentOrientation;

        #endregion

        #region Public Methods

        /// <summary>
        /// Opens the URL of the specificed param
        /// </summary>
        /// <param name="url">URL.</param>
        public void OpenURL(string url)
        {
            Application.OpenURL(url);
        }
        
        /// <summary>
        /// Toggles the screen orientation from the settings given.
        /// </summary>
        public void ToggleDeviceOrientation()
        {
            // Passes the live Screen.orientation in, so the step always starts from what the
            // device shows now, not from the last value this class set.
            CurrentOrientation.NextOrientation(Screen.orientation);

            if (saveOrientation)
            {
                // Saves Screen.orientation as read after NextOrientation has set it, stored as the
                // enum's int value.
                PlayerPrefs.SetInt(ORIENTATION_KEY, (int)Screen.orientation);
            }

            if (onOrientationChanged != null)
            {
                onOrientationChanged();
            }
        }

        /// <summary>
        /// Sets the orientation settings.
        /// </summary>
        /// <param name="key">Key.</param>
        public void SetOrientationSetting(string key)
        {
            // Takes the first entry whose key matches. With no match currentOrientation becomes
            // null, the locks and orientation stay unchanged, and the event still fires.
            currentOrientation = orientationSettings.FirstOrDefault(setting => setting.key == key);

            if (currentOrientation != null)
            {
                currentOrientation.ApplyLocks();
                // Unlike a toggle, picking a setting forces its default mode immediately and does
                // not write it to PlayerPrefs.
                Screen.orientation = currentOrientation.mode;
            }

            if (onOrientationChanged != null)
            {
                onOrientationChanged();
            }
        }

        /// <summary>
        /// Auto locks the orientation, only allowed to use the last device orientation.
        /// </summary>
        /// <param name="key">Key.</param>
        public void AutoLockOrientation(string key)
        {
            // Same lookup as SetOrientationSetting, but the orientation forced afterwards comes
            // from ApplicationManager rather than the entry's mode.
            currentOrientation = orientationSettings.FirstOrDefault(setting => setting.key == key);

            if (currentOrientation != null)
            {
                currentOrientation.ApplyLocks();
            }

            // Runs even when the key lookup found nothing, so the screen is still set to
            // ApplicationManager's last orientation.
            Screen.orientation = ApplicationManager.LastScreenOrientation.ToScreenOrientation();
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// A static method for saving the orientation setting
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        static void Initialize()
        {
            // Runs before the first scene loads, so a saved toggle result takes effect at startup.
            // When nothing was saved, the screen orientation is left unchanged.
            if (PlayerPrefs.HasKey(ORIENTATION_KEY))
            {
                Screen.orientation = (ScreenOrientation)PlayerPrefs.GetInt(ORIENTATION_KEY);
            }
        }

        #endregion
    }
}
