using UnityEngine;

namespace Zenrovan
{
    /// <summary>
    /// A behaviour that does its work in the update loop chosen in the inspector
    /// </summary>
    public abstract class UpdatingBehaviour : MonoBehaviour
    {
        [Tooltip("The update method to use")]
        [SerializeField]
        private UpdateMethod updateMethod = UpdateMethod.UPDATE;

        /// <summary>
        /// The work of the behaviour, called once per frame from the chosen update loop
        /// </summary>
        public abstract void ElectedUpdate();

        private void Update()
        {
            if (updateMethod == UpdateMethod.UPDATE)
            {
                ElectedUpdate();
            }
        }

        private void FixedUpdate()
        {
            if (updateMethod == UpdateMethod.FIXED_UPDATE)
            {
                ElectedUpdate();
            }
        }

        private void LateUpdate()
        {
            if (updateMethod == UpdateMethod.LATE_UPDATE)
            {
                ElectedUpdate();
            }
        }
    }
}
