// Stand-in for Unity Standard Assets' camera rigs (UnityStandardAssets.Cameras): plain holders of the target; the camera does not move.
using UnityEngine;

namespace UnityStandardAssets.Cameras
{
    public abstract class AbstractTargetFollower : MonoBehaviour
    {
        [SerializeField] protected Transform m_Target;

        public virtual void SetTarget(Transform newTransform) { m_Target = newTransform; }
    }

    public abstract class PivotBasedCameraRig : AbstractTargetFollower { }

    public class AutoCam : PivotBasedCameraRig
    {
        public bool MoveInstantly { get; set; }
    }
}
