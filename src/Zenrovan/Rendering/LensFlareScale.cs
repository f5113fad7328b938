/*
 * Sets one lens flare's brightness to intensity divided by its distance to a target, which is the
 * main camera unless one is assigned, and refreshes it on each interval update.
 */
using UnityEngine;

namespace Zenrovan.Rendering
{
	[RequireComponent (typeof(LensFlare))]
	public class LensFlareScale : FastBehaviour
	{
		[SerializeField]
		[Tooltip("The target transform to scale with")]
		private Transform target;

		[SerializeField]
		[Tooltip("The intensity to apply to rhe flare")]
		private float intensity = 5;

		private LensFlare lensFlare;

		private void Awake ()
		{
			lensFlare = GetComponent<LensFlare> ();

			// The target the flare should look at is the main camera
			if (!target)
				target = GameObject.FindWithTag ("MainCamera").transform;
		}

		protected override void IntervalUpdate ()
		{
			UpdateFlare ();
		}

		public void UpdateFlare ()
		{
			// For example, intensity 5 at distance 2 gives a brightness of 2.5.
			lensFlare.brightness = intensity / Vector3.Distance (transform.position, target.position);
		}
	}
}
