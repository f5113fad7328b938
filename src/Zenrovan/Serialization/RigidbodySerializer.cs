/*
 * Takes a snapshot of a Rigidbody's mass, drag, gravity and kinematic settings and its velocities,
 * and writes them back through Apply, which changes the body only when the object is a Rigidbody.
 * Position and rotation are not captured.
 */
using System;
using UnityEngine;

namespace Zenrovan.Serialization {
    /// <summary>
    /// A snapshot of a Rigidbody's settings and motion that can be written back onto one
    /// </summary>
    [Serializable]
    public class RigidbodySerializer : ComponentSerializer {
        /// <summary>
        /// These defaults match a fresh Rigidbody's, so an empty snapshot applies the standard
        /// settings.
        /// </summary>
        public float mass = 1;
        public float drag;
        public float angularDrag = 0.05f;
        public bool useGravity = true;
        public bool isKinematic;
        public Float3 velocity;
        public Float3 angularVelocity;

        public RigidbodySerializer() {
        }

        public RigidbodySerializer(Rigidbody rBody) {
            mass = rBody.mass;
            drag = rBody.drag;
            angularDrag = rBody.angularDrag;
            useGravity = rBody.useGravity;
            isKinematic = rBody.isKinematic;
            velocity = new Float3(rBody.velocity);
            angularVelocity = new Float3(rBody.angularVelocity);
        }

        public override void Apply<T>(T obj) {
            Rigidbody rBody;
            // TryCast matches by runtime type, so a Rigidbody passed with T as object or Component
            // still gets the values.
            if(obj.TryCast(out rBody)) {
                rBody.mass = mass;
                rBody.drag = drag;
                rBody.angularDrag = angularDrag;
                rBody.useGravity = useGravity;
                rBody.isKinematic = isKinematic;
                rBody.velocity = velocity.ToVector3();
                rBody.angularVelocity = angularVelocity.ToVector3();
            }
        }
    }
}
