/*
 * Plays collapse and strain effects for a fractured structure. Start resolves the health source
 * and subscribes PlayEffects to the FractureMesh's onFracture event. That event reports a chunk
 * count, and the collapse particles and sounds fire once the count reaches minChunkRemoval; with
 * the default of 5, a count of 4 plays nothing and 5 plays both. Start also begins a loop that
 * plays a strain sound every strainPlayRate seconds while health is below strainHealth. OnDestroy
 * removes the subscription so the FractureMesh stops calling into a destroyed component.
 */
using UnityEngine;
using Zenrovan.Audio;
using Zenrovan.Particles;

namespace Zenrovan.Generation.Demolition
{
    /// <summary>
    /// Allows effect collections to be played during fracturing
    /// </summary>
    public class CollapseEffects : MonoBehaviour
    {
        #region General Header
        /// <summary>
        /// The fracture mesh object to respond to
        /// </summary>
        [Tooltip("The fracture mesh object to respond to")]
        [SerializeField]
        [Header("General")]
        private FractureMesh fractureMesh;

        /// <summary>
        /// The minimum amount of chunks needed to be removed for the collapse to occur
        /// </summary>
        [Tooltip("The minimum amount of chunks needed to be removed for the collapse to occur")]
        [SerializeField]
        private int minChunkRemoval = 5;

        /// <summary>
        /// The health object that can affect how strong the structure is
        /// </summary>
        [Tooltip("The health object that can affect how strong the structure is")]
        [SerializeField]
        private Object healthObject;
        #endregion

        #region Collapse Header
        /// <summary>
        /// Effect played when this entire object is demolished
        /// </summary>
        [Tooltip("Effect played when this entire object is demolished")]
        [SerializeField]
        [Header("Collapse")]
        private GlobalParticleWorker collapseEffect;

        /// <summary>
        /// The sounds to make when entire building collapses
        /// </summary>
        [Tooltip("The sounds to make when entire building collapses")]
        [SerializeField]
        private AudioCollection collapseSounds;
        #endregion

        #region Strain Header
        /// <summary>
        /// The sounds to make when building is barely standing
        /// </summary>
        [Tooltip("The sounds to make when building is barely standing")]
        [Header("Strain"), SerializeField]
        private AudioCollection strainSounds;

        /// <summary>
        /// The health percent at which to start strain sounds
        /// </summary>
        [Tooltip("The health percent at which to start strain sounds")]
        [SerializeField]
        [Range(0, 1)]
        private float strainHealth = 0.5f;

        /// <summary>
        /// The rate at which to play strain sounds
        /// </summary>
        [Tooltip("The rate at which to play strain sounds")]
        [SerializeField]
        [Range(2, 10)]
        private float strainPlayRate = 3;
        #endregion

        /// <summary>
        /// The health component
        /// </summary>
        private IHealth health;

        #region Methods
        /// <summary>
        /// Start is called when this component is created
        /// </summary>
        private void Start()
        {
            // Unity calls OnValidate only in the editor, so it is called here to resolve health at
            // runtime before the strain loop first reads it.
            OnValidate();

            // initialize the fracturing callback
            fractureMesh.onFracture += PlayEffects;

            // if we need to play strain sounds
            if (strainSounds != null && health != null)
            {
                // The loop checks health on its first pass before any wait, so a structure that
                // starts below strainHealth begins straining at once.
                StartCoroutine(PlayStrainSounds());
            }
        }

        /// <summary>
        /// Called when we're changed
        /// </summary>
        private void OnValidate()
        {
            // healthObject is passed by ref, so the call may replace the serialized reference as
            // well as return the interface.
            health = healthObject.Validate<IHealth>(ref healthObject);
        }

        /// <summary>
        /// OnDestroy is called when this component is destroyed
        /// </summary>
        private void OnDestroy()
        {
            // This removal pairs with the subscription in Start; without it the event would keep a
            // reference to this destroyed component.
            fractureMesh.onFracture -= PlayEffects;
        }

        /// <summary>
        /// Plays different effects based on the number of chunk fractures
        /// </summary>
        private void PlayEffects(int fractureCount)
        {
            // if we're going to collapse
            if (fractureCount >= minChunkRemoval)
            {
                // play the effect
                collapseEffect.Emit();

                // play the sounds
                collapseSounds.PlayRandomWorldClip(transform);
            }
        }

        /// <summary>
        /// Loops through and plays strained sounds after waiting a short time
        /// </summary>
        private System.Collections.IEnumerator PlayStrainSounds()
        {
            // The loop checks first and then waits, so with a rate of 3 sounds can play at 0, 3
            // and 6 seconds while health stays low. The comparison is strict, so health exactly at
            // strainHealth does not strain.
            while (true)
            {
                // if we're low on health
                if (health.HealthPercent < strainHealth)
                {
                    // play the strain sounds
                    strainSounds.PlayRandomWorldClip(transform);
                }

                // wait the amount of time
                yield return Yielder.Get(strainPlayRate);
            }
        }
        #endregion
    }
}
