/*
 * Loads the PrologueOpener scene additively on the first Awake only; the static flag persists
 * across scene loads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class OpeningSceneLoader : MonoBehaviour
{

    public static bool opened = false;

    void Awake()
    {
        if (!opened)
        {
            SceneManager.LoadScene("PrologueOpener", LoadSceneMode.Additive);
            opened = true;
        }
    }
}
