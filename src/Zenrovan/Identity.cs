using UnityEngine;

namespace Zenrovan
{
    /// <summary>
    /// Marks its object as representing an <see cref="Entity"/>, so sensors, targeters and inventories can find it.
    /// It is registered with its entity while enabled.
    /// </summary>
    public class Identity : MonoBehaviour, IIdentity
    {
        #region Variables
        [Tooltip("The entity that this object represents")]
        [SerializeField]
        private Entity key;
        #endregion

        #region Properties
        /// <summary>
        /// The object that carries this identity
        /// </summary>
        public GameObject RepresentedObject
        {
            get { return gameObject; }
        }

        /// <summary>
        /// The entity that this object represents
        /// </summary>
        public Entity Key
        {
            get { return key; }
        }
        #endregion

        #region Unity Methods
        private void OnEnable()
        {
            key.RegisterEntity(this);
        }

        private void OnDisable()
        {
            key.DeregisterEntity(this);
        }
        #endregion
    }
}
