using System;

namespace Zenrovan.Serialization {
    /// <summary>
    /// A snapshot of a component's values that can be written back onto it
    /// </summary>
    [Serializable]
    public abstract class ComponentSerializer {
        /// <summary>
        /// Writes the snapshot onto the object, if it is of the serialized component's type
        /// </summary>
        public abstract void Apply<T>(T obj);
    }
}
