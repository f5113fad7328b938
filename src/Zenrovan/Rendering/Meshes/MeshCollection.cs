/*
 * Asset holding a set of meshes that hands out a random one, using Unity's generator or a supplied
 * System.Random for repeatable picks, and can assign one to an object's MeshFilter.
 */
using System;
using Zenrovan.Collections;
using UnityEngine;

namespace Zenrovan.Rendering.Meshes
{
	public class MeshCollection : ScriptableObject, IAssetCollection
	{
		[Tooltip("The collection of meshes")]
		[SerializeField]
		private Mesh[] meshes;

		public int Count {
			get { return meshes.Length; }
		}

		public object GetRandom ()
		{
			return meshes [UnityEngine.Random.Range (0, meshes.Length)];
		}

		public object GetRandom (System.Random random)
		{
			// The upper bound of Next is exclusive, so indices run from 0 to Count-1.
			return meshes [random.Next (0, meshes.Length)];
		}

		public void Apply (GameObject obj)
		{
			MeshFilter meshFilter = obj.GetComponent<MeshFilter> ();

			if (!meshFilter) {
				Debug.Log (obj.name + " does not contain a sprite renderer yet is trying to apply a sprite");
				return;
			}
			meshFilter.mesh = (Mesh)GetRandom ();
		}
	}
}
