// Stand-in for the Spine plug-in's Unity components (Spine.Unity): components holding a skeleton and an animation state; nothing is drawn.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonRenderer : MonoBehaviour
    {
        private Skeleton skeletonValue;
        public Skeleton skeleton => skeletonValue ??= new Skeleton();
    }

    /// <summary>Advances its AnimationState by Time.deltaTime each frame.</summary>
    public class SkeletonAnimation : SkeletonRenderer
    {
        private AnimationState state;
        public AnimationState AnimationState => state ??= new AnimationState();

        protected virtual void Update() { AnimationState.Update(Time.deltaTime); }
    }

    public static class SkeletonExtensions
    {
        /// <summary>Sets the bone's local position (X, Y).</summary>
        public static void SetPosition(this Bone bone, Vector2 position) { bone.X = position.x; bone.Y = position.y; }

        public static Vector2 WorldToLocal(this Bone bone, Vector2 worldPosition)
        {
            bone.WorldToLocal(worldPosition.x, worldPosition.y, out float x, out float y);
            return new Vector2(x, y);
        }
    }
}
