using UnityEngine;

namespace Zenrovan.Particles
{
	[RequireComponent(typeof(ParticleSystem))]
	public class ParticleSystemExtension : FastBehaviour
	{
		[Tooltip("If the particle system should destroy itself when empty")]
		[SerializeField]
		private bool destroyWhenEmpty = true;

		[SerializeField, DisplayIf("destroyWhenEmpty", true), Tooltip("Delay for destroying the system")]
		private float destroyDelay = 2;

		public ParticleSystem System
		{
			get;
			private set;
		}

		protected virtual void Awake ()
		{
			System = GetComponent<ParticleSystem> ();
		}

		protected override void NewUpdate ()
		{
			UpdateParticles ();
		}

		protected override void IntervalUpdate ()
		{
			CheckStatus ();
		}

		/// <summary>
		/// Lerp the emission rate to the passed in value
		/// </summary>
		public void LerpEmissionRate (float rate)
		{
			System.SetEmissionRate (Mathf.Lerp (System.emission.rateOverTime.constantMax, rate, Time.deltaTime));
		}

		/// <summary>
		/// Update the particles
		/// </summary>
		private void UpdateParticles ()
		{
		}

		/// <summary>
		/// Check the status of this system
		/// </summary>
		private void CheckStatus ()
		{
			if (destroyWhenEmpty && System.particleCount == 0) {
				Destroy (this);
				Destroy (gameObject, destroyDelay);
			}
		}
	}
}
