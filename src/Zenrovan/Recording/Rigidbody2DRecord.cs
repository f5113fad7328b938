/*
 * Pairs a Rigidbody2D serializer snapshot with the time it was taken, so recorders and playback
 * can store it as an IRecord and write it back through Load.
 */
using System;
using Zenrovan.Serialization;
using UnityEngine;

namespace Zenrovan.Recording
{
	public class Rigidbody2DRecord : Rigidbody2DSerializer, IRecord
	{
		public float Time {
			get;
			set;
		}

		public Type ComponentType {
			get { return typeof (Rigidbody2D); }
		}

		public Rigidbody2DRecord (Rigidbody2D rBody, float time) : base (rBody)
		{
			Time = time;
		}

		public void Load (Component component)
		{
			Rigidbody2D rBody = (Rigidbody2D)component;
			Apply (rBody);
		}
	}
}
