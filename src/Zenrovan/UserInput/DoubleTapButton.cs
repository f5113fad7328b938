using UnityEngine;
using UnityEngine.EventSystems;
using UnityStandardAssets.CrossPlatformInput;

namespace Zenrovan.UserInput {

    /// <summary>
    /// A button that triggers the cross platform input based off a double tap
    /// </summary>
    public class DoubleTapButton : MonoBehaviour, IPointerUpHandler, IPointerDownHandler {

        [Tooltip("The name of the input that we are triggering")]
        [SerializeField]
        private string inputName;
        [Tooltip("The min time between taps to trigger a double tap")]
        [SerializeField]
        private float doubleTapTime = 0.1f;

        // The time since the last tap
        private float tapTimer;
        // If we have the pointer down and have not released it
        private bool pointerDown;

        private void Update() {
            tapTimer += Time.deltaTime;
        }

        // Interface usage
        public virtual void OnPointerDown(PointerEventData data) {
            //If this tap is close enough to the last tap
            if (tapTimer < doubleTapTime) {
                SetDownState();
            }
            //Tap us
            tapTimer = 0;
        }

        // Interface usage
        public virtual void OnPointerUp(PointerEventData data) {
            //Make sure the input system knows the button is released
            SetUpState();
        }

        /// <summary>
        /// Sets the associated user input state to down
        /// </summary>
        public void SetDownState() {
            CrossPlatformInputManager.SetButtonDown(inputName);
        }

        /// <summary>
        /// Sets the associated user input state to up
        /// </summary>
        public void SetUpState() {
            CrossPlatformInputManager.SetButtonUp(inputName);
        }

        /// <summary>
        /// Sets the associated input axis to a positive value
        /// </summary>
        public void SetAxisPositiveState() {
            CrossPlatformInputManager.SetAxisPositive(inputName);
        }

        /// <summary>
        /// Sets the associated input axis to a neutral value
        /// </summary>
        public void SetAxisNeutralState() {
            CrossPlatformInputManager.SetAxisZero(inputName);
        }

        /// <summary>
        /// Sets the associated input axis to a negative value
        /// </summary>
        public void SetAxisNegativeState() {
            CrossPlatformInputManager.SetAxisNegative(inputName);
        }
    }
}
