using UnityEngine;

namespace Zenrovan
{
    /// <summary>
    /// Helpers on vectors
    /// </summary>
    public static class VectorExtensions
    {
        /// <summary>
        /// If every component lies within the matching components of min and max (inclusive)
        /// </summary>
        public static bool IsInRange(this Vector3 v, Vector3 min, Vector3 max)
        {
            return v.x >= min.x && v.x <= max.x && v.y >= min.y && v.y <= max.y && v.z >= min.z && v.z <= max.z;
        }

        /// <summary>
        /// A random value between x (inclusive) and y (inclusive)
        /// </summary>
        public static float Range(this Vector2 range)
        {
            return Random.Range(range.x, range.y);
        }
    }
}
