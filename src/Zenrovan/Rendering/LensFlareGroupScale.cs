/*
 * Dims every child lens flare by its distance from a target, which defaults to the main camera, on
 * each interval update. Each flare keeps the brightness it started with, so the flares in the
 * group stay in the same proportion to each other.
 */
using UnityEngine;

namespace Zenrovan.Rendering
{
	public class LensFlareGroupScale : FastBehaviour
	{
		[SerializeField]
		[Tooltip("The target transform to scale with")]
		private Transform target;

		[SerializeField]
		[Tooltip("The intensity to apply to rhe flare")]
		private float intensity = 5;

		private LensFlare[] lensFlares;
		private float[] defaultBrightness;

		private void Awake ()
		{
			lensFlares = GetComponentsInChildren<LensFlare> ();
			defaultBrightness = new float[lensFlares.Length];

			// Cache all of the default values
			for (int i = 0; i < lensFlares.Length; i++) {
				defaultBrightness [i] = lensFlares [i].brightness;
			}

			// The target the flare should look at is the main camera
			if (!target)
				target = GameObject.FindWithTag ("MainCamera").transform;
		}

		protected override void IntervalUpdate ()
		{
			UpdateFlares ();
		}

		public void UpdateFlares ()
		{
			float distance = Vector3.Distance (transform.position, target.position);

			// Set distance
			for (int i = 0; i < lensFlares.Length; i++) {
				// For example, a default brightness of 2, intensity 5 and distance 10 give 2*5/10
				// = 1; halving the distance doubles the result.
				lensFlares [i].brightness = defaultBrightness [i] * intensity / (distance);
			}
		}
	}
}
