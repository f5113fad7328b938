/*
 * Controls one level button in a chapter hub. It works out the button's global level number,
 * decides whether the level is locked, next or open from a shared unlocked level, and moves the
 * button with levitation and shake. It also handles highlighting by analog stick and plays the
 * sequence shown after returning from a level. Static fields carry state between buttons and
 * across scene loads. Select stores the level it launches, and on returning to the hub,
 * SetUpLevelButton compares against that value to play the finish animation and perhaps a chapter
 * unlock. The chapter unlock then triggers rating and purchase prompts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zenrovan;
using Zenrovan.Audio;
using Zenrovan.Collections.InventorySystem;
using Zenrovan.AnalyticData;
using Zenrovan.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonLoader : MonoBehaviour
{
    /// <summary>
    /// Global number of the level launched from the hub; it is set in Select and cleared one second
    /// after the hub shows it again.
    /// </summary>
    private static int lastLevelPlayed = -1;
    public static int LastLevelPlayed { get { return lastLevelPlayed; } }

    public const int levelsPerChapter = 8;
    public const int prologueLevels = 8;

    public HubController hubController;
    public HubSwipeControls hubSwipeControls;
    public int chapterNumber;
    public int number;
    public LevelLoader levelLoader;
    public Animator currentGlow;
    public Transform stone;
    public ParticleSystem selectEffect;
    public AudioClip chapterCompleteAudio;
    public GameObject iapLock;
    public GameObject highlight;
    public GameObject levelLock;
    public Animator levelLockAnimator;
    public CustomAnalytics fullGameUnlockFromEnd;
    public CustomAnalytics fullGameUnlockFromHub;
    public GlobalEvent blockButtonEvent;
    public GlobalEvent unblockButtonEvent;

    /// <summary>
    /// Every Awake clears this before any Start runs for objects present at scene load, so the
    /// first Initialize in a scene rereads the unlocked level and the others reuse it.
    /// </summary>
    private static bool loaded = false;
    private static int unlockedLevel = -1;

    private ButtonLoader[] siblingButtons;

    private Animator animator;
    private Button button;

    private bool nextAnimationPlayed = false;
    private Coroutine flyout, flyin;
    private bool lastLevelCompleted = false;

    private Vector3 originalPosition = new Vector3();
    private bool shaking = false;
    private float shakeStartTime = 0.0f;
    private float randomOffset = 0.0f;

    private const float shakeDuration = 0.5f;
    private const float shakeAmount = 0.2f;
    private const float perlinSampleScale = 20.0f;

    private const float levitateAmount = 0.03f;
    private const float levitateSpeedScale = 2.0f;

    void Awake()
    {
        loaded = false;
    }

    void Start()
    {
        // A random phase between 0 and π keeps buttons from bobbing in unison.
        randomOffset = UnityEngine.Random.value * Mathf.PI;
        originalPosition = transform.parent.localPosition;
        animator = GetComponent<Animator>();
        button = GetComponent<Button>();
        // Siblings are all ButtonLoaders under the grandparent, inactive ones included; they are
        // used for deselection and the chapter-unlock glow.
        siblingButtons = transform.parent.parent.GetComponentsInChildren<ButtonLoader>(true);
        Initialize();
    }

    void Initialize()
    {
        if (!loaded)
        {
            unlockedLevel = Zenrovan.LevelUnlocker.GetUnlockedLevel();
            loaded = true;
        }

        // Chapter-unlock effects run only when the hub was not entered from the menu.
        lastLevelCompleted = !HubNextLevel.enterHubFromMenu;

        currentGlow.SetBool("Glow", false);
        SetUpLevelButton(unlockedLevel);
    }

    void Update()
    {
        if (animator.GetBool("Showing"))
        {
            // The parent is reset to its rest position every frame, so the shake and bob offsets
            // below never build up.
            transform.parent.localPosition = originalPosition;

            if (shaking)
            {
                float shakeTime = Time.time - shakeStartTime;
                // For 0.5 s after Shake, Perlin noise adds an offset of about ±0.1 per axis. The
                // lerp fades this offset to zero as shakeTime approaches shakeDuration; after that
                // the branch does nothing.
                if (shakeTime < shakeDuration)
                {
                    float x = Mathf.Lerp(originalPosition.x + (Mathf.PerlinNoise(Time.time * perlinSampleScale, 0.0f) - 0.5f) * shakeAmount, originalPosition.x, shakeTime / shakeDuration);
                    float y = Mathf.Lerp(originalPosition.y + (Mathf.PerlinNoise(0.0f, Time.time * perlinSampleScale) - 0.5f) * shakeAmount, originalPosition.y, shakeTime / shakeDuration);
                    float z = Mathf.Lerp(originalPosition.z + (Mathf.PerlinNoise(Time.time * perlinSampleScale, Time.time * perlinSampleScale) - 0.5f) * shakeAmount, originalPosition.z, shakeTime / shakeDuration);
                    transform.parent.localPosition = new Vector3(x, y, z);
                }
            }

            // Adds a world-space vertical bob of ±0.03.
            transform.parent.Translate(new Vector3(0.0f, Mathf.Sin(Time.time * levitateSpeedScale + randomOffset) * levitateAmount, 0.0f), Space.World);
        }
    }

    public void Shake()
    {
        CursorController.Controller.Vibrate(shakeDuration);
        shaking = true;
        shakeStartTime = Time.time;
    }

    public void Select()
    {
        // An unpurchased chapter opens the purchase menu instead of loading, and records that it
        // was opened from the hub.
        if (!IsChapterPurchased(chapterNumber))
        {
            fullGameUnlockFromHub.Set(true);
            fullGameUnlockFromEnd.Set(false);
            ShowIAPMenu();
            return;
        }

        for (int i = 0; i < siblingButtons.Length; i++)
        {
            siblingButtons[i].Deselect();
        }

        AnimateSelect();
        // The global level number is chapter × 8 + number; for example, chapter 2 button 3 gives
        // 19. The loaded scene name uses the raw pair instead, as C2Level3.
        lastLevelPlayed = chapterNumber * levelsPerChapter + number;
        currentGlow.SetBool("Glow", false);
        levelLoader.LoadLevel("C" + this.chapterNumber + "Level" + this.number);
    }

    public void Deselect()
    {
        animator.SetBool("Selected", false);
    }

    public void AnimateSelect()
    {
        animator.SetBool("Selected", true);
    }

    public bool IsSelected()
    {
        return animator.GetBool("Selected");
    }

    public void OnLeftStick(Vector2 leftStickVector)
    {
        // The angle from up runs from 0 to 180. Stick input with negative x is mirrored to
        // 180–360, which gives eight 45° sectors clockwise from up, and sector number−1 matches
        // this button. For example, (1,0) gives 90°, sector 2, button 3, and (−1,0) gives 270°,
        // sector 6, button 7. A button with number 9 always matches.
        float angle = Vector2.Angle(Vector2.up, leftStickVector);

        if ((leftStickVector.x >= 0 && (int)(angle / 45.0f) == number - 1) || (leftStickVector.x < 0 && (int)((360.0f - angle) / 45.0f) == number - 1) || (number == 9))
        {
            highlight.SetActive(true);

            if (EventSystem.current.currentSelectedGameObject != gameObject)
            {
                animator.SetTrigger("Highlighted");

                // Focus moves only when this button's chapter is the one shown; CurrentChapter is
                // zero-based against chapterNumber.
                if (hubController.CurrentChapter == chapterNumber - 1)
                {
                    EventSystem.current.SetSelectedGameObject(gameObject);
                }
            }

            animator.SetBool("HighlightOff", false);
        }
        else if (leftStickVector.x != 0 && leftStickVector.y != 0)
        {
            highlight.SetActive(false);
            animator.SetBool("HighlightOff", true);
        }
    }

    /// <summary>
    /// Index-based variant: exactly the button whose number−1 equals levelIndex is highlighted, and
    /// every other one is cleared.
    /// </summary>
    public void OnLeftStick(int levelIndex)
    {
        if (levelIndex == number - 1)
        {
            highlight.SetActive(true);

            if (EventSystem.current.currentSelectedGameObject != gameObject)
            {
                animator.SetTrigger("Highlighted");

                if (hubController.CurrentChapter == chapterNumber - 1)
                {
                    EventSystem.current.SetSelectedGameObject(gameObject);
                }
            }

            animator.SetBool("HighlightOff", false);
        }
        else
        {
            highlight.SetActive(false);
            animator.SetBool("HighlightOff", true);
        }
    }

    public void OnPointerEnter()
    {
        animator.SetBool("HighlightOff", false);
    }

    public void OnPointerExit()
    {
        animator.SetBool("HighlightOff", true);
    }

    public bool SelectButton()
    {
        // Returns true only when this highlighted, interactable button in the shown chapter was
        // selected and its chapter is purchased.
        if (highlight.activeSelf && button.interactable && hubController.CurrentChapter + 1 == chapterNumber)
        {
            Select();

            if (!IsChapterPurchased(chapterNumber))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        // A highlighted button that cannot be selected forwards a click to its lock object
        // instead.
        if(highlight.activeSelf && hubController.CurrentChapter + 1 == chapterNumber)
        {
            var ped = new PointerEventData(EventSystem.current);

            ExecuteEvents.Execute<IPointerClickHandler>(levelLock, ped, ExecuteEvents.pointerClickHandler);
        }

        return false;
    }

    public void AnimateFlyout()
    {
        flyout = StartCoroutine(DelayAnimateFlyout());
    }

    IEnumerator DelayAnimateFlyout()
    {
        // Buttons appear in a stagger; for example, number 3 shows after 0.8 s.
        yield return new WaitForSeconds(0.5f + 0.1f * number);

        animator.SetBool("Showing", true);
    }
    
    public void AnimateFlyin()
    {
        // A pending flyout is stopped so that it cannot re-show a button after flyin has hidden
        // it; for example, number 3 hides after 0.3 s.
        if (flyout != null) StopCoroutine(flyout);
        if (flyin != null) StopCoroutine(flyin);
        flyin = StartCoroutine(DelayAnimateFlyin());
    }

    IEnumerator DelayAnimateFlyin()
    {
        yield return new WaitForSeconds(0.1f * number);

        animator.SetBool("Showing", false);
    }

    /// <summary>
    /// Destroys obj after a delay unless it has already been destroyed.
    /// </summary>
    IEnumerator Destroy(GameObject obj, float time)
    {
        yield return new WaitForSeconds(time);

        if (obj)
        {
            GameObject.Destroy(obj);
        }
    }

    void SetUpLevelButton(int unlockedLevel)
    {
        var adjustedLevelNumber = chapterNumber * levelsPerChapter + number;

        if (lastLevelPlayed == adjustedLevelNumber)
        {
            button.interactable = true;

            // This button was the level just left, so it plays the finish sequence.
            StartCoroutine(PlayLatestLevelFinishedAnimation(adjustedLevelNumber, unlockedLevel));
        }

        //Call next level animation
        if (adjustedLevelNumber == unlockedLevel + 1)
        {
            StartCoroutine(PlayNextLevelAnimation());
        }
        else if (adjustedLevelNumber > unlockedLevel && adjustedLevelNumber != 1)
        {
            button.interactable = false;
            levelLock.SetActive(true);
            levelLockAnimator.SetBool("Unlock", false);
        }
        else
        {
            levelLock.SetActive(false);
            button.interactable = false;

            button.interactable = true;
            currentGlow.SetBool("Glow", false);
        }
    }

    private IEnumerator PlayLatestLevelFinishedAnimation(int adjustedLevelNumber, int unlockedLevel)
    {
        yield return new WaitForSeconds(1.0f);
        // Clearing the value stops later setups from replaying the sequence.
        lastLevelPlayed = -1;

        // A chapter unlock plays only after finishing the last level (number 8) of a chapter other
        // than 9, where that level is exactly the unlocked level and the hub was entered from a
        // level.
        if (number == levelsPerChapter && chapterNumber != 9 && adjustedLevelNumber == unlockedLevel && lastLevelCompleted)
        {
            StartCoroutine(AnimateUnlockChapter());
        }
    }

    private IEnumerator PlayNextLevelAnimation()
    {
        // Only the first run keeps the button non-interactive and waits the extra second.
        if (!nextAnimationPlayed)
        {
            button.interactable = false;
        }

        // Waits until the flyout has shown the button, so the unlock animation is visible.
        while (!animator.GetBool("Showing"))
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.5f);

        levelLockAnimator.SetBool("Unlock", true);

        if (!nextAnimationPlayed)
        {
            yield return new WaitForSeconds(1.0f);
        }

        button.interactable = true;
        nextAnimationPlayed = true;


        currentGlow.SetBool("Glow", true);
    }

    private IEnumerator AnimateUnlockChapter(float initialWaitTime = 1.0f)
    {
        // Hub buttons stay blocked through the glow sequence and until the 3 s wait ends.
        blockButtonEvent.InvokeGlobal();

        var initialChapter = hubController.CurrentChapter;

        yield return new WaitForSeconds(initialWaitTime);

        for (int i = siblingButtons.Length - 1; i >= 0; i--)
        {
            siblingButtons[i].transform.GetChild(0).GetComponentInChildren<Animator>().SetBool("Glow", true);
        }

        GetComponent<AudioPlayer>().PlayLocalAudio(chapterCompleteAudio);

        yield return new WaitForSeconds(0.5f);

        for (int i = siblingButtons.Length - 1; i > 0; i--)
        {
            siblingButtons[i].transform.GetChild(0).GetComponentInChildren<Animator>().SetBool("Glow", false);
            yield return new WaitForSeconds(0.1f);
        }
        yield return new WaitForSeconds(0.5f);

        // Re-runs setup on every sibling with the cached unlockedLevel, because loaded is already
        // true.
        for (int i = 0; i < siblingButtons.Length; i++)
        {
            siblingButtons[i].Initialize();
        }

        // The hub advances a chapter only if the unlocked level lies past the shown chapter's last
        // level and the player has not switched chapters during the wait.
        if (unlockedLevel > (hubController.CurrentChapter + 1) * levelsPerChapter && hubController.CurrentChapter == initialChapter)
        {
            hubSwipeControls.StartChapter = hubController.CurrentChapter;
            hubController.CurrentChapter++;
            hubController.ChangeChapter();
            StartCoroutine(hubSwipeControls.LoadBackground());
        }

        yield return new WaitForSeconds(3.0f);

        unblockButtonEvent.InvokeGlobal();

        if(number == levelsPerChapter && lastLevelCompleted)
        {
            // Each rating prompt is shown at most once per device, tracked by its own PlayerPrefs
            // key.
            if(chapterNumber == 3 && PlayerPrefs.GetInt("AppRatedEnd3", 0) == 0)
            {
                PlayerPrefs.SetInt("AppRatedEnd3", 1);
                RateAppManager.Instance.ShowRateAppUI();
            }
            else if(chapterNumber == 6 && PlayerPrefs.GetInt("AppRatedEnd6", 0) == 0)
            {
                PlayerPrefs.SetInt("AppRatedEnd6", 1);
                RateAppManager.Instance.ShowRateAppUI();
            }
        }

        var nextChapterNumber = chapterNumber + 1;
        // If the following chapter is unpurchased, the purchase menu opens 2.5 s later and is
        // attributed to the end of a chapter.
        if (!IsChapterPurchased(nextChapterNumber))
        {
            fullGameUnlockFromHub.Set(false);
            fullGameUnlockFromEnd.Set(true);
            blockButtonEvent.InvokeGlobal();
            yield return new WaitForSeconds(2.5f);
            ShowIAPMenu();
            unblockButtonEvent.InvokeGlobal();
        }
    }

    public bool IsChapterPurchased(int chapterNumber)
    {
        // Purchased progress is stored as a global level, 24 when unset. The cutoff is chapter × 8
        // + 8, so with the default value chapters 1 (16) and 2 (24) count as bought and chapter 3
        // (32) does not.
        var lastPurchasedLevel = GameSaveManager.Instance.GetInt( "PurchasedLevel", 24 );
        var levelCutOff = chapterNumber * 8 + levelsPerChapter;

        return levelCutOff <= lastPurchasedLevel;
    }

    private void ShowIAPMenu()
    {
        GameObject.FindObjectOfType<IAPUIController>().ShowMenu(OnPurchaseComplete);
    }

    private void OnPurchaseComplete()
    {
    }
}
