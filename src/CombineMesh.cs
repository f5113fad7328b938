/*
 * Merges the meshes of this object and its children into one new mesh on this object's MeshFilter.
 * An editor checkbox triggers the merge.
 */
using UnityEngine;

[RequireComponent( typeof( MeshFilter ) )]
[RequireComponent( typeof( MeshRenderer ) )]
public class CombineMesh : MonoBehaviour
{
	public bool combineNow; // This property can be set from the editor to combine the children meshes.
	
	private void OnValidate()
	{
		// The flag resets at once, so ticking it in the inspector acts like a button that runs the
		// merge once.
		if (combineNow)
		{
			combineNow = false;
		
			Combine();
		}
	}
	
	private void Combine()
	{
		MeshFilter[] meshFilters = GetComponentsInChildren<MeshFilter>();
		CombineInstance[] combine = new CombineInstance[meshFilters.Length];
	
		for (int i = 0; i < meshFilters.Length; i++)
		{
			combine[i].mesh = meshFilters[i].sharedMesh;
			// Uses matrices relative to this object, so the merged vertices keep each child's
			// placement in the scene.
			combine[i].transform = transform.worldToLocalMatrix * meshFilters[i].transform.localToWorldMatrix;
	
			meshFilters[i].gameObject.SetActive (false);
		}
		
		GetComponent<MeshFilter>().mesh = new Mesh();
		GetComponent<MeshFilter>().mesh.CombineMeshes(combine);

		// The filter list includes this object's own MeshFilter, so the loop deactivates this
		// object as well. This line turns it back on.
		gameObject.SetActive (true);
	}
}
