/*
 * Invokes OnSkip on click only when the image's alpha is above 0.9 or an earlier opener has been
 * destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class PrologueOpenerController : MonoBehaviour
{
    private const string PlayerPrefsKey = "PrologueOpenerCanSkip";

    public UnityEngine.Events.UnityEvent OnSkip;
    public Image image;

    public void OnClick()
    {
        if(PlayerPrefs.GetInt(PlayerPrefsKey, 0) == 1 || image.color.a > 0.9f)
        {
            OnSkip.Invoke();
        }
    }

    private void OnDestroy()
    {
        // Saving this flag lets later openers skip at once, whatever the image alpha.
        PlayerPrefs.SetInt(PlayerPrefsKey, 1);
    }
}
