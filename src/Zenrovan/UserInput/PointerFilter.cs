using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

namespace Zenrovan.UserInput {

    /// <summary>
    /// Determines if the pointer conditions are met for the filter to pass
    /// </summary>
    [CreateAssetMenu(menuName = "Scriptable Object/Filter/Pointer Filter")]
    public class PointerFilter : ScriptableObject {

        [Tooltip("The mouse event that allows flow through the filter")]
        [SerializeField]
        private PointerEvent mouseEvent;
        [Tooltip("The key assigned to mouse 1")]
        [SerializeField]
        private string mouseKey = "Fire1";

        //Gets the mouseEvent
        public PointerEvent MouseEvent {
            get { return mouseEvent; }
        }

        /// <summary>
        /// Checks if the filter unblocks the waterfall
        /// </summary>
        /// <returns></returns>
        public virtual bool Check(GameObject gameObject) {
            switch (mouseEvent) {
                case PointerEvent.POINTER_DOWN:
                    if (CrossPlatformInputManager.GetButton(mouseKey)) {
                        return true;
                    }
                    break;
                case PointerEvent.POINTER_UP:
                    if (!CrossPlatformInputManager.GetButton(mouseKey)) {
                        return true;
                    }
                    break;
            }
            
            return false;
        }


    }
}
