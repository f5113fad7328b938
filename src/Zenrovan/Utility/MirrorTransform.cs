/*
 * Places this object each LateUpdate as a rotated reflection of another transform. The source
 * position is offset per axis, shifted, scaled componentwise and then rotated about the world
 * origin. The rotation is copied as Euler angles, with the chosen axes negated. The mirror
 * rotation quaternion is built once in Awake.
 */
using UnityEngine;

namespace Zenrovan.Utility
{
	/// <summary>
	/// Mirror the position and rotation from a different transform on a different axis.
	/// </summary>
	public class MirrorTransform : MonoBehaviour 
	{
		#region Fields

		[Tooltip("The transform that we are mirroring")]
		[SerializeField]
		[Header("General")]
		public Transform mirrorTransform;

		[SerializeField]
		[Tooltip("The position to mirror from")]
		public Vector3 mirrorPosition;

		[Tooltip("The direction of the mirror to go in")]
		[SerializeField]
		public Vector3 mirrorRotation = new Vector3(0, 0, 180);

		[Tooltip("Multiplies each axis value of the final position")]
		[SerializeField]
		public Vector3 positionMultiplier = Vector3.one;

		[Header("Position")]
		[SerializeField]
		[Tooltip("The offset to apply to the mirrored position")]
		public Vector3 positionOffset;

		[SerializeField]
		[Tooltip("The axis on which to mirror movement")]
		public AxisToggle mirrorMovementAxis;

		[Tooltip("The offset to apply to rotation")]
		[SerializeField]
		[Header("Rotation")]
		public Vector3 rotationOffset;

		[Tooltip("The axis on which to mirror rotation")]
		[SerializeField]
		public AxisToggle mirrorRotationAxis;

		/// <summary>
		/// Built from mirrorRotation only in Awake, so later edits to mirrorRotation have no effect
		/// at runtime.
		/// </summary>
		Quaternion mirrorSetRotation;

		#endregion

		#region Unity Methods

		void Awake()
		{
			mirrorSetRotation = Quaternion.Euler(mirrorRotation);
		}

		/// <summary>
		/// Runs in LateUpdate, so it reads the source's position after this frame's Update calls
		/// have moved it.
		/// </summary>
		void LateUpdate()
		{
			MirrorMovement();
			MirrorRotation();
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Mirrors the movement.
		/// </summary>
		void MirrorMovement()
		{
			// A toggled axis adds the mirrorPosition component to the source position. An
			// untoggled axis copies the source unchanged.
			var x = mirrorMovementAxis.x ? mirrorPosition.x + mirrorTransform.position.x : mirrorTransform.position.x;
			var y = mirrorMovementAxis.y ? mirrorPosition.y + mirrorTransform.position.y : mirrorTransform.position.y;
			var z = mirrorMovementAxis.z ? mirrorPosition.z + mirrorTransform.position.z : mirrorTransform.position.z;

			Vector3 setPosition = new Vector3(x, y, z) + positionOffset;
			// The order is offset first, then scale, then rotation. For example, a source at
			// (1,2,3) with no toggles, a zero offset, a multiplier of one and the default rotation
			// ends up at (-1,-2,3).
			setPosition.Scale(positionMultiplier);

			// The rotation turns the point about the world origin, not about mirrorTransform.
			setPosition = mirrorSetRotation * setPosition;

			transform.position = setPosition;
		}

		/// <summary>
		/// Mirrors the rotation.
		/// </summary>
		void MirrorRotation()
		{
			// Unity reports eulerAngles in 0..360, so negating one gives a value in -360..0. An
			// angle of 30 becomes -30, which is the same rotation as 330.
			float x = mirrorRotationAxis.x ? -mirrorTransform.eulerAngles.x : mirrorTransform.eulerAngles.x;
			float y = mirrorRotationAxis.y ? -mirrorTransform.eulerAngles.y : mirrorTransform.eulerAngles.y;
			float z = mirrorRotationAxis.z ? -mirrorTransform.eulerAngles.z : mirrorTransform.eulerAngles.z;

			// rotationOffset is added after the negation, so the offset itself is never mirrored.
			transform.eulerAngles = new Vector3(x, y, z) + rotationOffset;
		}

		#endregion
	}
}
