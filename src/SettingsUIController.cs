/*
 * Handles the settings screen's button actions. These reset progress and audio preferences, load
 * the Credits scene, report whether the reset prompt is visible, and quit. Start calls
 * LoadSettings, whose body is empty.
 */
using Zenrovan;
using Zenrovan.Audio;
using System.Text;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityStandardAssets._2D;

public class SettingsUIController : MonoBehaviour
{
    [SerializeField]
    private GameObject resetConfirmPrompt;
    [SerializeField]
    private AudioMixer audioMixer;
    [SerializeField]
    private MixerControl musicMixerControl;
    [SerializeField]
    private MixerControl sfxMixerControl;

    private void Start()
    {
        LoadSettings();
    }

    private void LoadSettings()
    {
    }

    /// <summary>
    /// Puts a space before each uppercase letter that does not follow a space. For example,
    /// "MasterVolume" becomes "Master Volume" and "ABC" becomes "A B C". Null or empty input
    /// returns an empty string. The builder's capacity of twice the length covers the worst case,
    /// where every character after the first gets a space.
    /// </summary>
    private string AddSpacesToSentence(string text)
    {
        if (string.IsNullOrEmpty(text))
            return string.Empty;

        StringBuilder newText = new StringBuilder(text.Length * 2);
        newText.Append(text[0]);
        for (int i = 1; i < text.Length; i++)
        {
            if (char.IsUpper(text[i]) && text[i - 1] != ' ')
                newText.Append(' ');
            newText.Append(text[i]);
        }
        return newText.ToString();
    }

    public void ResetGame()
    {
        // Clears the unlock and first-time-in-hub data first, then the single save and PlayerPrefs
        // keys.
        LevelUnlocker.DeleteUnlockedLevel(true);
        FirstTimeInHubController.DeleteFirstTimeInHub(true);

        GameSaveManager.Instance.DeleteKey("StartSceneLoadingScene");
        PlayerPrefs.DeleteKey("ChapterScreen");
        PlayerPrefs.DeleteKey("PrefferedOrientation");

        //Audio
        PlayerPrefs.DeleteKey("MixerControlMusicVolume");
        PlayerPrefs.DeleteKey("MixerControlEffectsVolume");
        musicMixerControl.Toggle(false);
        sfxMixerControl.Toggle(false);
        // The AudioMixer takes its value in decibels, so 0 sets the exposed MasterVolume parameter
        // to unity gain.
        audioMixer.SetFloat("MasterVolume", 0);
    }

    public void ShowCredits()
    {
        SceneManager.LoadScene("Credits");
    }

    public bool IsResetConfirmPromptVisible()
    {
        return resetConfirmPrompt.activeInHierarchy;
    }

    public void QuitGame()
    {
        // The first player character found, if any, is destroyed before quitting. Application.Quit
        // has no effect in the editor.
        PlatformerCharacter2D pc = FindObjectOfType<PlatformerCharacter2D>();
        if (pc != null)
        {
            Destroy(pc.gameObject);
        }
        Application.Quit();
    }
}
