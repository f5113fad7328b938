/*
 * Component that joins the shared LODKeyLevel registry under its key in Awake, leaves it in
 * OnDestroy, and relays enter and exit calls from any LODKeyLevel with that key to its own
 * inspector events.
 */
using UnityEngine;
using UnityEngine.Events;
using System;

namespace Zenrovan.LOD {
    [Serializable]
    public class LODKeyLevelListener : MonoBehaviour {
        [SerializeField, Tooltip("The key that is used for this LOD group")]
        public string key = "UniversalLOD";
        [Tooltip("The events to trigger when the level is entered")]
        public UnityEvent onLevelEnter;
        [Tooltip("The events to trigger when the level is exited")]
        public UnityEvent onLevelExit;
        
        bool initialized;

        /// <summary>
        /// The key is read only at registration, so changing it afterwards does not move the
        /// listener to another group.
        /// </summary>
        void Awake() {
            LODKeyLevel.Register(this);
        }

        void OnDestroy() {
            LODKeyLevel.Unregister(this);
        }

        public void EnterLOD() {
            onLevelEnter.Invoke();
        }

        public void ExitLOD() {
            onLevelExit.Invoke();
        }
    }
}
