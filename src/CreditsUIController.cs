/*
 * Plays the credits as a timed slideshow, with each credits panel shown over a theme scene loaded
 * additively behind it, cycling through themes when there are more panels than themes. Start shows
 * the first panel. After that, Update, or a manual NextScreen, runs ChangeCredits, which fades
 * out, swaps the panel and its scene, and fades back in. The changing flag keeps only one
 * transition running at a time, and after the last panel the hub scene loads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenrovan;
using Zenrovan.Audio;
using TMPro;

public class CreditsUIController : MonoBehaviour
{
    [SerializeField]
    private GameObject[] credits;
    [SerializeField]
    private string[] themes;
    [SerializeField]
    private float[] duration;
    [SerializeField]
    private Animator fadeAnimator;

    [SerializeField]
    private AudioPlayer audioPlayer;
    [SerializeField]
    private AudioClip backgroundMusic;

    [SerializeField]
    private TextMeshProUGUI versionText;
    [SerializeField]
    private GameObject xboxButtons;
    [SerializeField]
    private Transform cameraTransform;

    private float startTime;
    private int creditsIndex;
    private bool changing;

    private IEnumerator Start()
    {
        versionText.text = "v" + Application.version;
        // The hash of "Music" is the key that the later FadeAudio calls use to fade this same
        // track out.
        audioPlayer.FadeAudio(backgroundMusic, 0f, 1f, AudioPlayer.AudioSpace.LOCAL, "Music".GetHashCode());

        // The modulo wraps the themes: with 3 themes, panels 0, 1, 2 and 3 use themes 0, 1, 2 and
        // 0.
        var themeIndex = creditsIndex % themes.Length;
        SceneManager.LoadSceneAsync(themes[themeIndex], LoadSceneMode.Additive);
        credits[creditsIndex].SetActive(true);
        startTime = Time.time;
        // changing stays true through the one-second wait so Update cannot start a transition
        // before the fade-in.
        changing = true;

        yield return new WaitForSeconds(1);
        fadeAnimator.SetBool("FadeIn", true);
        changing = false;
    }

    void Update()
    {
        // duration is indexed by panel, so it needs an entry for every panel. startTime is reset
        // at the start of each transition, so the fade time counts toward the duration.
        if (Time.time - startTime > duration[creditsIndex] && !changing)
        {
            StartCoroutine(ChangeCredits());
        }
    }

    private IEnumerator ChangeCredits()
    {
        changing = true;
        startTime = Time.time;

        fadeAnimator.SetBool("FadeIn", false);
        yield return new WaitForSeconds(1);

        var themeIndex = creditsIndex % themes.Length;
        // The last panel never loads a theme scene, so there is nothing to unload when leaving it.
        if (creditsIndex != credits.Length - 1)
        {
            SceneManager.UnloadSceneAsync(themes[themeIndex]);
        }
        credits[creditsIndex].SetActive(false);
        creditsIndex++;

        themeIndex = creditsIndex % themes.Length;
        // Theme positions 6 and above are shown with the camera turned 180 degrees about its z
        // axis.
        if (themeIndex > 5)
        {
            cameraTransform.localEulerAngles = new Vector3(0, 0, 180);
        }
        else
        {
            cameraTransform.localEulerAngles = Vector3.zero;
        }

        // Past the end the hub loads. The last panel fades the music out and shows without a theme
        // scene, and every other panel loads its theme first.
        if (creditsIndex >= credits.Length)
        {
            ExitCredits();
        }
        else if (creditsIndex == credits.Length - 1)
        {
            audioPlayer.FadeAudio("Music".GetHashCode(), 0f);
            credits[creditsIndex].SetActive(true);

            yield return new WaitForSeconds(1);

            fadeAnimator.SetBool("FadeIn", true);
        }
        else
        {
            SceneManager.LoadSceneAsync(themes[themeIndex], LoadSceneMode.Additive);
            credits[creditsIndex].SetActive(true);

            yield return new WaitForSeconds(1);

            fadeAnimator.SetBool("FadeIn", true);
        }

        changing = false;
    }

    public void ExitCredits()
    {
        audioPlayer.FadeAudio("Music".GetHashCode(), 0f);
        SceneManager.LoadScene("Hub");
    }

    public void ExitCreditsFromController()
    {
        // The controller actions only work while the on-screen controller buttons are shown.
        if (xboxButtons.activeSelf)
            ExitCredits();
    }

    public void NextScreenFromController()
    {
        if (xboxButtons.activeSelf)
            NextScreen();
    }

    public void NextScreen()
    {
        // The check stops a second ChangeCredits from starting while one is already running.
        if (!changing)
            StartCoroutine(ChangeCredits());
    }
}
