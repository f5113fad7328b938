/*
 * Stores a Quaternion as four plain float fields and rebuilds it from them, with each component
 * copied as it is.
 */
using System;
using UnityEngine;

namespace Zenrovan.Serialization {
    /// <summary>
    /// A serializable Quaternion
    /// </summary>
    [Serializable]
    public struct Float4 {
        public float x;
        public float y;
        public float z;
        public float w;

        public Float4(Quaternion quaternion) {
            x = quaternion.x;
            y = quaternion.y;
            z = quaternion.z;
            w = quaternion.w;
        }

        /// <summary>
        /// The components are not normalized; they come back as stored.
        /// </summary>
        public Quaternion ToQuaternion() {
            return new Quaternion(x, y, z, w);
        }
    }
}
