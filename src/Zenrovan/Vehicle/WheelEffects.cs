namespace Zenrovan.Vehicle
{
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// Holds instructions for a wheel spin event.
	/// </summary>
	public abstract class WheelEffects : MonoBehaviour
	{
		#region Fields

		protected static Dictionary<WheelCollider, WheelEffects> wheelHitInformation = new Dictionary<WheelCollider, WheelEffects>();

		[SerializeField]
		[Tooltip("The wheel collider that we are using to emit particles")]
		protected WheelCollider wheelCollider;

		[SerializeField]
		[Tooltip("The threshold for triggering wheel spin")]
		protected float wheelSpinThreshold = 0.3f;

		[SerializeField]
		[Tooltip("The spin to pass throgh the event")]
		protected float spinMultiplier = 10f;

		protected WheelHit wheelHit;

		#endregion Fields

		#region Methods

		protected virtual void Awake()
		{
			if (!wheelHitInformation.ContainsKey(this.wheelCollider))
			{
				wheelHitInformation.Add(this.wheelCollider, this);
			}
		}

		private void FixedUpdate()
		{
			this.CheckWheelSpin();
		}

		/// <summary>
		/// Gets the wheels ground hit and invokes the wheelspin event if we are spinning.
		/// </summary>
		private void CheckWheelSpin()
		{
			WheelEffects hitInformation = wheelHitInformation[this.wheelCollider];

			if (hitInformation == this)
			{
				this.wheelCollider.GetGroundHit(out wheelHit);
			}

			WheelHit groundHit = hitInformation.getWheelHit();

			if(Mathf.Abs(groundHit.forwardSlip) > this.wheelSpinThreshold)
			{
				this.Spin(Mathf.Abs(groundHit.forwardSlip) * this.spinMultiplier);
			}
			else
			{
				this.Spin(0f);
			}
		}

		/// <summary>
		/// Gets this wheels ground data.
		/// </summary>
		/// <returns> The WheelHit object representing that hit. </returns>
		private WheelHit getWheelHit()
		{
			return this.wheelHit;
		}

		/// <summary>
		/// Called when we are spinning, handles the properties of the spin.
		/// </summary>
		/// <param name="amount"> The amount that we are spinning by. </param>
		protected abstract void Spin(float amount);

		#endregion Methods
	}
}
