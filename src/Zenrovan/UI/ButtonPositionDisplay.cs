/*
 * Moves a marker to the pointer while a Button is held, switching to a second marker when the
 * press follows the previous one quickly. The pointer handlers choose which marker to show and
 * record the pointer id, and Update then makes the visible marker follow the mouse or the touch.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Zenrovan.UI {

    [RequireComponent(typeof(Button))]
    public class ButtonPositionDisplay : MonoBehaviour, IEventSystemHandler, IPointerUpHandler, IPointerDownHandler {

        [Tooltip("The object that shows the position")]
        [SerializeField]
        private RectTransform positionDisplay;

        [Tooltip("The object that shows the position when we are doing a double tap hold")]
        [SerializeField]
        private RectTransform doubleTapPositionDisplay;

        [Tooltip("The min time between taps to trigger a double tap")]
        [SerializeField]
        private float doubleTapTime = 0.1f;

        /// <summary>
        /// Unity's event system reports the mouse buttons as -1, -2 and -3, and Update then reads
        /// Input.mousePosition; any other id is the fingerId of the touch to follow.
        /// </summary>
        private int pointerID;
        /// <summary>
        /// Seconds since the last press. It only advances when a double-tap marker is assigned.
        /// </summary>
        private float tapTimer;

        private void Awake() {
            // Hides both markers at startup; the null event data is never read there.
            OnPointerUp(null);
        }

        private void Update() {
            // The double-tap marker is followed only when it exists and the normal marker is
            // hidden.
            RectTransform activeDisplay = (doubleTapPositionDisplay && !positionDisplay.gameObject.activeSelf) ? doubleTapPositionDisplay : positionDisplay;
            if(activeDisplay.gameObject.activeSelf) {
                if(pointerID >= 0) {
                    foreach(Touch touch in Input.touches) {
                        if(touch.fingerId == pointerID) {
                            activeDisplay.position = touch.position;
                        }
                    }
                }
                else {
                    activeDisplay.position = Input.mousePosition;
                }
            }

            if(doubleTapPositionDisplay) {
                tapTimer += Time.deltaTime;
            }
        }

        public virtual void OnPointerDown(PointerEventData data) {
            pointerID = data.pointerId;
            // A press that comes less than doubleTapTime after the previous one shows the
            // double-tap marker, so with 0.1 a second press after 0.05 seconds counts. Because
            // tapTimer starts at zero, a press within that window after startup counts too.
            if(doubleTapPositionDisplay && tapTimer < doubleTapTime) {
                doubleTapPositionDisplay.gameObject.SetActive(true);
            }
            else {
                positionDisplay.gameObject.SetActive(true);
            }
            tapTimer = 0;
        }

        public virtual void OnPointerUp(PointerEventData data) {
            positionDisplay.gameObject.SetActive(false);
            if(doubleTapPositionDisplay) {
                doubleTapPositionDisplay.gameObject.SetActive(false);
            }
        }
    }
}
