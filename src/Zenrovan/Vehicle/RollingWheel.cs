namespace Zenrovan.Vehicle
{
	using UnityEngine;

	/// <summary>
	/// Takes a wheelcollider and links it to mimic a wheel mesh, without the need for a publically accessible hub.
	/// </summary>
	public class RollingWheel : MonoBehaviour 
	{
		#region Fields

		[Header("Wheel")]
		[Tooltip("The wheel collider to mimic")]
		[SerializeField]
		private WheelCollider wheelCollider;

		#endregion Fields

		#region Methods

		private void Update()
		{
			this.Move();
			this.CheckWheelSpin();
		}

		private void CheckWheelSpin()
		{
			WheelHit wheelHit;
			this.wheelCollider.GetGroundHit(out wheelHit);
		}

		/// <summary>
		/// Sets the position of the local wheel to the wheelcollider.
		/// </summary>
		private void Move()
		{
			Vector3 position;
			Quaternion rotation;

			this.wheelCollider.GetWorldPose(out position, out rotation);

			this.transform.position = position;
			this.transform.rotation = rotation;
		}

		#endregion Methods
	}
}
