namespace Zenrovan.Vehicle
{
	using Zenrovan.UserInput;
	using UnityEngine;
	using UnityEngine.Events;

	/// <summary>
	/// Holds the power curve for an acceleration simulation.
	/// </summary>
	public class Motor : MonoBehaviour
	{
		#region Properties

		/// <summary>
		/// Gets a value indicating whether we are running or not.
		/// </summary>
		public bool Running { get; set; }

		/// <summary>
		/// Gets the torque on the graph, from 0f to 1f representing the normalized torque point.
		/// </summary>
		public float TorquePoint { get; set; }

		/// <summary>
		/// Passed through torque, gets the net amount on the curve * the top speed.
		/// </summary>
		public float Power { get; private set; }

		/// <summary>
		/// Gets the amount of boost this motor has.
		/// </summary>
		public float BoostLevel { get; set; }
			
		/// <summary>
		/// Gets the maximum boost level.
		/// </summary>
		public float MaxBoost { get { return this.maxBoost; } }

		/// <summary>
		/// Gets or sets the input source.
		/// </summary>
		public IInput Input { get; set; }

		#endregion Properties

		#region Fields

		// Input

		[SerializeField]
		[Header("Input")]
		[Tooltip("Object to generate input values from, must inherit IInput")]
		private UnityEngine.Object inputObject;

		// Power

		[SerializeField]
		[Header("Power")]
		[Tooltip("The acceleration torque curve.")]
		private AnimationCurve torqueCurve;

		[SerializeField]
		[Tooltip("Homer Simpson's alias")]
		private float maxPower = 100f;

		[SerializeField]
		[Tooltip("The backfire listeners to invoke when torque point suddenly changes, or sitting on the limiter")]
		private UnityEvent backfireListeners;

		// Effects

		[SerializeField]
		[Header("Effects")]
		[Tooltip("The range that the torque point must jump to trigger a backfire")]
		private float backfireJumpRange = 0.2f;

		[SerializeField]
		[Range(0f, 1f)]
		[Tooltip("The chance that the motor will trigger the backfire event")]
		private float backfireChance = 0.1f;

		[SerializeField]
		[Tooltip("The minimum delay between backfires")]
		private float backfireDelay = 0.2f;

		// Boost

		[SerializeField]
		[Header("Boost")]
		[Tooltip("The max boost level that we can have")]
		private float maxBoost = 5f;

		[SerializeField]
		[Tooltip("The multiplier to add to the power")]
		private float boostPower = 1.5f;

		[SerializeField]
		[Tooltip("The input name to check")]
		private string boostInputName = "Boost";

		[SerializeField]
		[Tooltip("If the boost should refill on awake")]
		private bool refillOnAwake;

		private float curveLength;
		private float boostPowerMultiplier = 1f;
		private float lastTorquePoint;
		private float lastBackfireTime;

		#endregion Fields

		#region Methods

		private void Awake()
		{
			this.Running = true;
			this.Input = this.inputObject.Validate<IInput>();

			if (this.refillOnAwake)
			{
				this.RefreshBoost();
			}
		}

		private void OnValidate()
		{
			this.Input = this.inputObject.Validate<IInput>();
		}

		private void Update() 
		{
			if (this.Input != null && this.BoostLevel > 0f && this.Input.GetButton(this.boostInputName))
			{
				this.BoostLevel -= Time.deltaTime;
				this.BoostPower(this.boostPower);
			}
			else
			{
				this.BoostPower(1f);
			}
		}

		/// <summary>
		/// Boosts the power by a percentage.
		/// </summary>
		/// <param name="percentage"> The multiplier to apply to the power in the range [1, Inf]. </param>
		public void BoostPower(float percentage)
		{
			this.boostPowerMultiplier = percentage;
		}

		/// <summary>
		/// Shuts the engine down.
		/// </summary>
		public void ShutDown()
		{
			this.Running = false;
			this.Power = 0f;
		}

		/// <summary>
		/// Takes an input value and evaluates the torque curve. Returns the value of the curve at that point.
		/// </summary>
		/// <param name="input"> The input value, taken from the player controller. </param>
		/// <param name="speedRatio"> The ratio with which to evaluate the curve, [0, 1] torque = MaxPower. </param>
		/// <returns> The calculate power. </returns>
		public float CalculatePower(float input, float speedRatio)
		{
			this.TorquePoint = speedRatio;

			if (!this.Running)
			{
				return 0f;
			}

			if (this.lastTorquePoint - this.TorquePoint > this.backfireJumpRange || this.TorquePoint >= 0.999f || (this.TorquePoint > 0.5f && input == 0f))
			{
				if (Time.time - this.lastBackfireTime > this.backfireDelay && Random.Range(0f, 1f) < this.backfireChance)
				{
					this.lastBackfireTime = Time.time;
					this.backfireListeners.Invoke();
				}
			}

			this.lastTorquePoint = this.TorquePoint;
			return this.Power = this.torqueCurve.Evaluate(this.TorquePoint) * this.maxPower * input * this.boostPowerMultiplier;
		}

		/// <summary>
		/// Adds to the current boost amount.
		/// </summary>
		/// <param name="amount"> The amount to add. </param>
		public void AddBoost(float amount)
		{
			this.BoostLevel = Mathf.Clamp(this.BoostLevel + amount, 0f, this.maxBoost);
		}

		/// <summary>
		/// Refreshes the boost.
		/// </summary>
		public void RefreshBoost()
		{
			this.BoostLevel = this.maxBoost;
		}

		#endregion Methods
	}
}
