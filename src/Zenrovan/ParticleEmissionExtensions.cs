using UnityEngine;

namespace Zenrovan
{
    /// <summary>
    /// Extensions for the emission of particle systems
    /// </summary>
    public static class ParticleEmissionExtensions
    {
        /// <summary>
        /// Sets the emission rate over time to a constant
        /// </summary>
        public static void SetEmissionRate(this ParticleSystem system, float rate)
        {
            ParticleSystem.EmissionModule emission = system.emission;
            emission.rateOverTime = rate;
        }
    }
}
