/*
 * Polls this WheelCollider's ground contact every physics step and raises OnCollisionEntered while
 * the contact force is above collsionForceThreshold, so the event repeats on each step of a hard
 * contact instead of firing once.
 */
namespace Zenrovan.FauxPhysics.Colliders
{
	using UnityEngine;

	/// Description: Controls collisons at specific points on a wheel collider.
	[RequireComponent(typeof(WheelCollider))]
	public class WheelColliderEvents : MonoBehaviour 
	{
		#region Variables
		[Tooltip ("If we should debug this component")]
		[SerializeField] bool debug;
		[Tooltip ("Events to invoke when a collision occurs")]
		[SerializeField]
		UnityFloatEvent OnCollisionEntered;
		[Tooltip ("The threshold of the force needed to trigger the event")]
		[SerializeField] float collsionForceThreshold = 10f;
		[Tooltip ("The max expected collsion force for scaling purposes")]
		[SerializeField] float maxCollisionForce = 100f;

		private WheelCollider wheelcollider;

		#endregion

		#region Methods
		void Awake ()
		{
			wheelcollider = GetComponent<WheelCollider> ();
		}
		
		void FixedUpdate ()
		{
			WheelHit hitCollider;

			if(wheelcollider.GetGroundHit (out hitCollider))
			{
				if (hitCollider.force > collsionForceThreshold) 
				{
					// Passes the force as a fraction of maxCollisionForce: 50 over 100 gives 0.5,
					// and forces above the max give values over 1.
					OnCollisionEntered.Invoke (hitCollider.force / maxCollisionForce);
				}

				// Logs every grounded step, not only those that pass the threshold.
				if(debug)
					print ("Wheel force = " + hitCollider.force);
				
			}
		}
		#endregion
	}
}
