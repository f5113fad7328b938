namespace Zenrovan.Vehicle
{
	using Zenrovan.Particles;
	using UnityEngine;

	/// <summary>
	/// Takes on the wheel the effects concepts, emitting particles.
	/// </summary>
	[RequireComponent(typeof(ParticleSystemExtension))]
	public class WheelParticles : WheelEffects 
	{
		private ParticleSystemExtension particles;

		protected override void Awake()
		{
			base.Awake();

			this.particles = this.GetComponent<ParticleSystemExtension>();
		}

		/// <summary>
		/// Emit particles based off the spin amount.
		/// </summary>
		/// <param name="amount"> The spin amount. </param>
		protected override void Spin(float amount)
		{
			this.particles.LerpEmissionRate(amount);

			ParticleSystem.MainModule mainModule = this.particles.System.main;
			mainModule.startLifetime = amount;
		}
	}
}
