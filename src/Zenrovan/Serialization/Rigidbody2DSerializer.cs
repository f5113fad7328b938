/*
 * Takes a snapshot of a Rigidbody2D's position, rotation, velocities, kinematic flag and gravity
 * scale, and writes it back onto an object through Apply. Apply changes the body only when the
 * object is a Rigidbody2D; anything else is ignored.
 */
using System;
using UnityEngine;

namespace Zenrovan.Serialization {
    /// <summary>
    /// A snapshot of a Rigidbody2D's placement and motion that can be written back onto one
    /// </summary>
    [Serializable]
    public class Rigidbody2DSerializer : ComponentSerializer {
        public Float3 position;
        public float rotation;
        public Float3 velocity;
        public float angularVelocity;
        public bool isKinematic;
        /// <summary>
        /// Defaults to 1 so that a snapshot made with the empty constructor keeps normal gravity.
        /// </summary>
        public float gravityScale = 1;

        public Rigidbody2DSerializer() {
        }

        public Rigidbody2DSerializer(Rigidbody2D rBody) {
            // The 2D position and velocity widen to Float3 with z at 0, and Apply drops z again.
            position = new Float3(rBody.position);
            rotation = rBody.rotation;
            velocity = new Float3(rBody.velocity);
            angularVelocity = rBody.angularVelocity;
            isKinematic = rBody.isKinematic;
            gravityScale = rBody.gravityScale;
        }

        public override void Apply<T>(T obj) {
            Rigidbody2D rBody;
            if(obj.TryCast(out rBody)) {
                rBody.position = position.ToVector3();
                rBody.rotation = rotation;
                rBody.velocity = velocity.ToVector3();
                rBody.angularVelocity = angularVelocity;
                rBody.isKinematic = isKinematic;
                rBody.gravityScale = gravityScale;
            }
        }
    }
}
