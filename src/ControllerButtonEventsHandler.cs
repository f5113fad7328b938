/*
 * Polls the shared controller input every frame and invokes one UnityEvent for each pressed
 * button. It also keeps two optional objects active only while the matching trigger is fully
 * pressed. Public selection and toggle methods serve UI events, and an ignore flag blocks two of
 * them.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class ControllerButtonEventsHandler : MonoBehaviour
{
    public GameObject SyncWithLeftTrigger;
    public GameObject SyncWithRightTrigger;
    public UnityEvent OnButtonA;
    public UnityEvent OnButtonB;
    public UnityEvent OnButtonX;
    public UnityEvent OnButtonY;
    public UnityEvent OnSelect;
    public UnityEvent OnStart;

    /// <summary>
    /// Taken from CursorController.Controller in Start.
    /// </summary>
    ControllerInput controllerInput;
    /// <summary>
    /// When true, SetSelectedGameObject and ToggleGameObject return early; ClearSelectedGameObject
    /// still runs.
    /// </summary>
    bool ignore;

    void Start()
    {
        controllerInput = CursorController.Controller;
    }

    void Update()
    {
        // With no reader set, nothing is polled or invoked this frame.
        if (controllerInput.ReadInput != null)
        {
            controllerInput.ReadInput();
            // The checks are independent, so several events can fire in one frame, in the order A,
            // B, X, Y, select, start.
            if (controllerInput.buttonA)
            {
                OnButtonA.Invoke();
            }
            if (controllerInput.buttonB)
            {
                OnButtonB.Invoke();
            }
            if (controllerInput.buttonX)
            {
                OnButtonX.Invoke();
            }
            if (controllerInput.buttonY)
            {
                OnButtonY.Invoke();
            }
            if (controllerInput.select)
            {
                OnSelect.Invoke();
            }
            if (controllerInput.start)
            {
                OnStart.Invoke();
            }

            if (SyncWithLeftTrigger)
            {
                // Only a value of exactly 1 counts; a partial press such as 0.9 deactivates the
                // object.
                SyncWithLeftTrigger.SetActive(controllerInput.leftTrigger == 1);
            }

            if (SyncWithRightTrigger)
            {
                SyncWithRightTrigger.SetActive(controllerInput.rightTrigger == 1);
            }
        }
    }

    public void SetSelectedGameObject(GameObject target)
    {
        if (ignore)
        {
            return;
        }
        EventSystem.current.SetSelectedGameObject(target);
    }

    public void ClearSelectedGameObject()
    {
        EventSystem.current.SetSelectedGameObject(null);
    }

    public void ToggleGameObject(GameObject target)
    {
        if (ignore)
        {
            return;
        }
        target.SetActive(!target.activeSelf);
    }

    /// <summary>
    /// One overload flips the flag, the other sets it.
    /// </summary>
    public void ToggleIgnore()
    {
        ignore = !ignore;
    }

    public void ToggleIgnore(bool onOff)
    {
        ignore = onOff;
    }
}
