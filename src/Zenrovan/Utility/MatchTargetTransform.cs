/*
 * Copies chosen position, rotation and scale components from a target transform onto this one, in
 * Update, FixedUpdate or LateUpdate depending on updateMethod. Each of these callbacks checks the
 * mode, so only one of them does the work. When maintainOffset is set, Move keeps the distance
 * measured in Awake.
 */
using UnityEngine;

namespace Zenrovan.Utility
{
	public class MatchTargetTransform : MonoBehaviour 
	{
		#region Fields
		[Tooltip("The target to match")]
		[SerializeField]
		private Transform target;
		
		[Tooltip("The update method to use")]
		[SerializeField]
		private UpdateMethod updateMethod;

		[SerializeField]
		[Tooltip("If we should maintain the default offset from the transform")]
		private bool maintainOffset;

		[Tooltip("The axis for position to match")]
		[SerializeField]
		private AxisToggle positionAxis;

		[Tooltip("The axis for rotation to match")]
		[SerializeField]
		private RotationAxisToggle rotationAxis;

		[Tooltip("The scale axis to match")]
		[SerializeField]
		private AxisToggle scaleAxis;

		/// <summary>
		/// Recorded once in Awake as target minus self, and never updated afterwards.
		/// </summary>
		private Vector3 positionOffset;

		#endregion

		#region Private Methods

		void Awake()
		{
			// Reads target.position, so target must already be assigned when Awake runs. The
			// per-frame null checks below do not cover this call.
			positionOffset = target.position - transform.position;
		}

		void Update()
		{
			// Skips the whole step when target is missing or destroyed. Move, Rotate and Scale
			// each read target without their own check.
			if(target && updateMethod == UpdateMethod.UPDATE)
			{
				Move();
				Rotate();
				Scale();
			}
		}

		void FixedUpdate()
		{
			if(target && updateMethod == UpdateMethod.FIXED_UPDATE)
			{
				Move();
				Rotate();
				Scale();
			}
		}

		void LateUpdate()
		{
			if(target && updateMethod == UpdateMethod.LATE_UPDATE)
			{
				Move();
				Rotate();
				Scale();
			}
		}

		/// <summary>
		/// Move this instance.
		/// </summary>
		void Move()
		{
			// An axis that is turned off keeps this object's current value, so that axis is not
			// driven at all.
			float x = positionAxis.x ? target.position.x : transform.position.x;
			float y = positionAxis.y ? target.position.y : transform.position.y;
			float z = positionAxis.z ? target.position.z : transform.position.z;

			Vector3 pos = new Vector3(x, y, z);

			if(maintainOffset)
			{
				// Example: target starts at (5,0,0) and this object at (2,0,0), so the offset is
				// (3,0,0). When the target moves to (6,0,0), this object is placed at (3,0,0). Axes
				// that are not matched keep this object's value.
				pos -= Vector3.Scale(positionOffset, new Vector3(positionAxis.x ? 1 : 0, positionAxis.y ? 1 : 0, positionAxis.z ? 1 : 0));
			}

			transform.position = pos;
		}

		/// <summary>
		/// Rotate this instance.
		/// </summary>
		void Rotate()
		{
			// Mixes raw quaternion components, not Euler angles, and assigns the mix without
			// normalizing it.
			float x = rotationAxis.x ? target.rotation.x : transform.rotation.x;
			float y = rotationAxis.y ? target.rotation.y : transform.rotation.y;
			float z = rotationAxis.z ? target.rotation.z : transform.rotation.z;
			float w = rotationAxis.w ? target.rotation.w : transform.rotation.w;

			transform.rotation = new Quaternion(x, y, z, w);
		}

		/// <summary>
		/// Scale this instance.
		/// </summary>
		void Scale()
		{
			// Copies localScale, so the result matches the target's local value, not its world
			// scale.
			float x = scaleAxis.x ? target.localScale.x : transform.localScale.x;
			float y = scaleAxis.y ? target.localScale.y : transform.localScale.y;
			float z = scaleAxis.z ? target.localScale.z : transform.localScale.z;

			transform.localScale = new Vector3(x, y, z);
		}
		#endregion
	}
}
