using UnityEngine;

namespace Zenrovan.Generation
{
    /// <summary>
    /// An asset that generates content from a seed, the same content for the same seed
    /// </summary>
    public abstract class RandomGenerator : ScriptableObject
    {
        [SerializeField, Tooltip("The seed of the generation")]
        protected int seed;

        /// <summary>
        /// The random numbers of the current generation
        /// </summary>
        protected System.Random psuedoRandom = new System.Random();
    }
}
