using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenrovan
{
    /// <summary>
    /// Extensions for arrays of colliders
    /// </summary>
    public static class ColliderExtensions
    {
        /// <summary>
        /// Sorts the first count colliders by their distance from the position
        /// </summary>
        /// <param name="colliders">The colliders, as filled by a non-allocating physics query</param>
        /// <param name="position">The position to measure from</param>
        /// <param name="ascending">Nearest first when true, farthest first when false</param>
        /// <param name="count">The number of entries to sort</param>
        public static void SortByDistanceFromPosition(this Collider[] colliders, Vector3 position, bool ascending, int count)
        {
            int order = ascending ? 1 : -1;
            Array.Sort(colliders, 0, count, Comparer<Collider>.Create((x, y) =>
                order * (x.transform.position - position).sqrMagnitude.CompareTo((y.transform.position - position).sqrMagnitude)));
        }
    }
}
