/*
 * Extends LODLevel with a static registry that maps a key to listener components, so that entering
 * or exiting this level also fires the events of every LODKeyLevelListener registered under the
 * same key. The registry is shared by all instances; listeners join it in Awake and leave it when
 * destroyed.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using System;

namespace Zenrovan.LOD {
	[Serializable]
	public class LODKeyLevel : LODLevel {
		static Dictionary<string, List<LODKeyLevelListener>> keyListeners = new Dictionary<string, List<LODKeyLevelListener>>();

		public static void Register(LODKeyLevelListener listener) {
			if(!keyListeners.ContainsKey(listener.key)) {
                keyListeners.Add(listener.key, new List<LODKeyLevelListener>());
            }

            keyListeners[listener.key].Add(listener);
		}

		public static void Unregister(LODKeyLevelListener listener) {
			foreach(List<LODKeyLevelListener> listeners in keyListeners.Values) {
				listeners.Remove(listener);
			}
		}

		#region Overridden Methods
		/// <summary>
		/// Raises the level's own events, then those of the registered listeners.
		/// </summary>
		protected override void EnterLOD() {
			base.EnterLOD();
			
			if(keyListeners.ContainsKey(key)) {
				for(int i = 0; i < keyListeners[key].Count; i++) {
                    keyListeners[key][i].EnterLOD();
                }
			}
		}

		protected override void ExitLOD() {
			base.ExitLOD();
			
			if(keyListeners.ContainsKey(key)) {
				for(int i = 0; i < keyListeners[key].Count; i++) {
                    keyListeners[key][i].ExitLOD();
                }
			}
		}
		#endregion
	}
}
