/*
 * Plays timed sounds and effects for the hub character's portal fall, get-up and entry; each
 * public handler only starts a coroutine that spaces its steps with fixed waits.
 */
using System.Collections;
using Zenrovan.Audio;
using UnityEngine;

namespace Zenrovan
{
	public class HubCharacterEvents : MonoBehaviour
	{
		public AudioClip fallLandAudio;
		public AudioClip dustOffAudio;
		public AudioCollection vineSwipeAudio;
		public GameObject dustOffEffect;
		public GameObject portalMask;
		public ParticleSystem mirrorCharacterGlowEffect;

		[SerializeField] private AudioPlayer audioPlayer;

		void Start()
		{
			// Falls back to an AudioPlayer on this object when none is assigned.
			if (audioPlayer == null)
			{
				audioPlayer = GetComponent<AudioPlayer>();
			}
		}

		public void OnHubPortalFallOut ()
		{
			StartCoroutine (DelayOnHubPortalFallOut ());
		}

		/// <summary>
		/// Shows the portal mask for 0.3 seconds, then plays the landing sound 0.1 seconds after
		/// hiding it, 0.4 seconds after the call.
		/// </summary>
		IEnumerator DelayOnHubPortalFallOut ()
		{
			portalMask.SetActive (true);

			yield return new WaitForSeconds (0.3f);

			portalMask.SetActive (false);

			yield return new WaitForSeconds (0.1f);

			audioPlayer.PlayLocalAudio (fallLandAudio);
		}

		public void OnHubPortalFallGetUp ()
		{
			StartCoroutine (DelayOnHubPortalFallGetUp ());
		}

		IEnumerator DelayOnHubPortalFallGetUp ()
		{
			yield return new WaitForSeconds (0.6f);

			audioPlayer.PlayLocalAudio (dustOffAudio);

			dustOffEffect.SetActive (true);
		}

		public void OnHubPortalGetInto ()
		{
			StartCoroutine (DelayOnHubPortalGetInto ());
		}

		IEnumerator DelayOnHubPortalGetInto ()
		{
			yield return new WaitForSeconds (0.4f);

			vineSwipeAudio.PlayRandomLocalClip (this.transform);

			yield return new WaitForSeconds (0.2f);

			mirrorCharacterGlowEffect.Stop ();
		}

        /// <summary>
        /// Turns the dust effect back off so the next get-up can activate it again.
        /// </summary>
        public void OnDisable()
        {
            dustOffEffect.SetActive(false);
        }
    }
}
