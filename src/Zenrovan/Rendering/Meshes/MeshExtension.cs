/*
 * Sets up a mesh renderer at startup: it can mark the mesh dynamic and place the renderer in a
 * chosen sorting layer and order. TargetMesh looks up the mesh on first access and caches it, so
 * the shared or copied choice is made only once.
 */
using UnityEngine;

namespace Zenrovan.Rendering.Meshes
{
	[RequireComponent (typeof(MeshRenderer))]
	[RequireComponent (typeof(MeshFilter))]
	public class MeshExtension : MonoBehaviour
	{
		#region Variables
		[Header("General")]
		[Tooltip("If we should use the shared mesh or create a new instance")]
		[SerializeField]
		private bool useSharedMesh;

		[Tooltip("If we should mark the mesh dynamic to receive frequent updates")]
		[SerializeField]
		private bool markDynamic;

		[Header ("Sorting")]
		[Tooltip("If we should alter the sorting order of the mesh")]
		[SerializeField]
		private bool alterSortingOrder;

		[Tooltip("The layer to set")]
		[SerializeField]
		private SortingSetLayer layer;

		[Tooltip("The order that we want to be in the set layer")]
		[SerializeField]
		private int orderInLayer;

		private Mesh mesh;
		private MeshRenderer meshRenderer;
		private Vector3[] newVertices;
		private Vector3[] currentVertices;
		#endregion

		#region Properties
		public Mesh TargetMesh { 
			get {
				if (!mesh) {
					// MeshFilter.mesh gives this object its own copy of the mesh, so edits stay
					// local; sharedMesh edits the asset that every object using it shares.
					mesh = useSharedMesh ? GetComponent<MeshFilter> ().sharedMesh : GetComponent<MeshFilter> ().mesh;
				}
				return mesh;
			}
		}
		#endregion

		private void Awake ()
		{
			meshRenderer = GetComponent<MeshRenderer> ();

			// Mark the mesh as dynamic for frequent updates
			if (markDynamic)
				TargetMesh.MarkDynamic ();

			// Both sorting settings apply only when alterSortingOrder is set; otherwise the
			// renderer keeps its existing layer and order.
			if (alterSortingOrder) {
				layer.Set (meshRenderer);
				meshRenderer.sortingOrder = orderInLayer;
			}
		}
	}
}
