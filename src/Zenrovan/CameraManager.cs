using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

namespace Zenrovan {
  /// <summary>
  /// A manager for controlling which camera is currently active
  /// </summary>
  public class CameraManager : Singleton<CameraManager> {
    #region Static
    /// <summary>
    /// The current camera of the scene (there can only be one of these), also note that CurrentCameras[0] is not necesserily current if we are using multi cameras
    /// </summary>
    public static Camera Current {
      get {
        if (CurrentCameras != null) {
          for (int i = 0; i < CurrentCameras.Length; i++) {
            if (CurrentCameras[i]) {
              if (CurrentCameras[i].rect.Contains(((Vector2)CrossPlatformInputManager.mousePosition).ScreenPercentageValues())) {
                return CurrentCameras[i];
              }
            } else {
              Debug.LogError("No camera is set to the index of " + i + " even though the camera manager is set to " + CurrentCameras.Length + " cameras");
            }
          }
        } else {
          return Camera.main;
        }
        return CurrentCameras[0];
      }
    }

		public static Camera[] CurrentCameras { get { return currentCameras; } }

		private static Camera[] currentCameras;
		#endregion

		/// <summary>
		/// The amount of cameras we want rendered to the screen at one time
		/// </summary>
		[SerializeField, Range(1, 8), Tooltip("The amount of cameras that are rendered to the screen at the same time")]
    private int screenCameraCount = 1;
    /// <summary>
    /// The game cameras in the scene (objects that have the CameraExtension component)
    /// </summary>
    List<CameraExtension> cameras = new List<CameraExtension>();

    protected override void Awake() {
      base.Awake();

      currentCameras = new Camera[screenCameraCount];
		}

    /// <summary>
    /// A method to set the amount of camera we want used at one time
    /// </summary>
    /// <param name="count">The amount of cameras we want to use at once</param>
    public void SetScreenCameraCount(int count) {
      Camera[] cc = new Camera[count];

      System.Array.Copy(currentCameras, cc, Mathf.Min(currentCameras.Length, count));
      currentCameras = cc;
			screenCameraCount = count;
		}

    /// <summary>
    /// Switch to the passed in cameras
    /// </summary>
    /// <param name="newCameras">The cameras we want to turn on</param>
    public void SwitchCameras(params Camera[] newCameras) {
      TurnOffCurrentCameras();
      currentCameras = newCameras;
      TurnOnCurrentCameras();
    }

    /// <summary>
    /// Turn on the current cameras
    /// </summary>
    public void TurnOnCurrentCameras() {
      for (int i = 0; i < currentCameras.Length; i++) {
        if (currentCameras[i]) {
          currentCameras[i].gameObject.SetActive(true);
        }
      }
    }

    /// <summary>
    /// Turn off the current cameras
    /// </summary>
    public void TurnOffCurrentCameras() {
      for (int i = 0; i < currentCameras.Length; i++) {
        if (currentCameras[i]) {
          currentCameras[i].gameObject.SetActive(false);
        }
      }
    }

    /// <summary>
    /// Add a camera to the camera manager
    /// </summary>
    /// <param name="camera">The camera we want to add</param>
    public void AddCamera(CameraExtension camera) {
			cameras.Add(camera);

      for (int i = 0; i < currentCameras.Length; i++) {
        if (!currentCameras[i]) {
          currentCameras[i] = camera._Camera;
          return;
        }
			}

      camera.gameObject.SetActive(false);
    }
  }
}
