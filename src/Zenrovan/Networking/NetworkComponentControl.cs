/*
 * On each networked copy of an object, removes a configured list of components at Start. In
 * LOCAL_ONLY mode they are removed unless this copy is the local player's, and in SERVER_ONLY mode
 * unless it runs on the server. The behaviour takes part in no state sync.
 */
#pragma warning disable 0108

using UnityEngine;
using UnityEngine.Networking;

#pragma warning restore 0108

namespace Zenrovan.Networking
{
    public class NetworkComponentControl : NetworkBehaviour 
    {
        public enum NetworkMode
        {
            SERVER_ONLY,
            LOCAL_ONLY
        }

        [SerializeField]
        [Tooltip("These are the components that are removed when the network game starts if we are not the local player")]
        private Component[] removeComponents;

        [SerializeField]
        [Tooltip("The mode for deactivating components")]
        private NetworkMode mode;

        private void Start()
        {
            if((mode == NetworkMode.LOCAL_ONLY && !isLocalPlayer) || (mode == NetworkMode.SERVER_ONLY && !isServer))
            {
                foreach(Component component in removeComponents)
                {
                    Destroy(component);
                }
            }
            // Cleared on every peer, so the component no longer holds references to the listed
            // components.
            removeComponents = null;
        }

        #region UNET Functions

        private void UNetVersion()
        {
                
        }

        public override bool OnSerialize(NetworkWriter writer, bool forceAll)
        {
            // Returning false tells UNET that nothing was written, so this behaviour sends no sync
            // data.
            return false;
        }

        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
                
        }
        #endregion        
    }
}
