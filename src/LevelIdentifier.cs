/*
 * Keeps a label showing the current scene name, the app version and the word Free, refreshed at
 * Start and after every scene load.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenrovan.SceneUtility;

using UnityEngine.SceneManagement;

public class LevelIdentifier : MonoBehaviour
{
    public SceneControls sceneControls;

    public Text levelText;

    void Start()
    {
        UpdateLevelName(SceneManager.GetActiveScene(), LoadSceneMode.Single);

        SceneManager.sceneLoaded += UpdateLevelName;
    }

    void OnDestroy()
    {
        // Unsubscribing keeps the static sceneLoaded event from calling this component after it is
        // destroyed.
        SceneManager.sceneLoaded -= UpdateLevelName;
    }

    public void UpdateLevelName(Scene scene, LoadSceneMode mode)
    {
        // The scene argument is ignored; the name comes from sceneControls.CurrentScene.
        if (sceneControls.CurrentScene != null)
        {
            levelText.text = sceneControls.CurrentScene.name;

            levelText.text += "\nv" + Application.version;

            levelText.text += " Free";
        }
    }
}
