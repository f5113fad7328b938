/*
 * Once at start, copies the main camera's local z rotation onto this object, keeping x and y.
 */
using UnityEngine;

namespace Zenrovan
{
    public class CameraOrientationCorrection : MonoBehaviour
    {
        void Start()
        {
            transform.localEulerAngles = new Vector3( transform.localEulerAngles.x, transform.localEulerAngles.y, Camera.main.transform.localEulerAngles.z );
        }
    }
}
