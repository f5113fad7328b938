/*
 * Pairs a Transform serializer snapshot with the time it was taken, so recorders and playback can
 * store it as an IRecord and write it back onto a Transform through Load.
 */
using System;
using Zenrovan.Serialization;
using UnityEngine;

namespace Zenrovan.Recording
{
	public class TransformRecord : TransformSerializer, IRecord
	{
		public float Time {
			get;
			set;
		}

		public Type ComponentType {
			get { return typeof (Transform); }
		}

		public TransformRecord (Transform transform, float time) : base (transform, null)
		{
			Time = time;
		}

		public void Load (Component component)
		{
			Transform t = (Transform)component;
			Apply<Transform> (t);
		}
	}
}
