/*
 * Triggers garbage collection on a schedule chosen in the inspector. SMOOTH collects every
 * memoryManagementRate frames, and STAGGERED collects on each frame while ApplicationManager
 * reports paused. Awake makes a one-time burst of allocations in STAGGERED mode before Update
 * starts calling ManageMemory.
 */
using UnityEngine;

namespace Zenrovan.Utility
{
	public class MemoryManagement : MonoBehaviour
	{
		public enum MemeoryManagementMode
		{
			NONE,
			SMOOTH,
			STAGGERED
		}

		#region Fields

		[SerializeField]
		[Tooltip("The different modes for memory management, use smooth for games that go a long period without pausing (ie. FPS, Racer) Use the staggered mode for games that pause often, note that this mode requires that you either call ApplicationManager.Pause or call System.GC.Collect() yourself")]
		private MemeoryManagementMode memoryManagementMode;

		/// <summary>
		/// Used as a frame interval: the default 30 means one collection every 30th frame. It must
		/// not be zero, because an integer % by zero throws.
		/// </summary>
		[SerializeField]
		[Tooltip("The memory management rate in fps")]
		private int memoryManagementRate = 30;

		/// <summary>
		/// Used for both the array count and the byte size of each array, so the allocation grows
		/// with its square: 1024 gives 1024 * 1024 bytes, about 1 MB.
		/// </summary>
		[Tooltip("The size of the memory heap when using staggered memory")]
		[SerializeField]
		private int memoryHeapSize = 1024;

		#endregion

		#region Uniy Methods

		void Awake()
		{
			if(memoryManagementMode == MemeoryManagementMode.STAGGERED)
			{
				InitializeStaggeredMemory();
			}
		}

		void Update()
		{
			ManageMemory();
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Init the stagged memory.
		/// </summary>
		void InitializeStaggeredMemory()
		{
			// Allocates memoryHeapSize byte arrays of memoryHeapSize bytes each. Setting tmem to
			// null drops the only reference, so all of them become garbage right away.
			object[] tmem = new object[memoryHeapSize];
			
			for (int i = 0; i < memoryHeapSize; ++i)
				tmem[i] = new byte[memoryHeapSize] ;
			
			tmem = null;
		}

		/// <summary>
		/// Manages the memory.
		/// </summary>
		void ManageMemory()
		{
			switch(memoryManagementMode)
			{
			case MemeoryManagementMode.SMOOTH:
				// Time.frameCount counts from the start of the app, not from when this component
				// was enabled.
				if(Time.frameCount % memoryManagementRate == 0)
				{
					System.GC.Collect();
				}
				break;
			case MemeoryManagementMode.STAGGERED:
				// Collects on every frame for as long as the pause flag stays set, not just once.
				if(ApplicationManager.paused)
				{
					System.GC.Collect();
				}
				break;
			}
		}

		#endregion
	}
}
