/*
 * Detaches this object when its owner calls Collapse: it unparents itself so it keeps its world
 * position, optionally gains a Rigidbody so physics takes over, then fires onCollapse.
 */
namespace Zenrovan.FauxPhysics
{	
	using UnityEngine;
	using UnityEngine.Events;

	/// Description: Informs the Parent CollapsableObject that a part of the robot has collapsed.
	public class CollapsablePart : MonoBehaviour 
	{
		#region Variables

		[Tooltip ("If we should add a rigidbody when we collapse")]
		[SerializeField] bool addRigidbody;
		[Tooltip ("When this object collapses")]
		[SerializeField] UnityEvent onCollapse;

		#endregion

		#region Methods

		public void Collapse()
		{
			transform.SetParent (null);

			if (addRigidbody) 
				gameObject.AddComponent<Rigidbody> ();

			onCollapse.Invoke ();
		}
		#endregion
	}
}
