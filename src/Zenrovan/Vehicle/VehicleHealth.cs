/*
 * Turns collisions with the listed physic materials into Health damage. A single impact above a
 * force threshold deals damage scaled by that force, while sustained contact at speed builds up
 * damage over time and applies it in chunks. After each hit, and once at Start, the damage
 * material's alpha is set from the remaining health. Start must run before contact, because the
 * stay check reads the speed of rBody, which Start fetches.
 */
namespace Zenrovan.Vehicle
{
	using System.Linq;

	using Zenrovan.Behavioural;
	using UnityEngine;

	/// <summary>
	/// Derives from health, lays ground work to take on dynamic physics damage to vehicles.
	/// </summary>
	[RequireComponent(typeof(Rigidbody))]
	public class VehicleHealth : Health
	{
		#region Fields

		[Header("General")]
		[Tooltip("If we should debug this component")]
		[SerializeField]
		private bool debug;

		[Tooltip("The materials that will cause damage to the vehicle")]
		[SerializeField]
		private PhysicMaterial[] damagingMaterials;

		[Header("Shader Color")]
		[Tooltip("If shader damage should be applied")]
		[SerializeField]
		private bool applyShaderDamage;

		[Tooltip("The key to access the color in the material")]
		[SerializeField]
		private string materialColorKey = "_Color";

		[Tooltip("The materail that is used to display damage")]
		[SerializeField]
		private Material damageMaterial;

		[Header("Collsion Stay")]
		[Tooltip("The damage to apply on collision")]
		[SerializeField]
		private float collisionStayDamage = 1f;

		[Tooltip("The min speed needed to cause damage")]
		[SerializeField]
		private float collisionStayDamageMinSpeed = 20f;

		[Header("Collision Enter")]
		[Tooltip("The damage to apply on collision")]
		[SerializeField]
		private float collisionEnterDamage = 100f;

		[Tooltip("The min speed needed to cause damage")]
		[SerializeField]
		private float minCollisionForce = 200f;

		[SerializeField]
		[Tooltip("The min speed needed to cause damage")]
		private float maxCollisionForce = 1000f;

		/// <summary>
		/// Fetched in Start.
		/// </summary>
		private RigidbodyExtension rBody;
		/// <summary>
		/// Carries stay damage across frames and contacts until it passes 1.
		/// </summary>
		private float damageTally;

		#endregion Fields

		#region Methods

		protected override void Start()
		{
			base.Start();

			this.rBody = this.GetComponent<RigidbodyExtension>();

			this.ApplyShaderDamage();
		}

		private void OnCollisionEnter(Collision collision)
		{
			if (this.damagingMaterials.Length > 0)
			{
				float force = collision.GetForce();

				// Both the force and the material must match; the material must be one of the
				// entries in the array.
				if (force > this.minCollisionForce && this.damagingMaterials.Contains(collision.collider.sharedMaterial))
				{
					// Example with min 200, max 1000 and damage 100: force 700 gives (500 / 1000)
					// * 100 = 50. The result is not clamped, so a force of 1400 gives 120.
					float amount = ((force - this.minCollisionForce) / this.maxCollisionForce) * this.collisionEnterDamage;
					this.Hurt(amount);

					this.ApplyShaderDamage();

					if (this.debug)
					{
						print("Collison force on " + this.name + " is " + force);
					}
				}
			}
			else
			{
				Debug.LogError(this.name + " does not have any materials that will cause damage!");
			}
		}

		private void OnCollisionStay(Collision collision)
		{
			if (this.damagingMaterials.Length > 0)
			{
				// Either the vehicle's own speed or the closing speed of the contact is enough to
				// count.
				if (this.rBody.Speed > this.collisionStayDamageMinSpeed
					|| collision.relativeVelocity.magnitude > this.collisionStayDamageMinSpeed)
				{
					if (this.damagingMaterials.Contains(collision.collider.sharedMaterial))
					{
						// At 1 damage per second the tally passes 1 after just over a second of
						// contact, then the whole tally is applied and reset.
						this.damageTally += this.collisionStayDamage * Time.deltaTime;

						if (this.damageTally > 1f)
						{
							this.Hurt(this.damageTally);
							this.ApplyShaderDamage();

							this.damageTally = 0f;
						}
					}
				}
			}
			else
			{
				Debug.LogError(this.name + " does not have any materials that will cause damage!");
			}
		}

		/// <summary>
		/// Color the vehicle based on damage if we are applying shader damage.
		/// </summary>
		public void ApplyShaderDamage()
		{
			if (this.applyShaderDamage)
			{
				// Alpha rises as health falls, so with HealthPercent 0.75 the alpha is 0.25.
				this.damageMaterial.SetColor(this.materialColorKey, new Color(1, 1, 1, 1 - this.HealthPercent));
			}
		}

		#endregion Methods
	}
}
