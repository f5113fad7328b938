/*
 * Drives one chapter's portal on the hub wheel, choosing in Awake between an already open portal,
 * a portal still to be opened on the next focus, and a locked portal that drifts on Perlin noise.
 * OnWheelFocus and OnWheelLostFocus show and hide the chapter's animators, particles, wheel
 * buttons and portal vines. If the portal is not yet open, focus opens it through DelayOpenPortal
 * one second later, and losing focus cancels that. RandomizeTargetOffset adds a temporary jolt
 * that Update blends into the drift.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChapterWheelController : MonoBehaviour
{
    public int chapterNumber;
    public GameObject chapterEffectParent;
    public ParticleSystem[] particleSystems;
    public ParticleSystem[] environmentParticles;
    public GameObject[] objects;
    public Animator[] objectAnimators;

    public ButtonLoader[] wheelButtons;
    public Transform portal;
    public Animator portalAnimator;
    public HubPortalController hubPortalController;

    public Zenrovan.Audio.AudioPlayer audioPlayer;
    public Zenrovan.Audio.AudioCollection dissolveAudio;
    public AudioClip clickAudio;
    private float perlinSampleScale = 0.1f;

    public ParticleSystem fogParticle;
    public Color fogParticleColor;

    private Vector3 originalPosition;

    private float randomOffset;

    private float distance = 10f;
    private float clickTime;
    private Vector2 targetOffset;
    private Vector2 currentOffset;

    private void Awake()
    {
        var currentUnlockedLevel = Zenrovan.LevelUnlocker.GetUnlockedLevel();
        
        // The threshold is chapterNumber * ButtonLoader.levelsPerChapter; if that constant were
        // 10, chapter 2 would compare against level 20. Above it, or at it when the last level
        // played was not the unlocked one or the hub was entered from the menu, the portal is
        // shown open at once.
        if (currentUnlockedLevel > chapterNumber * ButtonLoader.levelsPerChapter ||
            (currentUnlockedLevel == chapterNumber * ButtonLoader.levelsPerChapter &&
             (ButtonLoader.LastLevelPlayed != currentUnlockedLevel || HubNextLevel.enterHubFromMenu)))
        {
            // don't do anything if already switched or if level has not been switched but entered hub from any other screen
            this.enabled = false;

            // Can't show chapter 1 portal yet, hasn't been introduced everything the game has to offer yet.
            if (chapterNumber == 1 && FirstTimeInHubController.IsFirstTimeInHub())
                return;

            portalAnimator.SetBool("Open", true);
        }
        else if (currentUnlockedLevel == chapterNumber * ButtonLoader.levelsPerChapter &&
            ButtonLoader.LastLevelPlayed == currentUnlockedLevel &&
            !HubNextLevel.enterHubFromMenu)
        {
            // has switched but hasn't yet entered hub, switch everything that needs switching
            this.enabled = false;
            // The portal is left closed here, so the next OnWheelFocus finds Open false and runs
            // DelayOpenPortal to play the opening.
            chapterEffectParent.SetActive(false);
        }
        else
        {
            // only shake portal when not switched
            randomOffset = Random.Range(0f, 100f);
            // Only this branch records the rest position and leaves the component enabled, so the
            // drift in Update runs only for chapters below their threshold.
            originalPosition = portal.position;

            this.enabled = true;
            chapterEffectParent.SetActive(false);
        }
    }

    private void Update()
    {
        // Handle indication of in game teleport when selecting themes.
        float lerpT = (Time.time - clickTime) * .2f;
        // For the first 5 seconds after a click lerpT goes from 0 to 1, and each frame moves
        // currentOffset a growing fraction of the way toward targetOffset.
        if (lerpT < 1)
        {
            currentOffset.x = Mathf.Lerp(currentOffset.x, targetOffset.x, lerpT);
            currentOffset.y = Mathf.Lerp(currentOffset.y, targetOffset.y, lerpT);
        }
        else if (lerpT < 6)
        {
            // From 5 to 30 seconds the offset eases linearly from the target back to zero; at 10
            // seconds lerpT is 2, evenLerp is 0.2 and the offset is 0.8 of the target.
            var evenLerp = (lerpT - 1f) * .2f;
            currentOffset.x = Mathf.Lerp(targetOffset.x, 0, evenLerp);
            currentOffset.y = Mathf.Lerp(targetOffset.y, 0, evenLerp);
        }
        else
        {
            currentOffset = Vector2.zero;
        }

        // Handle portal shaking
        var newX = originalPosition.x + (Mathf.PerlinNoise((Time.time * perlinSampleScale) + randomOffset, 0f) - .5f) * distance * 2;
        var newY = originalPosition.y + (Mathf.PerlinNoise(0f, (Time.time * perlinSampleScale) + randomOffset) - .5f) * distance;

        // Add teleport offset
        portal.position = new Vector3(newX + currentOffset.x, newY + currentOffset.y, originalPosition.z);
    }


    public void OnWheelFocus()
    {
        // Don't do anything if the chapter is not unlocked yet
        if (Zenrovan.LevelUnlocker.GetUnlockedLevel() >= chapterNumber * ButtonLoader.levelsPerChapter)
        {
            // Can't show chapter 1 portal yet, hasn't been introduced everything the game has to offer yet.
            if (!(chapterNumber == 1 && FirstTimeInHubController.IsFirstTimeInHub()))
            {
                // if portal hasn't switched: handle switching
                if (portalAnimator.GetBool("Open"))
                {
                    chapterEffectParent.SetActive(true);

                    for (int i = 0; i < wheelButtons.Length; i++)
                    {
                        wheelButtons[i].AnimateFlyout();
                    }
                    hubPortalController.ShowPortalVines();
                }
                else
                {
                    // hasn't switched yet but will this frame, do setup for switching
                    StartCoroutine(DelayOpenPortal());
                }
            }
        }

        // These steps run even for locked chapters, so every chapter fades in its objects and
        // environment on focus.
        for (int i = 0; i < objectAnimators.Length; i++)
        {
            objectAnimators[i].SetBool("FadeIn", true);
        }

        // The main module writes straight through to the particle system; the colour is not put
        // back when focus is lost.
        var psMain = fogParticle.main;
        psMain.startColor = fogParticleColor;

        for (int i = 0; i < environmentParticles.Length; i++)
        {
            environmentParticles[i].Play();
        }

        // Play audio file only on focus gain
        audioPlayer.PlayRandomWorldAudio(dissolveAudio);
    }

    public void OnWheelLostFocus()
    {
        // This cancels a pending DelayOpenPortal, so Open stays false and the next focus starts
        // the one-second delay again.
        StopAllCoroutines();

        for (int i = 0; i < environmentParticles.Length; i++)
        {
            environmentParticles[i].Stop();
        }

        for (int i = 0; i < objectAnimators.Length; i++)
        {
            objectAnimators[i].SetBool("FadeIn", false);
        }

        for (int i = 0; i < wheelButtons.Length; i++)
        {
            wheelButtons[i].AnimateFlyin();
        }

        hubPortalController.HidePortalVines();
    }

    public void StopParticles()
    {
        for (int i = 0; i < particleSystems.Length; i++)
        {
            // Passing true also stops child systems, and StopEmittingAndClear removes particles
            // already alive rather than letting them fade.
            particleSystems[i].Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        }
    }
    public void PlayParticles()
    {
        for (int i = 0; i < particleSystems.Length; i++)
        {
            particleSystems[i].Play();
        }
    }

    public void RandomizeTargetOffset()
    {
        // Resetting clickTime restarts the blend in Update; x lands between 0 and 8 and y between
        // 0 and 4, and it only moves the portal while Update runs.
        clickTime = Time.time;
        targetOffset.x = Random.Range(0, distance * .8f);
        targetOffset.y = Random.Range(0, distance * .4f);
        audioPlayer.PlayLocalAudio(clickAudio);

    }
    IEnumerator DelayOpenPortal()
    {
        // Open is set only after the wait, so losing focus within that second leaves the portal
        // closed.
        yield return new WaitForSeconds(1);
        portalAnimator.SetBool("Open", true);

        chapterEffectParent.SetActive(true);

        for (int i = 0; i < wheelButtons.Length; i++)
        {
            wheelButtons[i].AnimateFlyout();
        }

        hubPortalController.ShowPortalVines();
    }
}
