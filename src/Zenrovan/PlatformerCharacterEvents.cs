/*
 * Exposes parameterless methods that play the character's footstep, impact, squash and slide
 * sounds, and forwards the portal-exit signal to an inspector UnityEvent. Start falls back to an
 * AudioPlayer on the same object and builds the slide id, so the slide methods rely on Start
 * having run.
 */
using Zenrovan.Audio;
using UnityEngine;
using UnityEngine.Events;

namespace Zenrovan
{
    public class PlatformerCharacterEvents : MonoBehaviour
    {
        [SerializeField]
        private AudioCollection slideAudio;

        [SerializeField]
        private AudioSetting slideSetting;

        [SerializeField]
        private AudioCollection footstepAudio;

        [SerializeField]
        private AudioCollection impactAudio;

        [SerializeField]
        private AudioCollection squashAudio;

        [SerializeField]
        private UnityEvent onExitPortal;

        [SerializeField]
        private AudioPlayer audioPlayer;

        private int slideHash;

        void Start()
        {
            if (audioPlayer == null)
            {
                audioPlayer = GetComponent<AudioPlayer>();
            }
            // The id combines the root object's name with "Slide", so characters under differently
            // named roots start and fade separate slide sounds.
            slideHash = (transform.root.name + "Slide").GetHashCode();
        }

        public void PlayFootstepAudio()
        {
            footstepAudio.PlayRandomLocalClip(transform);
        }

        public void PlaySlideAudio()
        {
            audioPlayer.PlayWorld(slideAudio.RandomClip, slideHash);
        }

        public void StopSlideAudio()
        {
            audioPlayer.FadeAudio(slideHash, 0);
        }

        public void PlayImpactAudio()
        {
            impactAudio.PlayRandomClip();
        }

        public void PlaySquashAudio()
        {
            squashAudio.PlayRandomClip();
        }

        public void OnExitPortal()
        {
            onExitPortal.Invoke();
        }
    }
}
