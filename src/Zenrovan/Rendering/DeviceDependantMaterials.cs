using UnityEngine;

namespace Zenrovan.Rendering
{
	/// <summary>
	/// Calculate which material to use based on device hardware - <c>this should always be added before any other material rendering scripts</c>
	/// </summary>
	[RequireComponent (typeof(Renderer))]
	public class DeviceDependantMaterials : MonoBehaviour
	{

		[Tooltip("The material to use for low performance devices")]
		[SerializeField]
		private Material highQualityMaterial;

		[Tooltip("The material to use for low performance devices")]
		[SerializeField]
		private Material mediumQualityMaterial;

		[Tooltip("The material to use for low performance devices")]
		[SerializeField]
		private Material lowQualityMaterial;

		private const int LOW_MEMORY_DEVICE = 400;
		private const int MEDIUM_MEMORY_DEVICE = 800;
		private const int HIGH_MEMORY_DEVICE = 1600;


		private void Awake ()
		{
			Renderer renderer = GetComponent<Renderer> ();

			// Calculate which material to use based on memory size
			if (SystemInfo.systemMemorySize >= HIGH_MEMORY_DEVICE)
				renderer.material = highQualityMaterial;
			else if (SystemInfo.systemMemorySize >= MEDIUM_MEMORY_DEVICE)
				renderer.material = mediumQualityMaterial;
			else
				renderer.material = lowQualityMaterial;
		}
	}
}
