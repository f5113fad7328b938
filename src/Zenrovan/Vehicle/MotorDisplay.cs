namespace Zenrovan.Vehicle
{
	using Zenrovan.UI;
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// Handles displaying motor RPM to a Text component, can display the speed ratio too.
	/// </summary>
	public class MotorDisplay : UIDisplay
	{
		#region Fields

		[Tooltip("If we should auto target the player")]
		[SerializeField]
		private bool autoTargetPlayer;

		[SerializeField]
		[Tooltip("The target motor that we are monitoring")]
		private Motor targetMotor;

		[SerializeField]
		[Tooltip("The Text component that is used to display rpm")]
		private Text rpmDisplay;

		[SerializeField]
		[Tooltip("The multiplier used to calculate the display (3.6kph, 2.23694mph)")]
		private float unitMultiplier = 1f;

		#endregion Fields

		#region Methods

		protected override void Awake()
		{
			base.Awake();

			if (this.autoTargetPlayer)
			{
				this.targetMotor = GameObject.FindGameObjectWithTag("Player").GetComponent<Motor>();
			}
		}

		private void Update()
		{
			if (this.targetMotor)
			{
				this.DisplayRPM();
			}
		}

		/// <summary>
		/// Displays the rpm to a text component.
		/// </summary>
		private void DisplayRPM()
		{
			this.rpmDisplay.text = string.Format(this.format, (this.targetMotor.TorquePoint * this.unitMultiplier) + 1000f) + "rpm";
		}

		#endregion Methods
	}
}
