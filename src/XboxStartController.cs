/*
 * Drives the start screen. Start picks the A prompt when a controller is in use and the play
 * button otherwise. Each frame it polls the controller and raises OnButtonA on an A press.
 * TryStart and a successful login both raise OnStart. A failed login shows the chosen button again
 * and hides the loading icon.
 */
using Zenrovan;
using UnityEngine;
using UnityEngine.Events;

public class XboxStartController : MonoBehaviour
{
    public UnityEvent OnButtonA;
    public UnityEvent OnStart;
    public GameObject playButton;
    public GameObject AButton;
    public GameObject loadingIcon;

    private GameObject actualButton;
    private ControllerInput controllerInput;

    private void Start()
    {
        controllerInput = CursorController.Controller;
        actualButton = CursorController.UsingController ? AButton : playButton;
    }

    private void Update()
    {
        // ReadInput is checked before it is called, so a controller without a reader is never
        // polled.
        if(controllerInput.ReadInput != null)
        {
            controllerInput.ReadInput();
            if (controllerInput.buttonA)
            {
                OnButtonA.Invoke();
            }
        }
    }

    public void TryStart()
    {
        OnStart.Invoke();
    }

    public void OnXboxLogin()
    {
        OnStart.Invoke();
    }

    public void OnXboxLoginFail()
    {
        // The button chosen in Start is used here, so this handler assumes Start has already run.
        actualButton.SetActive(true);
        loadingIcon.SetActive(false);
    }
}
