namespace Zenrovan.Vehicle
{
	using UnityEngine;

	/// <summary>
	/// Keeps track of the speed of the wheel to update the position.
	/// </summary>
	public class WheelMovement : MonoBehaviour 
	{
		#region Fields

		protected const float FULL_ROTATION = 360f;

		protected Rigidbody rBody;
		protected RigidbodyExtension speedMonitor;
		protected float angularMovement;
		protected float circumference;

		[SerializeField]
		[Tooltip("The diameter of the wheel")]
		protected float diameter = 1f;

		[Tooltip("The axis to spin the wheels around")]
		[SerializeField]
		protected Vector3 rollAxis = Vector3.right;

		#endregion Fields

		#region Methods

		protected virtual void Awake()
		{
			this.rBody = GetComponentInParent<Rigidbody>();
			this.speedMonitor = GetComponentInParent<RigidbodyExtension>();

			this.circumference = this.diameter * Mathf.PI;
		}

		protected virtual void Update()
		{
			this.UpdateSpeed(this.speedMonitor.Speed, this.speedMonitor.LocalVelocity);

			this.transform.Rotate(this.rollAxis, this.angularMovement * Time.deltaTime);
		}

		/// <summary>
		/// Updates wheels speed.
		/// </summary>
		/// <param name="speed"> The speed of the root. </param>
		/// <param name="localVelocity"> The local velocity of the root. </param>
		public void UpdateSpeed(float speed, Vector3 localVelocity)
		{
			this.angularMovement = (localVelocity.magnitude / this.circumference) * FULL_ROTATION;
			this.angularMovement = localVelocity.z > 0f ? this.angularMovement : -this.angularMovement;
		}

		#endregion Methods
	}
}
