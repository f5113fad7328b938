using UnityEngine;

namespace Zenrovan.UserInput {

    /// <summary>
    /// A source of user input read like UnityEngine.Input
    /// </summary>
    public interface IInput {

        // The mouse position
        Vector3 mousePosition { get; }

        // Axis input that is filtered by the system's dead zone
        float GetAxis(string axis);

        // Axis input with zero filter
        float GetAxisRaw(string axis);

        // Returns if a button is being pressed
        bool GetButton(string buttonName);

        // Returns on the first frame a button is pressed
        bool GetButtonDown(string buttonName);

        // Returns on the last frame a button is pressed
        bool GetButtonUp(string buttonName);
    }
}
