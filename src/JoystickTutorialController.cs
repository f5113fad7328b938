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
        if (id > 9)
        {
            RectTransform rt = transform as RectTransform;
            rt.anchorMax = new Vector2(0.25f, 0.4f);
            rt.anchorMin = new Vector2(0.25f, 0.4f);
        }
        switch (id)
        {
            case 1:
            case 3:
            case 6:
            case 19:
            case 22:
            case 24:
            {
                gameObject.SetActive(true);
                joystickTutorialAnimator.SetInteger("id", 1);
            }
                break;
            case 5:
            case 9:
            case 21:
            case 26:
            {
                gameObject.SetActive(true);
                if (Zenrovan.Singleton<CursorController>.Instance.AlternativeControl)
                    joystickTutorialAnimator.SetInteger("id", 5);
                else
                    joystickTutorialAnimator.SetInteger("id", 2);
            }
                break;
            case 2:
            case 4:
            case 7:
            case 20:
            case 23:
            case 25:
            {
                gameObject.SetActive(true);
                joystickTutorialAnimator.SetInteger("id", 3);
            }
                break;
            case 8:
            {
                gameObject.SetActive(true);
                joystickTutorialAnimator.SetInteger("id", 4);
            }            
                break;
            case 0:
            default:
                joystickTutorialAnimator.SetInteger("id", 0);
                gameObject.SetActive(false);
                break;
        }
    }
}
