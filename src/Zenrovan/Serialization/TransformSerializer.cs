/*
 * Records a Transform's local position, rotation and scale plus a path to its parent, so the
 * values can be stored and later written back. The constructor takes the snapshot. Apply writes
 * the three local values onto any object that casts to a Transform. SetParent re-attaches a
 * transform under a root by resolving the saved path. Local values are relative to the parent, so
 * re-parent with SetParent before calling Apply.
 */
using System;
using UnityEngine;

namespace Zenrovan.Serialization {
    [Serializable]
    public class TransformSerializer : ComponentSerializer 
    {
        public Float3 positon;
        public Float3 scale;
        public Float4 rotation;
        /// <summary>
        /// Path from the root down to the parent, built by GetPath and resolved again with
        /// root.Find in SetParent; it stays null when the transform had no parent.
        /// </summary>
        public string parent;

        private const string CLONE = "(Clone)";

        public TransformSerializer(Transform transform, Transform root = null) {
            positon = new Float3(transform.localPosition);
            rotation = new Float4(transform.localRotation);
            scale = new Float3(transform.localScale);
            // Without an explicit root, the path is taken from the top of the transform's own
            // hierarchy.
            if(root == null) {
                root = transform.root;
            }

            if(transform.parent != null) {
                parent = transform.parent.GetPath(root);
            }
        }

        public override void Apply<T>(T obj) {
            Transform transform;
            // Objects that do not cast to a Transform are left untouched.
            if(obj.TryCast(out transform)) {
                transform.localPosition = positon.ToVector3();
                transform.localRotation = rotation.ToQuaternion();
                transform.localScale = scale.ToVector3();
            }   
        }

        public void SetParent(Transform transform, Transform root) {
           
            // Tries three lookups in turn: the exact saved path, the same path with Unity's
            // "(Clone)" suffix for instantiated copies, and finally the root itself, which is
            // also taken at once when no parent path was saved.
            var parentValue = parent == null ? root : root.Find(parent);
            if(!parentValue) {
                parentValue = root.Find(parent + CLONE);
            }
            if(!parentValue) {
                parentValue = root;
            }
            // SetParent keeps the world position by default and so changes the local values;
            // calling Apply afterwards restores the saved local values.
            transform.SetParent(parentValue);
        }
    }
}
