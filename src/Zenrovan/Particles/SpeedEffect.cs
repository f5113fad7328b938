/*
 * Scales a particle system's start speed with the speed of a tracked RigidbodyExtension, and can
 * turn the system to face along that body's velocity. Awake finds the target and precomputes both
 * ranges once, so changing the min or max fields at runtime has no effect on the mapping.
 */
using UnityEngine;

namespace Zenrovan.Particles
{
	[RequireComponent (typeof(ParticleSystem))]
	public class SpeedEffect : MonoBehaviour
	{
		private ParticleSystem pSystem;

		[Tooltip("The object that we are monitoring the speed of")]
		[SerializeField]
		private RigidbodyExtension rigidbodyExtension;

		[Tooltip("If we should automatically monitor the player")]
		[SerializeField]
		private bool autoTargetPlayer;

		[Tooltip("The max particle speed at the max speed")]
		[SerializeField]
		private float maxParticleSpeed = 1;

		[Tooltip("The minimum particle speed at the minimum speed")]
		[SerializeField]
		private float minParticleSpeed;

		[Tooltip("If the direction of the system should match the velocity of the object")]
		[SerializeField]
		private bool matchDirectionWithVelocity;

		[Tooltip("The offset of the rotation compared to the velocity")]
		[SerializeField]
		private Vector3 rotationOffset;

		[Tooltip("The minimum speed to apply min alpha")]
		[SerializeField]
		private float minSpeed;

		[Tooltip("The max speed to apply max alpha")]
		[SerializeField]
		private float maxSpeed;

		private float particleSpeedRange;
		private float speedRange;

		private void Awake ()
		{
			// The particle system attached
			pSystem = GetComponent<ParticleSystem> ();

			if (autoTargetPlayer)
				rigidbodyExtension = GameObject.FindWithTag ("Player").GetComponent<RigidbodyExtension> ();
			
			// Pre calculations
			particleSpeedRange = maxParticleSpeed - minParticleSpeed;
			speedRange = maxSpeed - minSpeed;
		}

		/// <summary>
		/// Maps speed linearly onto the particle range. For example, with minSpeed 0, maxSpeed 10
		/// and particle speeds 0 to 1, a speed of 5 gives (5-0)/10*1+0 = 0.5, and a speed of 20
		/// gives 2, which is clamped to 1.
		/// </summary>
		private void Update ()
		{
			// Calculate alpha percent
			float particleSpeed = (rigidbodyExtension.Speed - minSpeed) / speedRange * particleSpeedRange + minParticleSpeed;

			// Ensure within bounds of min and max
			particleSpeed = Mathf.Clamp (particleSpeed, minParticleSpeed, maxParticleSpeed);

			// Apply the new alpha
			ParticleSystem.MainModule main = pSystem.main;
			// MainModule is a handle struct, so assigning through this local copy still changes
			// the live system.
			main.startSpeed = particleSpeed;

			// A zero velocity is skipped because LookRotation has no direction to face;
			// rotationOffset is applied after aligning to the velocity.
			if (matchDirectionWithVelocity && rigidbodyExtension.RigidBody.velocity != Vector3.zero)
				transform.rotation = Quaternion.LookRotation (rigidbodyExtension.RigidBody.velocity.normalized) * Quaternion.Euler (rotationOffset);
		}
	}
}
