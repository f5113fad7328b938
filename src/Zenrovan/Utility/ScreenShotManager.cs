/*
 * Captures the whole screen or a sub-rectangle into a texture, which can be shown on a UI Image,
 * saved as a PNG in a working folder kept in PlayerPrefs, and announced through a static event.
 * Each capture runs as a coroutine in a fixed order: registered objects are deactivated, the frame
 * finishes rendering, the pixels are read, the outputs are produced, and then the objects are
 * reactivated. The working folder is cached in a static field shared by all instances. It is
 * loaded lazily from PlayerPrefs, with the persistent data path as the fallback.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

namespace Zenrovan.Utility
{
    public class ScreenShotManager : Singleton<ScreenShotManager>
    {
        public delegate void NewScreenCapture(Texture2D screenGrab);
        /// <summary>
        /// Raised once per capture with the grabbed texture, whether or not that texture was also
        /// shown or saved.
        /// </summary>
        public static event NewScreenCapture OnNewScreenCapture;

        static string _workingFolderURL;
        const string WORKING_FOLDER_KEY = "ScreenShotWorkingFolder";

        const string SCREEN_SHOT_MANAGER = "ScreenShotManager";

        /// <summary>
        /// Places the sprite pivot at the middle of the captured image.
        /// </summary>
        static Vector3 centerPivot = new Vector2(0.5f, 0.5f);


        public static string workingFolderURL
        {
            get
            {
                // The first read loads the stored folder, or the persistent data path if no folder
                // was stored or the stored one no longer exists.
                if (string.IsNullOrEmpty(_workingFolderURL))
                {
                    _workingFolderURL = PlayerPrefs.GetString(WORKING_FOLDER_KEY, Application.persistentDataPath);
                    if (!Directory.Exists(_workingFolderURL))
                        _workingFolderURL = Application.persistentDataPath;
                }
                return _workingFolderURL;
            }
            set
            {
                // A folder that does not exist is rejected, and the previous folder stays in use.
                if (!Directory.Exists(value))
                {
                    Debug.Log("Screenshot working folder " + value + " does not exist, reverting to previous folder " + workingFolderURL);
                    return;
                }

                _workingFolderURL = value;
                PlayerPrefs.SetString(WORKING_FOLDER_KEY, _workingFolderURL);
            }
        }

        void Awake()
        {
            base.Awake();
            // Goes through the setter so that the stored folder is checked for existence at
            // start-up and written back to PlayerPrefs.
            workingFolderURL = PlayerPrefs.GetString(WORKING_FOLDER_KEY, Application.persistentDataPath);
        }

        /// <summary>
        /// Treats the whole screen as the parent rectangle: anchors are scaled by the screen size
        /// and offsets are added as pixels. For example, on a 1920x1080 screen, anchors (0,0) to
        /// (0.5,1) with zero offsets give x 0, y 0, width 960 and height 1080.
        /// </summary>
        public static Rect RectTransformToScreenBounds(RectTransform rectTransform)
        {
            var x = rectTransform.anchorMin.x * Screen.width + rectTransform.offsetMin.x;
            var y = rectTransform.anchorMin.y * Screen.height + rectTransform.offsetMin.y;

            var width = rectTransform.anchorMax.x * Screen.width + rectTransform.offsetMax.x - x;
            var height = rectTransform.anchorMax.y * Screen.height + rectTransform.offsetMax.y - y;

            return new Rect(x, y, width, height);
        }

        /// <summary>
        /// Full-screen capture with no image and no file, so only the event receives the result.
        /// </summary>
        public void TakeScreenShot()
        {
            Rect screenBounds = new Rect(0, 0, Screen.width, Screen.height);

            StartCoroutine(GetScreenShot(screenBounds));
        }

        /// <summary>
        /// Omitted bounds mean the whole screen. A null or empty name skips saving, and a null
        /// image skips the sprite.
        /// </summary>
        public void TakeScreenShot(string name = null, Image image = null, Rect? bounds = null)
        {
            if (bounds == null)
            {
                bounds = new Rect(0, 0, Screen.width, Screen.height);
            }

            StartCoroutine(GetScreenShot(bounds.Value, image, name));
        }


        public void AddHiddenObject(GameObject obj)
        {
            hideObjects.Add(obj);
        }

        /// <summary>
        /// Objects that are deactivated during a capture. Entries for destroyed objects are pruned
        /// while hiding or showing.
        /// </summary>
        List<GameObject> hideObjects = new List<GameObject>();
        private void HideObjects()
        {
            for (int i = 0; i < hideObjects.Count; i++)
            {
                if (hideObjects[i] != null)
                {
                    hideObjects[i].SetActive(false);
                }
                else
                {
                    // Removing an entry shifts later entries down, so the index steps back to
                    // visit the entry that moved into this slot.
                    hideObjects.Remove(hideObjects[i]);
                    i--;
                }
            }
        }

        private void ShowObjects()
        {
            for (int i = 0; i < hideObjects.Count; i++)
            {
                if (hideObjects[i] != null)
                {
                    hideObjects[i].SetActive(true);
                }
                else
                {
                    hideObjects.Remove(hideObjects[i]);
                    i--;
                }
            }
        }

        IEnumerator GetScreenShot(Rect bounds, Image image = null, string name = null)
        {
            HideObjects();

            // Waiting for the end of the frame lets the frame render without the hidden objects
            // before the pixels are read.
            yield return new WaitForEndOfFrame();
            // Bounds are screen pixels measured from the bottom-left corner, and the int casts
            // truncate fractional sizes.
            Texture2D screenGrab = new Texture2D((int)bounds.width, (int)bounds.height, TextureFormat.RGB24, true);
            // Copies pixels from the current render target into the texture at its origin. Apply
            // then uploads them so the sprite and the PNG encoder see them.
            screenGrab.ReadPixels(bounds, 0, 0);
            screenGrab.Apply();

            if (image != null)
            {
                image.sprite = Sprite.Create(screenGrab, new Rect(0, 0, screenGrab.width, screenGrab.height), centerPivot);
            }
            // The objects are shown again even when the save or a handler throws, e.g. on a
            // missing folder.
            try
            {
                if (!string.IsNullOrEmpty(name))
                {
                    byte[] bytes = screenGrab.EncodeToPNG();
                    // Writes name.png inside the working folder and overwrites any existing file with
                    // that name.
                    File.WriteAllBytes(workingFolderURL + "/" + name + ".png", bytes);
                    print("New screen shot saved to file " + workingFolderURL + "/" + name);
                }
                if (OnNewScreenCapture != null)
                {
                    OnNewScreenCapture(screenGrab);
                }
            }
            finally
            {
                ShowObjects();
            }
        }
    }
}
