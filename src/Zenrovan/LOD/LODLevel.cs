/*
 * A distance band with inspector and C# events. Check is called each tick with the current
 * distance; it fires enter when the distance moves inside minDistance to maxDistance, both bounds
 * inclusive, and exit when it leaves. The first Check after construction or Reset runs FullCheck
 * instead, which always fires one event so that listeners learn the starting state.
 */
using UnityEngine;
using UnityEngine.Events;
using System;

namespace Zenrovan.LOD {
	[Serializable]
	public class LODLevel {
		[Tooltip("Key used to access this lod")]
		public string key = "Key";
		[Tooltip("The minimum distance that the target can be from this object to enable this LOD level"), Range(0, 10000)]
		public float minDistance;
		[Tooltip("The max distance that the target can be from this object to enable this LOD level"), Range(0, 10000)]
		public float maxDistance = 100;
		[Tooltip("The events to trigger when the level is entered")]
		public UnityEvent onLevelEnter;
		
		[Tooltip("The events to trigger when the level is exited")]
		public UnityEvent onLevelExit;
		
		protected bool active;
		bool initialized;

		public event StateChanged OnEnter;
		public event StateChanged OnExit;
		
		public void Reset() {
			active = false;
			initialized = false;
		}

		/// <summary>
		/// Example with min 0 and max 100: the first call at 50 enters; a later call at 80 does
		/// nothing; a call at 120 exits once; a following call at 150 fires nothing.
		/// </summary>
		public void Check(float distance) {
			if(!initialized) {
				initialized = true;
				FullCheck(distance);
				return;
			}
			
			if(!active) {
				if(distance >= minDistance && distance <= maxDistance) {
					EnterLOD();
				}
			} else if(distance < minDistance || distance > maxDistance) {
				ExitLOD();
			}
		}

		/// <summary>
		/// Fires exactly one of enter or exit whatever the current active state is, so calling it
		/// repeatedly repeats the event.
		/// </summary>
		public void FullCheck(float distance) {
			if(distance >= minDistance && distance <= maxDistance) {
				EnterLOD();
			} else if(distance < minDistance || distance > maxDistance) {
				ExitLOD();
			}
		}

		protected virtual void EnterLOD() {
			active = true;
			
			onLevelEnter.Invoke();
			if(OnEnter != null) {
				OnEnter();
			}
		}

		protected virtual void ExitLOD() {
			active = false;
			
			onLevelExit.Invoke();
			if(OnExit != null) {
				OnExit();
			}
		}
	}
}
