/*
 * Counts presses from child buttons and holds a CrossPlatformInput button down once enough are
 * pressed at the same time. Add and Remove must be called in pairs, one for each press and
 * release.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

namespace Zenrovan.UI {

    /// <summary>
    /// Should be put on a parent of buttons to trigger hidden actions when all buttons are pressed
    /// </summary>
    public class ButtonGroup : MonoBehaviour {

        [SerializeField]
        [Tooltip("The amount of presses needed to trigger the action")]
        private int activateCount;

        private int pressedCount;

        [SerializeField]
        [Tooltip("The name of the input to trigger")]
        private string inputName = "Fire1";

        public void Add() {
            pressedCount++;
            // With an activateCount of 2, the first Add does nothing and the second sets the
            // button down; every further Add sets it down again.
            if(pressedCount >= activateCount) {
                CrossPlatformInputManager.SetButtonDown(inputName);
            }
        }

        public void Remove() {
            // The check runs before the decrement, so the first release from a full group sends
            // button-up.
            if(pressedCount >= activateCount) {
                CrossPlatformInputManager.SetButtonUp(inputName);
            }
            pressedCount--;
        }
    }
}
