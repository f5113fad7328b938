using UnityEngine;

namespace Zenrovan
{
    /// <summary>
    /// Draws arrows as gizmos
    /// </summary>
    public static class DrawArrow
    {
        /// <summary>
        /// Draws a line from the position along the direction, with two head lines at its end
        /// </summary>
        /// <param name="pos">The start of the arrow</param>
        /// <param name="direction">The direction and length of the arrow</param>
        /// <param name="headLength">The length of the head lines</param>
        /// <param name="headAngle">The angle of the head lines from the arrow, in degrees</param>
        public static void ForGizmo(Vector3 pos, Vector3 direction, float headLength, float headAngle)
        {
            Vector3 end = pos + direction;
            Gizmos.DrawLine(pos, end);

            Vector3 right = Quaternion.LookRotation(direction) * Quaternion.Euler(0, 180 + headAngle, 0) * Vector3.forward;
            Vector3 left = Quaternion.LookRotation(direction) * Quaternion.Euler(0, 180 - headAngle, 0) * Vector3.forward;
            Gizmos.DrawLine(end, end + right * headLength);
            Gizmos.DrawLine(end, end + left * headLength);
        }
    }
}
