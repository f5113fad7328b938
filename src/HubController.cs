/*
 * Moves the hub between chapter screens. Awake picks a starting chapter from saved prefs and the
 * unlocked level, then snaps to that chapter's screen. Update turns a strong axis reading into a
 * one-chapter step. ChangeChapter points TransformExactMovement at the chosen screen and locks
 * swiping until a timed Invoke re-enables it. Code that sets CurrentChapter must call
 * ChangeChapter itself for the view to follow.
 */
using Zenrovan;
using Zenrovan.Control;
using Zenrovan.Control.Movement;
using Zenrovan.UserInput;
using Rewired;
using System;
using UnityEngine;
using UnityEngine.Events;

public class HubController : MonoBehaviour
{
    public UnityEngine.Object inputObject;
    IInput input;

    public string swipeAxis;

    public float swipeLimit = .5f;
    public float transitionDisableTime = .5f;

    private TransformExactMovement movement;

    public GameObject[] screens;

    public UnityEvent OnSwipe;

    //private
    private bool swipeEnabled = true;

    private int currentChapter;
    public int CurrentChapter
    {
        get
        {
            return currentChapter;
        }
        set
        {
            currentChapter = value;
        }
    }

    public static System.Action<int> onChapterSelected;

    public const string CHAPTER_PREF_KEY = "ChapterScreen";

    void Awake()
	{
        // OnValidate is otherwise only an editor callback, so it is called here to resolve input
        // at runtime.
        OnValidate();

        movement = GetComponent<TransformExactMovement>();

        int unlockedLevel = LevelUnlocker.GetUnlockedLevel();

        // For example, with 8 levels per chapter and 20 unlocked levels, unlockedChapter is 2 and
        // maxChapter is 1.
        int unlockedChapter = unlockedLevel / ButtonLoader.levelsPerChapter;

        int maxChapter = unlockedChapter - 1;

        if (PlayerPrefs.HasKey(CHAPTER_PREF_KEY))
        {
            currentChapter = PlayerPrefs.GetInt(CHAPTER_PREF_KEY, 0);
        }
        else
        {
            // On a first visit the hub opens on the highest unlocked chapter. The 0 is stored only
            // so that the key exists, because OnDestroy saves the chapter only when it does.
            currentChapter = maxChapter;

            PlayerPrefs.SetInt(CHAPTER_PREF_KEY, 0);
        }

        // The chapter is clamped by unlocked chapter, then screen count, then zero, in that order,
        // so a negative maxChapter ends at chapter 0.
        if (currentChapter > maxChapter)
        {
            currentChapter = maxChapter;
        }

        if (currentChapter >= screens.Length) {
            currentChapter = screens.Length - 1;
        }

        if (currentChapter < 0)
        {
            currentChapter = 0;
        }

        if (!FirstTimeInHubController.IsFirstTimeInHub())
        {
            ChangeChapter();
        }

        // The position is snapped directly, even when ChangeChapter was skipped on a first visit.
        transform.position = screens[currentChapter].transform.position;
    }

    void OnValidate()
    {
        input = inputObject.Validate<IInput>(ref inputObject);
    }

    void OnDestroy()
    {
        if (PlayerPrefs.HasKey(CHAPTER_PREF_KEY))
        {
            PlayerPrefs.SetInt(CHAPTER_PREF_KEY, currentChapter);
        }
    }

    void Update()
    {
        if (swipeEnabled)
        {
            var axisInput = input.GetAxis(swipeAxis);

            if (Mathf.Abs(axisInput) > swipeLimit)
            {
                var before = CurrentChapter;

                //Inverse of Swipe Vector.
                var difference = axisInput > 0 ? -1 : 1;

                // A positive reading steps back and a negative one steps forward; for example, 0.7
                // against swipeLimit 0.5 moves from chapter 3 to chapter 2.
                currentChapter = Mathf.Clamp(currentChapter + difference, 0, screens.Length - 1);

                // Called even when the clamp left the chapter unchanged, so a swipe at either end
                // still locks input for transitionDisableTime. OnSwipe fires only on a real
                // change.
                ChangeChapter();

                if (before != CurrentChapter)
                {
                    OnSwipe.Invoke();
                }
            }
        }
    }

    public void ChangeChapter()
    {
        swipeEnabled = false;

        movement.InputEnabled = false;

        movement.DefaultPosition = screens[currentChapter].transform.position;

        // EnableSwipe is invoked by name, so renaming it would leave swiping and movement
        // disabled.
        Invoke("EnableSwipe", transitionDisableTime);
    }

    public void InvokeOnSwipe()
    {
        OnSwipe.Invoke();
    }

    void EnableSwipe()
    {
        swipeEnabled = true;
        movement.InputEnabled = true;
    }
}
