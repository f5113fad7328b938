/*
 * Rotates this object each update to face a Target, either at once or by easing toward it. Awake
 * builds the Target from the inspector transform or from the current camera. The OurTarget
 * property and ClearTarget let other code replace it later, and ElectedUpdate does the turning.
 */
using UnityEngine;

namespace Zenrovan.Utility
{
	/// <summary>
	/// Allows a object to LookAt something. (ie. follow a specific target)
	/// </summary>
	public class LookAt : UpdatingBehaviour, ITargeter
	{
		#region Properties

		/// <summary>
		/// Replaces the target that Awake set up. Assigning a Target that IsEmpty stops the
		/// rotation.
		/// </summary>
		public Target OurTarget {
			get {
				return setTarget;
			}
			set {
				setTarget = value;
			}
		}
		
		#endregion

		#region Fields

		[SerializeField]
		[Tooltip("If we should automatically target the current camera")]
		private bool targetCurrentCamera;
		
		[SerializeField]
		[Tooltip("The target to look at")]
		private Transform target;

		[Tooltip("If we should slowly rotate towards the target")]
		[SerializeField]
		private bool lerpLookAt;

		[SerializeField]
		[Tooltip("The look at speed")]
		private float lerpSpeed = 10;

		/// <summary>
		/// Starts as a default-constructed Target, the same value ClearTarget restores.
		/// </summary>
		private Target setTarget = new Target();

		#endregion

		#region Private Methods

		private void Awake()
		{
			// When this flag is set, the camera replaces any transform assigned in the inspector.
			if(targetCurrentCamera)
			{
				target = CameraManager.Current.transform;
			}

			if(target)
			{
				setTarget = new Target(target);
			}
		}

		#endregion

		#region Utility Methods

		/// <summary>
		/// Clears the target.
		/// </summary>
		public void ClearTarget()
		{
			setTarget = new Target();
		}

		#endregion

		public override void ElectedUpdate()
		{
			// With an empty target the rotation is left exactly as it is.
			if( setTarget.IsEmpty ) return;

			if(setTarget.Transform != null)
			{
				if(!lerpLookAt)
				{
					// The up vector is the target's own back direction in world space, so the roll
					// follows the target's orientation and not world up.
					transform.rotation = Quaternion.LookRotation(setTarget.Position - transform.position, setTarget.Transform.TransformDirection(Vector3.back));			
				}
				else
				{
					// Quaternion.Lerp clamps t to 0..1. With lerpSpeed 10 at 60 fps, t is about
					// 0.16, so each frame closes about 16% of the remaining angle.
					transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(setTarget.Position - transform.position, setTarget.Transform.TransformDirection(Vector3.back)), lerpSpeed * Time.deltaTime);
				}
			}
			else
			{
				// Reached every frame while the target has no Transform, so the error is logged
				// once per update.
				Debug.LogError("LookAt currently does not support Target with position");
			}
		}
    }
}
