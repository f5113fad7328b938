/*
 * Pushes the root rigidbody upright with torque on each physics step. Initialize, run from Awake,
 * finds the Rigidbody on the transform root. FixedUpdate then picks the target up direction by
 * mode: world up, or the surface normal under this object, found by a raycast straight down or
 * along its own down. The torque comes from the rotation between the body's up and that target.
 */
namespace Zenrovan.FauxPhysics
{
	using UnityEngine;

	/// Description: Applies torque to the root rigidbody to keep it upright.
	public class CorrectRotation : MonoBehaviour, IInitializable
	{
		#region Types
		enum UpDirection
		{
			WORLD_UP, GROUND_UP, LOCAL_GROUND_UP
		}
		#endregion
		#region Variables

		[Tooltip ("Mode to use for correcting the direction")]
		[SerializeField] UpDirection correctionDirection;

		private Rigidbody rBody;

		[Tooltip ("The amount of force to apply to rotation")]
		[SerializeField] 
		float force = 5f;
		#endregion
		#region Methods
		public bool Initialized
		{
			get {
				return false;
			}
		}

		void Awake ()
		{
			Initialize ();
		}
		
		void FixedUpdate ()
		{
			switch(correctionDirection)
			{
			case UpDirection.WORLD_UP:
				ApplyWorldUpCorrection ();
				break;
			case UpDirection.GROUND_UP:
				ApplyGroundUpCorrection ();
				break;
			case UpDirection.LOCAL_GROUND_UP:
				ApplyLocalGroundUpCorrection ();
				break;
			}
		}

		public void Initialize()
		{
			rBody = transform.root.GetComponent<Rigidbody>();
		}

		private void ApplyWorldUpCorrection ()
		{
			Quaternion uprightRotation = Quaternion.FromToRotation (rBody.gameObject.transform.up, Vector3.up);
			// A quaternion's x, y, z are its axis times the sine of half the angle, so the torque
			// points along the correcting axis and grows with the tilt; a 90 degree tilt gives
			// about 0.707 times force, 3.5 with the default 5.
			rBody.AddTorque (new Vector3 (uprightRotation.x, uprightRotation.y, uprightRotation.z) * force);
		}

		private void ApplyGroundUpCorrection ()
		{
			Ray groundRay = new Ray (transform.position, Vector3.down);
			CorrectWithRaycast(groundRay);
		}

		private void ApplyLocalGroundUpCorrection()
		{
			// Casts along this object's own down, so the ground it finds follows its tilt.
			Ray groundRay = new Ray (transform.position, -transform.up);
			CorrectWithRaycast(groundRay);
		}

		private void CorrectWithRaycast(Ray ray)
		{
			RaycastHit hit;

			// Casts up to 100 units against every layer; with no hit or no rigidbody, nothing is
			// applied that step.
			if (rBody && Physics.Raycast(ray, out hit, 100f, Physics.AllLayers, QueryTriggerInteraction.UseGlobal)) 
			{
				Quaternion cRot = Quaternion.FromToRotation (rBody.gameObject.transform.up, hit.normal);
				rBody.AddTorque (new Vector3 (cRot.x, cRot.y, cRot.z) * force);
			}
		}
		#endregion
	}
}
