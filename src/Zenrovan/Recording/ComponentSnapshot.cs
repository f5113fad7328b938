/*
 * Keeps one saved state per configured component so an object can be put back later. Record
 * replaces each entry's previous state with a fresh one, and Rewind loads them back. Only
 * Transform, Rigidbody and Rigidbody2D are accepted; any other component throws. Records get time
 * 0 because a snapshot has no timeline.
 */
using System;
using UnityEngine;

namespace Zenrovan.Recording
{
	public class ComponentSnapshot : MonoBehaviour
	{
		[Serializable]
		public class SnapshotState
		{
			[Tooltip("The component to record")]
			[SerializeField]
			private Component component;
			private IRecord state;

			public void CreateSnapshot ()
			{
				if (component is Transform)
					state = new TransformRecord ((Transform)component, 0);
				else if (component is Rigidbody)
					state = new RigidbodyRecord ((Rigidbody)component, 0);
				else if (component is Rigidbody2D)
					state = new Rigidbody2DRecord ((Rigidbody2D)component, 0);
				else
					throw new Exception ("Component " + component.GetType () + " is not supported for recording");
			}

			public void LoadSnapshot ()
			{
				// Calling Rewind before any Record leaves that component unchanged.
				if (state != null)
					state.Load (component);
			}
		}

		[Tooltip("The components that we are going to record")]
		[SerializeField]
		private SnapshotState[] snapshotStates;

		public void Record ()
		{
			for (int i = 0; i < snapshotStates.Length; i++)
				snapshotStates [i].CreateSnapshot ();
		}

		public void Rewind ()
		{
			for (int i = 0; i < snapshotStates.Length; i++)
				snapshotStates [i].LoadSnapshot ();
		}
	}
}
