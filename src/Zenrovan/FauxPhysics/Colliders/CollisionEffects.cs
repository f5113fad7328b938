/*
 * Spawns pooled effects where this rigidbody hits something. OnCollisionEnter hands every
 * collision to each CollisionEffect entry in turn. An entry spawns its effect at the contacts'
 * average position, with no rotation, only when the other object's layer is in its mask and
 * GetForce exceeds its threshold. Entries are independent, so one collision can spawn several
 * effects.
 */
using Zenrovan.Generation;

namespace Zenrovan.FauxPhysics.Colliders
{
	using UnityEngine;
	using Behavioural;

	/// Description: Controls an event or events that can trigger from collisions 
	[RequireComponent(typeof(Rigidbody))]
	public class CollisionEffects : MonoBehaviour
	{
		#region Variables
		[Tooltip ("All of the effects to trigger")]
		[SerializeField] CollisionEffect[] collisionEffects;

		private Rigidbody rBody;

		#endregion
		#region Methods
		void Awake ()
		{
			rBody = GetComponent<Rigidbody> ();
		}
		
		void OnCollisionEnter (Collision collision)
		{
			
			for (int i = 0; i < collisionEffects.Length; i++) 
			{
				collisionEffects[i].CollsionEnter (collision, rBody);
			}
		}
		#endregion
	}

	/// <summary>
	/// A helper class to the CollisionEffects class, that allow for an event to happen
	/// </summary>
	[System.Serializable]
	public class CollisionEffect
	{
		#region Variables
		[Tooltip ("The effect to trigger")]
		[SerializeField] Poolable effect;
		[Tooltip ("What layers the effect will occur when colliding with")]
		[SerializeField] LayerMask layermask;
		[Tooltip ("The force that the collision must occur at to trigger the effect")]
		[SerializeField] float forceThreshold = 10f;
		#endregion
		#region Methods
		public void CollsionEnter(Collision collision, Rigidbody rBody)
		{
			float force = collision.GetForce ();

			if (layermask.ContainsLayer(collision.gameObject.layer) && force > forceThreshold) 
			{
				// The effect instance comes from PoolManager rather than being created here.
				PoolManager.Spawn (effect, collision.contacts.GetAveragePosition(), Quaternion.identity);
			}
		}
		#endregion
	}
}
