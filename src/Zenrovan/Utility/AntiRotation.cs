/*
 * Keeps an object tilted against a single input axis by easing the raw z component of its local
 * rotation quaternion toward half the negated axis value on every update. The IInput source is
 * resolved from a serialized object in both Awake and OnValidate, and ElectedUpdate feeds that
 * axis into AntiRotate.
 */
using UnityEngine;
using Zenrovan.UserInput;

namespace Zenrovan.Utility
{
	/// <summary>
	/// Can be used to auto anti rotate something (ie. have it levelled with the ground)
	/// </summary>
	public class AntiRotation : UpdatingBehaviour
	{
		#region Properties

		/// <summary>
		/// Public and settable, so other code can swap the input source after Awake has resolved
		/// one from inputObject.
		/// </summary>
		public IInput Input { get; set; }

		#endregion

		#region Fields

		[SerializeField]
		[Tooltip("Object to generate input values from, must inherit IInput")]
		private Object inputObject;

		[Tooltip("The axis to use for rotation")]
		[SerializeField]
		private string rotationAxis = "Horizontal";

		#endregion

		#region Unity Methods

		virtual protected void Awake()
		{
			Input = inputObject.Validate<IInput>();
		}

		void OnValidate()
		{	
			Input = inputObject.Validate<IInput>();
		}

		#endregion

		public override void ElectedUpdate()
		{
			AntiRotate(Input.GetAxis(rotationAxis));
		}

		#region Public Methods

		/// <summary>
		/// Antis the rotate.
		/// </summary>
		/// <param name="input">Input.</param>
		public void AntiRotate(float input)
		{
			float speed = 4.0f;
			// An axis value of 1 becomes a target of -0.5, so the object tilts the opposite way at
			// half strength.
			input = -input / 2;
			
			// Mathf.Lerp clamps t to 0..1. At 60 fps t is about 0.016 * 4 = 0.064, so from z = 0
			// toward -0.5 one frame gives about -0.032.
			input = Mathf.Lerp(transform.localRotation.z, input, Time.deltaTime * speed);
			
			// Only the quaternion's z component is replaced. x, y and w are kept as they are and
			// the result is assigned without normalizing.
			transform.localRotation = new Quaternion(transform.localRotation.x, transform.localRotation.y, input, transform.localRotation.w);
		}

		#endregion
	}
}
