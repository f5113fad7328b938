/*
 * Draws three 100-pixel square IMGUI buttons stacked down the right edge of the screen on each
 * OnGUI pass. Their click branches do nothing.
 */
using UnityEngine;

public class XboxLiveTest : MonoBehaviour
{
    int count = 30;

    void OnGUI()
    {
        // An x of Screen.width - 100 puts each button against the right edge. The y values of 0,
        // 100 and 200 stack them without overlap.
        if (GUI.Button(new Rect(Screen.width - 100, 0, 100, 100), "Game Progress"))
        {
        }

        if (GUI.Button(new Rect(Screen.width - 100, 100, 100, 100), "Minutes Played"))
        {
        }

        if (GUI.Button(new Rect(Screen.width - 100, 200, 100, 100), "Sign in"))
        {
        }
    }

    void SignInSuccess()
    {
    }
}
