/*
 * Widens the field of view once by the height/width ratio times multiplier; for example, 1920×1080
 * portrait adds about 1.78.
 */
using UnityEngine;
namespace  Zenrovan
{
    public class CameraZoomWithAspect : MonoBehaviour {
        public float multiplier = 1f;
        // Use this for initialization
        void Awake () {
            var screenRatio = ((float)Screen.height/(float)Screen.width);
            
            GetComponent<Camera>().fieldOfView += screenRatio * multiplier;
        }
    }
}
