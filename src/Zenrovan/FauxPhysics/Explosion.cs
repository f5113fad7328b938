/*
 * Pushes rigidbodies near this object away from it when Explode is called. The work runs in a
 * coroutine that waits one frame. It then collects colliders within radius on layermask, gets a
 * Rigidbody for each from its parents, and applies an impulse that falls off with distance.
 */
namespace Zenrovan.FauxPhysics
{
	using UnityEngine;
	using System.Collections;

	/// Description: Applies an explosion force to rigidbodies within a radius.
	public class Explosion : MonoBehaviour 
	{
		#region Variables
		[Tooltip ("The layers to make the explosion hit")]
		[SerializeField] LayerMask layermask;
		[Tooltip ("The force of the explosion")]
		[SerializeField] float force = 4f;
		[Tooltip ("The radius of the explosion")]
		[SerializeField] float radius = 10f;
		[Tooltip ("The amount of upwards force to add for hollywood effect")]
		[SerializeField] float upwardsModifier = 1f;


		#endregion
		#region Methods
		public void Explode()
		{
			StartCoroutine (CreateExplosion ());
		}
		public IEnumerator CreateExplosion()
		{
			// Waits one frame, so the overlap check runs on the next frame.
			yield return null;
			Collider[] colliders = Physics.OverlapSphere (transform.position, radius, layermask);
			Rigidbody[] rigidbodies = colliders.GetComponentInParents<Rigidbody>();

			for (int i = 0; i < rigidbodies.Length; i++) 
			{
				// upwardsModifier lowers the apparent center by that amount, which adds lift to
				// the push.
				rigidbodies [i].AddExplosionForce (force, transform.position, radius, upwardsModifier, ForceMode.Impulse);
			}
		}
		#endregion
	}
}
