using UnityEngine;

namespace Zenrovan.Serialization
{
    /// <summary>
    /// An asset holding rigidbody settings to give to bodies made at runtime
    /// </summary>
    public class RigidbodyData : ScriptableObject
    {
        [Tooltip("The settings of the rigidbody")]
        public RigidbodySerializer data = new RigidbodySerializer();

        /// <summary>
        /// Gives the settings to the rigidbody
        /// </summary>
        public void Apply(Rigidbody rigidbody)
        {
            data.Apply(rigidbody);
        }
    }
}
