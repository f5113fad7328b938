using UnityEngine;
using UnityEngine.Events;

namespace Zenrovan
{
	namespace Events
	{
		/// <summary>
		/// Allows you to define UnityEvents
		/// for the Initialize and Deinitialize 
		/// methods
		/// </summary>
		public class LifecycleSpawnEvents : LifecycleEvents, ISpawnable
		{
			[Header("Spawning"), SerializeField, Tooltip("Methods to invoke when spawned")]
			public UnityEvent onSpawned;

			public void OnSpawn()
			{
				onSpawned.Invoke();
			}
		}
	}
}
