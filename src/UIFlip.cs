/*
 * Mirrors this object horizontally at Awake when the "UIOption" PlayerPrefs value is 1, by
 * negating the x scale. The preference is read only once, so later changes apply only to objects
 * that wake up later.
 */
using UnityEngine;

public class UIFlip : MonoBehaviour
{
    private Vector3 defaultScale;
    const string UI_OPTION_PREF_KEY = "UIOption";

    void Awake()
    {
        defaultScale = transform.localScale;

        bool lefty = PlayerPrefs.GetInt(UI_OPTION_PREF_KEY, 0) == 1;
        if (lefty)
        {
            transform.localScale = new Vector3(-defaultScale.x, defaultScale.y, defaultScale.z);
        }
        else
        {
            // The scale is rewritten unchanged, so a non-lefty setting keeps the authored scale.
            transform.localScale = new Vector3(defaultScale.x, defaultScale.y, defaultScale.z);
        }
    }
}
