namespace Zenrovan.Vehicle
{
	using System;
    using Zenrovan.FauxPhysics;
    using UnityEngine;

	/// <summary>
	/// Takes on a vehicle controller behaviour that allows control of a vehicle with many different wheel configurations.
	/// </summary>
	[RequireComponent(typeof(Gearbox))]
	[RequireComponent(typeof(Motor))]
	public class VehicleController : RigidbodyVehicleExtension, IDriverControllable
	{
		#region Properties

		public float TorquePoint { get; private set; }
		public float DriveWheelSpeed { get; private set; }

		#endregion Properties

		#region Fields

		private const float SECONDS_PER_MINUTE = 60f;
		private const float MIN_DIRECTIONAL_SPEED = 0.5f;

		private Gearbox gearbox;
		private Motor motor;

		private Animator animator;
		private int accelerateAnimationHash;

		[SerializeField]
		[Header("Animation")]
		[Tooltip("If we should animate based on input")]
		private bool animate;

		[SerializeField]
		[Tooltip("The key to animator to set the animation float")]
		private string accelerationKey = "Acceleration";

		[SerializeField]
		[Header("Wheels")]
		[Tooltip("The wheels that provide drive")]
		private WheelCollider[] driveWheels;

		[Tooltip("The wheels that provide the steering")]
		[SerializeField]
		private WheelCollider[] steerWheels;

		[Tooltip("The steer angle of the steering wheels at full input")]
		[SerializeField]
		private float maxSteerAngle = 30f;

		[SerializeField]
		[Tooltip("The wheels that will be used for braking")]
		private BrakeWheel[] brakingWheels;

		[Tooltip("The wheels that will be used for hand-braking")]
		[SerializeField]
		private BrakeWheel[] handbrakeWheels;

		[SerializeField]
		[Header("Motor")]
		[Tooltip("The input to put through the gearbox when it is changing gear")]
		[Range(0f, 1f)]
		private float rollingTorqueMultiplier = 0.1f;
		
		#endregion Fields

		#region Methods

		protected override void Awake()
		{
			base.Awake();

			this.gearbox = this.GetComponent<Gearbox>();
			this.motor = this.GetComponent<Motor>();

			if (this.animate)
			{
				this.animator = this.GetComponent<Animator>();
				this.accelerateAnimationHash = Animator.StringToHash(this.accelerationKey);

				if (!this.animator)
				{
					Debug.LogError(this.name + " has animate checked but no animator component attached");
				}
			}
		}

		/// <summary>
		/// Invokes input based off context.
		/// </summary>
		/// <param name="input"> The input value to check, used to affect braking and accelerating. </param>
		public void AutoInput(float input)
		{
			if (input >= 0)
			{
				if (this.LocalVelocity.z > -VehicleController.MIN_DIRECTIONAL_SPEED)
				{
					this.Brake(0f);
					this.Accelerate(input);
					return;
				}
			}
			
			if (input < 0)
			{
				if (this.LocalVelocity.z > VehicleController.MIN_DIRECTIONAL_SPEED)
				{
					this.Brake(input);
					this.Accelerate(0f);
					return;
				}
			}
			
			if (input > 0)
			{
				if (this.LocalVelocity.z < -VehicleController.MIN_DIRECTIONAL_SPEED)
				{
					this.Brake(input);
					this.Accelerate(0f);
					return;
				}
			}
			
			if (input <= 0)
			{
				if (this.LocalVelocity.z < VehicleController.MIN_DIRECTIONAL_SPEED)
				{
					this.Brake(0f);
					this.Accelerate(input);
					return;
				}
			}

			Debug.LogError("Input not used " + input + " " + this.LocalVelocity.z);
		}

		/// <summary>
		/// Applies torque to the wheels based on an input value.
		/// </summary>
		/// <param name="input"> The input value to check against. </param>
		public void Accelerate(float input)
		{
			float torque = 0f;

			this.CalculateTorquePoint();
			this.gearbox.CheckToChangeGear(this.TorquePoint, input);

			if (this.DriveWheelSpeed < this.MaxSpeed)
			{
				torque = this.motor.CalculatePower(input, this.TorquePoint);
				torque = this.gearbox.GetAppliedPower(torque, input, this.rollingTorqueMultiplier);
				torque = torque / this.driveWheels.Length;
			}

			for (int wheelIndex = 0; wheelIndex < this.driveWheels.Length; wheelIndex++)
			{
				this.driveWheels[wheelIndex].motorTorque = torque;
			}

			if (this.animate && this.animator != null)
			{
				this.animator.SetFloat(this.accelerateAnimationHash, input);
			}
		}

		/// <summary>
		/// Applies a breaking method to the breaking wheels.
		/// </summary>
		/// <param name="input"> The input to use to determine brake pressure. </param>
		public void Brake(float input)
		{
			for (int wheelIndex = 0; wheelIndex < this.brakingWheels.Length; wheelIndex++)
			{
				this.brakingWheels[wheelIndex].Apply(input);
			}
		}

		/// <summary>
		/// Applies brake pressure to the handbrake wheels.
		/// </summary>
		/// <param name="input"> The input to use to determine break pressure. </param>
		public void Handbrake(float input)
		{
			for (int wheelIndex = 0; wheelIndex < this.handbrakeWheels.Length; wheelIndex++)
			{
				this.handbrakeWheels[wheelIndex].Apply(input);
			}
		}

		/// <summary>
		/// Steer the specified input.
		/// </summary>
		/// <param name="input"> The input to steer with. </param>
		public void Steer(float input)
		{
			for (int wheelIndex = 0; wheelIndex < this.steerWheels.Length; wheelIndex++)
			{
				this.steerWheels[wheelIndex].steerAngle = input * this.maxSteerAngle;
			}
		}

		/// <summary>
		/// Calculates the torque point depending on the rotational velocity of the wheels.
		/// </summary>
		private void CalculateTorquePoint()
		{
			// Get the one with the highest rpm.
			WheelCollider driveWheel = this.driveWheels[0];

			for (int wheelIndex = 1; wheelIndex < this.driveWheels.Length; wheelIndex++)
			{
				if (this.driveWheels[wheelIndex].rpm > driveWheel.rpm)
				{
					driveWheel = this.driveWheels[wheelIndex];
				}
			}

			// Get the circumference of the wheel
			float circumference = Mathf.PI * 2f * driveWheel.radius;

			// Get the speed of the wheel surface per second
			this.DriveWheelSpeed = Mathf.Abs(circumference * driveWheel.rpm / VehicleController.SECONDS_PER_MINUTE);

			if (this.MaxSpeed != 0f)
			{
				this.TorquePoint = Mathf.Clamp01(this.DriveWheelSpeed / this.MaxSpeed);
			}
			else
			{
				this.TorquePoint = 0f;
			}
		}

		#endregion Methods

		#region Other

		[Serializable]
		private class BrakeWheel
		{
			[Tooltip("The wheel collider for the brake")]
			[SerializeField]
			private WheelCollider wheelCollider;

			[Tooltip("The amount of power to apply under braking")]
			[SerializeField]
			private float power = 1000f;

			/// <summary>
			/// Applies brake torque to this wheel.
			/// </summary>
			/// <param name="input"> The input that we multiply the power by. </param>
			public void Apply(float input)
			{
				this.wheelCollider.brakeTorque = Mathf.Abs(input * this.power);
			}
		}

		#endregion Other
	}
}
