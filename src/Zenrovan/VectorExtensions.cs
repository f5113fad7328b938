using UnityEngine;

namespace Zenrovan
{
    public static class VectorExtensions
    {
        /// <summary>
        /// If each component of the two vectors is within the tolerance of the other
        /// </summary>
        public static bool EqualsVector(this Vector3 a, Vector3 b, float tolerance)
        {
            return Mathf.Abs(a.x - b.x) <= tolerance && Mathf.Abs(a.y - b.y) <= tolerance && Mathf.Abs(a.z - b.z) <= tolerance;
        }
    }
}
