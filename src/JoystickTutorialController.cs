/*
 * Shows controller-only joystick hints by mapping tutorial step IDs onto an Animator integer named
 * "id". OnTutorialStepChange is meant to be called with each new step. It hides the hint whenever
 * no controller is in use and moves it to a fixed anchor for steps after the prologue. It then
 * picks one of five animations per step group, or sets 0 and hides the object for every other
 * step.
 */
using UnityEngine;

public class JoystickTutorialController : MonoBehaviour
{
    public Animator joystickTutorialAnimator;

    public void OnTutorialStepChange(int id)
    {
        if(!CursorController.UsingController)
        {
            gameObject.SetActive(false);
            return;
        }
        // Relies on the enum's integer order: any step numbered after Prologue2_4 pins both
        // anchors to (0.25, 0.4), so the hint sits at one point of its parent instead of
        // stretching.
        if (id > (int)TutorialData.TutorialStepName.Prologue2_4)
        {
            RectTransform rt = transform as RectTransform;
            rt.anchorMax = new Vector2(0.25f, 0.4f);
            rt.anchorMin = new Vector2(0.25f, 0.4f);
        }
        switch (id)
        {
            case (int)TutorialData.TutorialStepName.Prologue1_1:
            case (int)TutorialData.TutorialStepName.Prologue1_3:
            case (int)TutorialData.TutorialStepName.Prologue2_1:
            case (int)TutorialData.TutorialStepName.C5L1_1:
            case (int)TutorialData.TutorialStepName.C7L1_1:
            case (int)TutorialData.TutorialStepName.C7L1_3:
            {
                gameObject.SetActive(true);
                joystickTutorialAnimator.SetInteger("id", 1);
            }
                break;
            case (int)TutorialData.TutorialStepName.Prologue1_5:
            case (int)TutorialData.TutorialStepName.Prologue2_4:
            case (int)TutorialData.TutorialStepName.C5L1_END:
            case (int)TutorialData.TutorialStepName.C7L1_END:
            {
                gameObject.SetActive(true);
                // Step-end hints use animation 5 instead of 2 when the cursor controller's
                // alternative control scheme is on.
                if (Zenrovan.Singleton<CursorController>.Instance.AlternativeControl)
                    joystickTutorialAnimator.SetInteger("id", 5);
                else
                    joystickTutorialAnimator.SetInteger("id", 2);
            }
                break;
            case (int)TutorialData.TutorialStepName.Prologue1_2:
            case (int)TutorialData.TutorialStepName.Prologue1_4:
            case (int)TutorialData.TutorialStepName.Prologue2_2:
            case (int)TutorialData.TutorialStepName.C5L1_2:
            case (int)TutorialData.TutorialStepName.C7L1_2:
            case (int)TutorialData.TutorialStepName.C7L1_4:
            {
                gameObject.SetActive(true);
                joystickTutorialAnimator.SetInteger("id", 3);
            }
                break;
            case (int)TutorialData.TutorialStepName.Prologue2_3:
            {
                gameObject.SetActive(true);
                joystickTutorialAnimator.SetInteger("id", 4);
            }            
                break;
            case (int)TutorialData.TutorialStepName.Default:
            // Default and any unlisted step reset the animator before hiding, so the next
            // activation starts from state 0.
            default:
                joystickTutorialAnimator.SetInteger("id", 0);
                gameObject.SetActive(false);
                break;
        }
    }
}
