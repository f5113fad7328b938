/*
 * Pairs a Rigidbody serializer snapshot with the time it was taken, so recorders and playback can
 * store it as an IRecord and write it back through Load.
 */
using System;
using Zenrovan.Serialization;
using UnityEngine;

namespace Zenrovan.Recording
{
	public class RigidbodyRecord : RigidbodySerializer, IRecord
	{
		public float Time {
			get;
			set;
		}

		public Type ComponentType {
			get { return typeof (Rigidbody); }
		}

		public RigidbodyRecord (Rigidbody rBody, float time) : base (rBody)
		{
			Time = time;
		}

		public void Load (Component component)
		{
			Rigidbody rBody = (Rigidbody)component;
			Apply (rBody);
		}
	}
}
