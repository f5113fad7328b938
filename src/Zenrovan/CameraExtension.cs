/*
 * Registers this camera wrapper with the shared camera manager on Start, and exposes the attached
 * Camera, fetched on first use and fetched again if it was destroyed.
 */
using UnityEngine;

namespace Zenrovan
{
    [RequireComponent(typeof(Camera))]
    public class CameraExtension : MonoBehaviour
    {
        public Camera _Camera {
            get {
                if (!_camera)
                {
                    _camera = GetComponent<Camera>();
                }
                return _camera;
            }
        }

        private Camera _camera;

        private void Start()
        {
            Singleton<CameraManager>.Instance.AddCamera(this);
        }
    }
}
