/*
 * Plays a random impact sound at this transform and emits a particle effect whenever the
 * referenced fracture mesh reports a full fracture. It subscribes in Start and unsubscribes in
 * OnDestroy.
 */
using Zenrovan.Particles;
using Zenrovan.Audio;
using UnityEngine;

namespace Zenrovan.Generation.Demolition
{
    public class ImpactEffects : MonoBehaviour
    {
        [SerializeField, Header("General")]
        [Tooltip("The fracture mesh object to respond to")]
        private FractureMesh fractureMesh;

        [SerializeField]
        [Tooltip("If this effect should play only once")]
        private bool playOnce;

        [SerializeField, Header("Effects")]
        [Tooltip("Effects to play on impact positions")]
        private GlobalParticleWorker impactEffect;

        [SerializeField, Header("Audio")]
        [Tooltip("The sounds to make when colliding with something")]
        private AudioCollection impactSounds;

        private bool hasPlayed;

        private void Start()
        {
            // Requires fractureMesh to be assigned before Start; the matching removal happens in
            // OnDestroy.
            fractureMesh.onFracture += PlayEffects;
        }

        private void OnDestroy()
        {
            fractureMesh.onFracture -= PlayEffects;
        }

        private void PlayEffects(int fractureCount)
        {
            // With playOnce set, only the first fracture plays anything; otherwise every fracture
            // plays, since hasPlayed only blocks replays when playOnce is on.
            if (!playOnce || !hasPlayed)
            {
                impactSounds.PlayRandomWorldClip(transform);
                impactEffect.Emit();
            }

            hasPlayed = true;
        }
    }
}
