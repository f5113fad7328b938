/*
 * While a cutscene object is active, polls the shared controller each frame and raises a
 * UnityEvent for each of A, B, X and Y pressed that frame. Starting puts the cursor controller
 * into cutscene mode, and disabling hands control back.
 */
using UnityEngine;
using Zenrovan;
using UnityEngine.Events;

public class CutSceneController : MonoBehaviour
{
    private ControllerInput controllerInput;

    public UnityEvent OnButtonA;
    public UnityEvent OnButtonB;
    public UnityEvent OnButtonX;
    public UnityEvent OnButtonY;
	
	void Start()
	{
        controllerInput = CursorController.Controller;

        Singleton<CursorController>.Instance.StartCutscene();
	}
	
	void Update()
	{
        // Nothing is read or raised until some reader has been assigned to ReadInput.
        if (controllerInput.ReadInput != null)
        {
            controllerInput.ReadInput();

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
        }
	}

    void OnDisable()
    {
        if (Singleton<CursorController>.Instance != null)
        {
            Singleton<CursorController>.Instance.ReturnToPreviousState();
        }
    }
}
