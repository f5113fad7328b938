using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Zenrovan.UserInput {
    /// <summary>
    /// A custom button component that only fires on a tap
    /// </summary>
	public class TapButton : Button {

        // The maximum ammount of time before it is considered a hold
        private const float TAP_TIME = 0.15f;
        // The time at which the pointer was last down
        private float downTime;

        public TapButton() {}

        // Interface usage version
        public void PointerDown(BaseEventData eventData) {
            if (eventData is PointerEventData) {
                OnPointerDown((PointerEventData)eventData);
            }
        }

        // Interface usage version
        public void PointerClick(BaseEventData eventData) {
            if (eventData is PointerEventData) {
                OnPointerClick((PointerEventData)eventData);
            }
        }

        /// <summary>
        /// Sets the down time
        /// </summary>
        /// <param name="eventData"></param>
        public override void OnPointerDown(PointerEventData eventData) {
            base.OnPointerDown(eventData);
            //Set the down time
            downTime = Time.time;
        }

        /// <summary>
        /// Only call the button if the pointer didn't last long enough to be a hold
        /// </summary>
        /// <param name="eventData"></param>
        public override void OnPointerClick(PointerEventData eventData) {
            //If the pointer doesn't last longer than the tap time
            if (Time.time - downTime < TAP_TIME) {
                base.OnPointerClick(eventData);
            }
        }

    }

}
