using UnityEngine;

namespace Zenrovan.Particles
{
    /// <summary>
    /// Emits particles from a shared particle system at this object's position
    /// </summary>
    public class GlobalParticleWorker : MonoBehaviour
    {
        [SerializeField, Tooltip("The key of the shared particle system")]
        private Key key;

        [SerializeField, Tooltip("The amount of particles to emit")]
        private int count = 10;

        /// <summary>
        /// Emits the particles here
        /// </summary>
        public void Emit()
        {
            GlobalParticleSystem.GetSystem(key).Emit(transform.position, count);
        }
    }
}
