using UnityEngine;

namespace Zenrovan.Serialization {
    public static class SerializationExtensions {
        /// <summary>
        /// The "/"-joined names from below the root down to the transform, so root.Find(path) finds it; "" for the root itself
        /// </summary>
        public static string GetPath(this Transform transform, Transform root) {
            string path = "";
            for(Transform current = transform; current != null && current != root; current = current.parent) {
                path = path.Length == 0 ? current.name : current.name + "/" + path;
            }
            return path;
        }

        /// <summary>
        /// Casts the object if it is of the type
        /// </summary>
        public static bool TryCast<TOut>(this object obj, out TOut result) {
            if(obj is TOut) {
                result = (TOut)obj;
                return true;
            }
            result = default(TOut);
            return false;
        }
    }
}
