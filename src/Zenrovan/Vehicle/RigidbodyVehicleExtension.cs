namespace Zenrovan.Vehicle
{
	using UnityEngine;
	using Zenrovan.FauxPhysics;

	/// <summary>
	/// Supports a rigidbody with a vehicle, adding some additional methods.
	/// </summary>
	[RequireComponent(typeof(Rigidbody))]
	public class RigidbodyVehicleExtension : RigidbodyExtension
	{
		#region Properties

		/// <summary>
		/// Holds the ratio between the current locational speed, and the maximum speed allowed.
		/// </summary>
		public float SpeedRatio { get; protected set; }

		/// <summary>
		/// Gets or sets the maximum speed of the vehicle.
		/// </summary>
		public float MaxSpeed { get; set; }

		/// <summary>
		/// Gets a value indicating whether grounded.
		/// </summary>
		public bool Grounded { get; private set; }

		/// <summary>
		/// Gets a value indicating whether grounded all.
		/// </summary>
		public bool GroundedAll { get; private set; }
		#endregion Properties

		#region Fields

		private WheelCollider[] wheels;
		private RaycastSpring[] springs;

		#endregion Fields

		#region Methods

		protected override void Awake() 
		{
			base.Awake();

			wheels = this.GetComponentsInChildren<WheelCollider>();
			springs = this.GetComponentsInChildren<RaycastSpring>();
		}

		protected override void FixedUpdate()
		{
			base.FixedUpdate();

			if (this.MaxSpeed != 0f && this.CanMove)
			{
				this.SpeedRatio = Mathf.Abs(this.ForwardSpeed) / this.MaxSpeed;
			}
			else
			{
				this.SpeedRatio = 0f;
			}

			this.CheckGrounded();
		}

		private void CheckGrounded()
		{
			int groundedWheelsCount = 0;

			for (int wheelIndex = 0; wheelIndex < this.wheels.Length; wheelIndex++)
			{
				if (this.wheels[wheelIndex].isGrounded)
				{
					++groundedWheelsCount;
				}
			}

			for (int springIndex = 0; springIndex < this.springs.Length; springIndex++)
			{
				if (this.springs[springIndex].Grounded)
				{
					++groundedWheelsCount;
				}
			}

			this.GroundedAll = groundedWheelsCount == this.wheels.Length + this.springs.Length;
			this.Grounded = groundedWheelsCount > 0;
		}

		#endregion Methods
	}
}
