using UnityEngine;

namespace Zenrovan
{
    /// <summary>
    /// Extensions for vectors
    /// </summary>
    public static class VectorExtensions
    {
        /// <summary>
        /// The angle in degrees (-180 to 180) from one vector to the other about the world up axis
        /// </summary>
        public static float SignedAngle(this Vector3 from, Vector3 to)
        {
            return Vector3.SignedAngle(from, to, Vector3.up);
        }

        /// <summary>
        /// The vector with each component clamped between those of min and max
        /// </summary>
        public static Vector3 Clamp(this Vector3 vector, Vector3 min, Vector3 max)
        {
            return new Vector3(Mathf.Clamp(vector.x, min.x, max.x), Mathf.Clamp(vector.y, min.y, max.y), Mathf.Clamp(vector.z, min.z, max.z));
        }

        /// <summary>
        /// If each component of the two vectors is within the tolerance of the other
        /// </summary>
        public static bool EqualsVector(this Vector3 a, Vector3 b, float tolerance)
        {
            return Mathf.Abs(a.x - b.x) <= tolerance && Mathf.Abs(a.y - b.y) <= tolerance && Mathf.Abs(a.z - b.z) <= tolerance;
        }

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
