namespace Zenrovan.Vehicle
{
	using System;
	using UnityEngine;
	using UnityEngine.Events;

	/// <summary>
	/// Takes on the speed monitoring extension to control gear shifting logic.
	/// </summary>
	public class Gearbox : MonoBehaviour
	{
		#region Properties

		/// <summary>
		/// Holds the gear we are currently driving in.
		/// </summary>
		public Gear CurrentGear { get; private set; }

		#endregion Properties

		#region Fields

		// General

		[SerializeField]
		[Tooltip("The time that it takes to shift gear")]
		private float shiftDelay = 0.1f;

		[SerializeField]
		[Header("General")]
		[Tooltip("If the gearbox should change gears automatically")]
		private bool automatic;

		[SerializeField]
		[Tooltip("If we should debug the gearbox")]
		private bool debug;

		// Gears

		[SerializeField]
		[Header("Gears")]
		[Tooltip("The forward gears in this gearbox ie. 1-6")]
		private Gear[] forwardGears;

		[SerializeField]
		[Tooltip("The neutral gear.")]
		private Gear neutralGear;

		[SerializeField]
		[Tooltip("The reverse gear.")]
		private Gear reverseGear;

		// Gear Change

		[SerializeField]
		[Tooltip("Methods to invoke when the gear is changed")]
		public UnityEvent onGearChanged;

		private int currentForwardGear;
		private bool changingGear;
		private RigidbodyVehicleExtension speedMonitor;

		#endregion Fields

		#region Methods

		private void Start()
		{
			speedMonitor = GetComponent<RigidbodyVehicleExtension>();

			CurrentGear = automatic ? forwardGears[0] : neutralGear;
		}

		/// <summary>
		/// Check to see if the gear needs to change.
		/// </summary>
		/// <param name="torquePoint"> The torque amount to check. </param>
		/// <param name="input"> The input value to pass through. </param>
		public void CheckToChangeGear(float torquePoint, float input)
		{
			if (automatic && !changingGear)
			{
				AutomaticallyChangeGear(torquePoint, input);
			}
		}

		/// <summary>
		/// Check if the gearbox can go into driving gear.
		/// </summary>
		/// <param name="point"> The point of the gear. </param>
		public void CheckToChangeIntoGear(float point)
		{
			if (automatic && CurrentGear == neutralGear && !changingGear && point > neutralGear.shiftUpPoint)
			{
				ChangeUpGear();
			}
		}

		/// <summary>
		/// Multiply the power push torque by the the correct value for this gear.
		/// </summary>
		/// <param name="power"> The power to pass through the gear. </param>
		/// <param name="input"> The input value to pass through. </param>
		/// <param name="noPowerMultiplier"> Multiply the power by a no power multiplier in certain operations. </param>
		/// <returns> The new power afforded to the wheels. </returns>
		public float GetAppliedPower(float power, float input, float noPowerMultiplier = 0f)
		{
			if (!changingGear)
			{
				if (this.CurrentGear == this.reverseGear && input < 0f)
				{
					return -Mathf.Abs(power);
				}
				else if (this.CurrentGear != this.neutralGear && input > 0f)
				{
					return Mathf.Abs(power);
				}
			}

			return power * noPowerMultiplier;
		}

		/// <summary>
		/// Changes down a gear on the gearbox.
		/// </summary>
		public void ChangeDownGear()
		{
			if (this.InvokeGearChange("ChangeDownGear"))
			{
				return;
			}

			if (this.CurrentGear != this.neutralGear)
			{
				if (this.currentForwardGear == 0)
				{
					this.SetNeutralGear();
				}
				else
				{
					--this.currentForwardGear;
					this.PutInGear();
				}
			}
		}

		/// <summary>
		/// Changes reverse for neutral.
		/// </summary>
		public void SetReverseGear()
		{
			if (this.InvokeGearChange("SetReverseGear"))
			{
				return;
			}

			if (this.CurrentGear != this.reverseGear)
			{
				this.currentForwardGear = 0;
				this.CurrentGear = this.reverseGear;

				this.speedMonitor.MaxSpeed = this.CurrentGear.maxSpeed;
				this.onGearChanged.Invoke();
			}
		}

		/// <summary>
		/// Changes gear back to neutral.
		/// </summary>
		public void SetNeutralGear()
		{
			if (this.InvokeGearChange("SetNeutralGear"))
			{
				return;
			}

			if (this.CurrentGear != this.neutralGear)
			{
				this.currentForwardGear = 0;
				this.CurrentGear = this.neutralGear;

				this.speedMonitor.MaxSpeed = this.CurrentGear.maxSpeed;
				this.onGearChanged.Invoke();
			}
		}

		/// <summary>
		/// Changes up a gear on the gearbox.
		/// </summary>
		public void ChangeUpGear()
		{
			if (this.CurrentGear == this.neutralGear || this.CurrentGear == this.reverseGear || this.currentForwardGear != this.forwardGears.Length - 1)
			{
				if (this.InvokeGearChange("ChangeUpGear"))
				{
					return;
				}

				if (this.CurrentGear == this.neutralGear)
				{
					this.currentForwardGear = 0;
					this.PutInGear();
				}
				else if (this.CurrentGear == this.reverseGear)
				{
					this.currentForwardGear = 0;
					this.SetNeutralGear();
				}
				else if (this.currentForwardGear < this.forwardGears.Length - 1)
				{
					++this.currentForwardGear;
					this.PutInGear();
				}
			}
		}

		/// <summary>
		/// Activates the set forward gear.
		/// </summary>
		private void PutInGear()
		{
			this.CurrentGear = this.forwardGears[this.currentForwardGear];
			this.speedMonitor.MaxSpeed = this.CurrentGear.maxSpeed;
			this.onGearChanged.Invoke();
		}

		/// <summary>
		/// Automatically changes gear based off the drive ratio.
		/// </summary>
		/// <param name="driveRatio"> Holds the ratio between the maximum and current speed of the wheels, 1 = max, 0 = nothing. </param>
		/// <param name="input"> The input value to pass through. </param>
		private void AutomaticallyChangeGear(float driveRatio, float input)
		{
			this.speedMonitor.MaxSpeed = this.CurrentGear.maxSpeed;

			if (this.CurrentGear == this.reverseGear)
			{
				if (input > 0f && driveRatio < this.CurrentGear.shiftDownPoint)
				{
					this.PutInGear();
				}
			}
			else
			{
				if (this.CurrentGear != this.reverseGear)
				{
					if (driveRatio > this.CurrentGear.shiftUpPoint)
					{
						this.ChangeUpGear();
					}
					else if (driveRatio < this.CurrentGear.shiftDownPoint && this.currentForwardGear != 0)
					{
						this.ChangeDownGear();
					}
					else if (driveRatio < this.CurrentGear.shiftDownPoint && this.currentForwardGear == 0 && input < 0f)
					{
						this.SetReverseGear();
					}
				}
			}
		}

		/// <summary>
		/// Invoke the change gear method.
		/// </summary>
		/// <param name="changeGearMethod"> The method to invoke. </param>
		/// <returns> If we should cancel the gear change and still be in gear. </returns>
		private bool InvokeGearChange(string changeGearMethod)
		{
			if (debug)
			{
				print(changeGearMethod);
			}

			if (!this.changingGear)
			{
				this.CancelInvoke();
				this.Invoke(changeGearMethod, this.shiftDelay);

				return this.changingGear = true;
			}

			if (IsInvoking())
			{
				return this.changingGear;
			}

			return this.changingGear = false;
		}
		#endregion Methods

		#region Other

		/// <summary>
		/// Represents a gear on the gearbox.
		/// </summary>
		[Serializable]
		public class Gear
		{
			[Tooltip("The name of the gear for display (ie R, N, 1, 2, 3)")]
			public string name = "N";
			[Tooltip("The max speed through this gear")]
			public float maxSpeed = 20f;
			[Range(0f, 1f)]
			[Tooltip("The shift up point in the gear as a percent, from 0-1")]
			public float shiftUpPoint = 0.95f;
			[Tooltip("The shift down point in the gear as a percent, from 0-1")]
			[Range(0f, 1f)]
			public float shiftDownPoint = 0.25f;
		}

		#endregion Other
	}
}
