using UnityEngine;

namespace Zenrovan.Rendering
{
	public class AntiMovementTexture : MonoBehaviour
	{
		private Vector3 newMovement;
		private Vector3 targetVelocity;
		private Material mat;
		private Vector2 movement;

		[SerializeField]
		[Tooltip("The rigidbody that we are mirroring")]
		private Rigidbody targetRigidbody;

		[SerializeField]
		[Tooltip("The axis to move in the opposite direction")]
		private AxisToggle axisToMove;

		[SerializeField]
		[Tooltip("The multiplier to apply to the movement")]
		private Vector3 multiplier = new Vector3(0, 0, 1);

		[SerializeField]
		[Tooltip("If we should automatically target the player rigid body")]
		private bool targetPlayerRigidbody;

		[SerializeField]
		[Tooltip("Switch the movement from x and y axis on the texture")]
		private bool switchYXAxis;

		private void Awake ()
		{
			// If we should target the player's rigid body automatically
			if (targetPlayerRigidbody)
				targetRigidbody = GameObject.FindWithTag ("Player").GetComponent<Rigidbody> ();

			// Cache the material for faster access
			mat = GetComponent<Renderer> ().material;
		}

		private void LateUpdate ()
		{
			// Calculate the velocity we are using
			targetVelocity = targetRigidbody.velocity * Time.deltaTime;
			targetVelocity.Scale (multiplier);

			// Calculate movement
			float x = axisToMove.x ? -targetVelocity.x : 0;
			float y = axisToMove.z ? -targetVelocity.z : 0;

			// Update rotation of texture
			if (switchYXAxis)
				movement = new Vector2 (y, x);
			else
				movement = new Vector2 (x, y);
			
			// Apply the new texture offset
			mat.mainTextureOffset += movement;
		}
	}
}
