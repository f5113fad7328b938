/*
 * Breaks child parts off this body on hard hits. Awake caches every CollapsablePart below it. Each
 * impact whose GetForce value exceeds collapseForceThreshold gives every remaining part its own
 * breakageChance roll, and CollapseAll detaches all of them. A collapsed part is dropped from the
 * list, so it is never collapsed twice.
 */
namespace Zenrovan.FauxPhysics
{
	using UnityEngine;
	using System.Collections.Generic;
	using Behavioural;

	/// Description: Controls the breakabillity of objects.
	[RequireComponent(typeof(Rigidbody))]
	[RequireComponent(typeof(Health))]
	public class CollapsableObject : MonoBehaviour 
	{
		#region Variables
		[Tooltip ("The chance an object will break off when we collide")]
		[SerializeField] float breakageChance = 0.25f;	
		[Tooltip ("The force needed to break off any components")]
		[SerializeField] float collapseForceThreshold = 100f;	//Min consussive force required for the object's parts to break off.
		List <CollapsablePart> parts;	//Collection of elements that breaks off.


		#endregion
		#region Methods
		void Awake ()
		{
			parts = new List<CollapsablePart>(GetComponentsInChildren<CollapsablePart>());

		}

		void OnCollisionEnter (Collision collision)
		{
			
			if(collision.GetForce() > collapseForceThreshold)
			{
				for (int i = 0; i < parts.Count; i++) 
				{
					if (breakageChance > Random.Range (0.0f, 1.0f)) 
					{
						parts[i].Collapse();
						parts.RemoveAt(i);
						// Step back because RemoveAt shifted the next part into slot i; without
						// this, that part would skip its roll.
						i--;

					}
				}
			

			}
		}

		public void CollapseAll()
		{
			// The i--, i++ step leaves i at 0, so each pass collapses and removes the first part
			// until the list is empty.
			for (int i = 0; i < parts.Count; i--, i++) 
			{
				parts[i].Collapse();
				parts.RemoveAt(i);
			}
		}
		#endregion
	}
}
