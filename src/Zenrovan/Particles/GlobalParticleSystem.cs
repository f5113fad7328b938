/*
 * A particle system that many objects share: it registers itself under its key in Awake, and
 * emitters find it by that key and emit particles at their own positions.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenrovan.Particles
{
    /// <summary>
    /// A shared particle system found by key
    /// </summary>
    public class GlobalParticleSystem : MonoBehaviour
    {
        private static Dictionary<Key, GlobalParticleSystem> systems = new Dictionary<Key, GlobalParticleSystem>();

        [SerializeField, Tooltip("The key the system is found by")]
        private Key key;

        private ParticleSystem system;

        private void Awake()
        {
            system = GetComponent<ParticleSystem>();
            systems[key] = this;
        }

        /// <summary>
        /// The system registered under the key, null if there is none
        /// </summary>
        public static GlobalParticleSystem GetSystem(Key key)
        {
            GlobalParticleSystem system;
            return systems.TryGetValue(key, out system) && system ? system : null;
        }

        /// <summary>
        /// Emits particles at the position
        /// </summary>
        public void Emit(Vector3 position, int count)
        {
            ParticleSystem.EmitParams emitParams = new ParticleSystem.EmitParams();
            emitParams.position = position;
            system.Emit(emitParams, count);
        }
    }
}
