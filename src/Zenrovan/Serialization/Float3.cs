/*
 * Stores a Vector3 as three plain float fields and rebuilds an equal Vector3 from them.
 */
using System;
using UnityEngine;

namespace Zenrovan.Serialization {
    /// <summary>
    /// A serializable Vector3
    /// </summary>
    [Serializable]
    public struct Float3 {
        public float x;
        public float y;
        public float z;

        public Float3(Vector3 vector) {
            x = vector.x;
            y = vector.y;
            z = vector.z;
        }

        /// <summary>
        /// Each call builds a new, independent Vector3.
        /// </summary>
        public Vector3 ToVector3() {
            return new Vector3(x, y, z);
        }
    }
}
