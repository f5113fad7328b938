/*
 * Opens and closes the in-game menu through the animator's Enter bool. While open, the
 * "MasterVolume" mixer parameter is set to -80 dB, and closing restores 0 dB.
 */
using Zenrovan;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;

public class InGameMenuUIController : MonoBehaviour
{
    [SerializeField]
    private AudioMixer audioMixer;

    [SerializeField]
    private Animator animator;

    [SerializeField]
    private GameObject resumeText;

    public void ShowResumeText()
    {
        // resumeText mirrors the current Enter state.
        if (animator.GetBool("Enter"))
        {
            resumeText.SetActive(true);
        }
        else
        {
            resumeText.SetActive(false);
        }
    }

    public void ToggleMenu()
    {
        animator.SetBool("Enter", !animator.GetBool("Enter"));

        if (animator.GetBool("Enter"))
        {
            audioMixer.SetFloat("MasterVolume", -80);
        }
        else
        {
            audioMixer.SetFloat("MasterVolume", 0);

            // Clearing the selection on close leaves no menu button focused.
            EventSystem.current.SetSelectedGameObject(null);
        }
    }

    public void CloseMenu()
    {
        animator.SetBool("Enter", false);

        audioMixer.SetFloat("MasterVolume", 0);

        EventSystem.current.SetSelectedGameObject(null);
    }

    public void ReloadUnlockedLevel()
    {
        LevelUnlocker.ReloadUnlockedLevel();
    }
}
