/*
 * Shows the watched Motor's TorquePoint on a Slider every frame, lifted above a floor so a running
 * engine never reads empty, optionally snapped to steps for a digital look, and plays a flash clip
 * while the torque point is past the limiter. Awake must run first: it adds the Animation
 * component, resolves the motor and registers the clip under its own name, which Animate later
 * uses to play it.
 */
namespace Zenrovan.Vehicle
{
	using DG.Tweening;
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// Displays the engines load/rpm output in a slider.
	/// </summary>
	[RequireComponent(typeof(Slider))]
	public class MotorRPMSlider : MonoBehaviour
	{
		#region Fields

		[SerializeField]
		[Tooltip("The motor simulator that we are displaying rpm for")]
		private Motor motorSimulator;

		[SerializeField]
		[Tooltip("The rpm point where we play the animation")]
		private float limiterPoint = 0.975f;

		[SerializeField]
		[Tooltip("The animation to play when on the limiter")]
		private AnimationClip limiterClip;

		[Tooltip("If we should target the player motor")]
		[SerializeField]
		private bool targetPlayer;

		[Tooltip("The minimum rpm to display when running")]
		[SerializeField]
		private float minRunningRPMDisplay = 0.1f;
		
		[Tooltip("The increments to move in, this can create a digital effect, leave as 0f for smooth")]
		[SerializeField]
		private float increments = 0.05f;

		private float rpmRange;
		private Slider rpmSlider;
		private int animationBoolHash;
		private Animation flashAnimation;

		#endregion Fields

		#region Methods

		private void Awake()
		{
			this.flashAnimation = this.gameObject.AddComponent<Animation>();

			this.rpmSlider = this.GetComponent<Slider>();

			if (this.targetPlayer)
			{
				this.motorSimulator = GameObject.FindWithTag("Player").GetComponent<Motor>();
			}

			// The torque point is squeezed into [minRunningRPMDisplay, 1]; with 0.1 the range is
			// 0.9.
			this.rpmRange = 1f - this.minRunningRPMDisplay;
			this.flashAnimation.AddClip(this.limiterClip, this.limiterClip.name);
		}

		private void Update()
		{
			// Example: TorquePoint 0.5 gives 0.5 * 0.9 + 0.1 = 0.55.
			float rpm = (this.motorSimulator.TorquePoint * this.rpmRange) + this.minRunningRPMDisplay;

			// Digital increments, false if 0
			if (this.increments != 0f)
			{
				// Snaps to the nearest step: with 0.05, 0.57 / 0.05 = 11.4 rounds to 11, giving
				// 0.55.
				rpm = Mathf.RoundToInt(rpm / this.increments) * this.increments;
			}

			this.rpmSlider.value = rpm;

			if (this.flashAnimation)
			{
				this.Animate();
			}
		}

		private void Animate()
		{
			// Tests the raw torque point, not the offset or snapped slider value.
			if (this.motorSimulator.TorquePoint > this.limiterPoint)
			{
				this.flashAnimation.Play(this.limiterClip.name);
			}
			else
			{
				this.flashAnimation.Stop();
			}
		}

		#endregion Methods
	}
}
