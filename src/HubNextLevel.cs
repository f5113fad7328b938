/*
 * Decides which hub level button to select or highlight when the player moves on. Start records
 * the last chapter and level played, and whether the hub was entered after a level rather than
 * from the menu. GoToNextLevel and HighlightNextLevel share the same branching: the first selects
 * a ButtonLoader, the second highlights its slot within the chapter. NextChapter and
 * PreviousChapter step the HubController and wait for HubSwipeControls to load the new background,
 * and the loading flag blocks overlapping steps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenrovan;
using Zenrovan.SceneUtility;

public class HubNextLevel : MonoBehaviour
{
    private const int maxLevel = 80;
    private const int prologueLevels = 8;
    private const int levelsPerChapter = 8;
    private const int maxChapter = 9;

    public ButtonLoader[] levelButtons;
    public HubController hubController;
    public HubSwipeControls hubSwipeControls;

    private int lastLevelPlayed;
    private int lastChapterPlayed;

    public static bool enterHubFromMenu;
    private bool lastLevelCompleted;

    IEnumerator Start()
    {
        if (levelButtons == null || levelButtons.Length == 0)
        {
            yield break;
        }

        // The chapter is read only after the first frame has finished.
        yield return new WaitForEndOfFrame();

        lastChapterPlayed = hubController.CurrentChapter;
        // Stored one lower than ButtonLoader.LastLevelPlayed, so a 0 there gives -1, which the
        // selection branches treat as no level played.
        lastLevelPlayed = ButtonLoader.LastLevelPlayed - 1;
        // The static flag is cleared right after use, so the next entry counts as returning from a
        // completed level unless EnterHubFromMenu runs again.
        lastLevelCompleted = !enterHubFromMenu;
        enterHubFromMenu = false;
    }

    /// <summary>
    /// Selects the next level to play; true when a paid level is being entered
    /// </summary>
    public bool GoToNextLevel()
    {
        var unlockedLevel = LevelUnlocker.GetUnlockedLevel() + 1;
        var allLevelCompleted = unlockedLevel > maxLevel;

        if (allLevelCompleted)
        {
            unlockedLevel = maxLevel;
        }

        // Trace: an unlocked level of 19 gives unlockedLevel 20, latestChapter (20 - 8 - 1) / 8 =
        // 1 and latestLevel 11, a button index with the prologue removed. Past 80 the value is
        // pinned to 80, giving chapter 8 and index 71.
        int latestChapter = (unlockedLevel - prologueLevels - 1) / levelsPerChapter;
        int latestLevel = unlockedLevel - prologueLevels - 1;

        int selectedChapter = hubController.CurrentChapter;

        if (selectedChapter > latestChapter)
        {
            return false;
        }
        else if (selectedChapter != lastChapterPlayed)
        {
            // On another chapter, the newest level is picked if it is the latest chapter,
            // otherwise the chapter's first button at chapter * 8.
            if (selectedChapter == latestChapter && !allLevelCompleted)
            {
                return Select(levelButtons[latestLevel]);
            }
            else
            {
                return Select(levelButtons[selectedChapter * levelsPerChapter]);
            }
        }
        else
        {
            if (lastLevelPlayed < 0)
            {
                if (selectedChapter == latestChapter)
                {
                    return Select(levelButtons[latestLevel]);
                }
                else
                {
                    return Select(levelButtons[selectedChapter * levelsPerChapter]);
                }
            }
            else if (lastLevelCompleted)
            {
                // With selectedChapter 1 the bound is 24, so lastLevelPlayed 20 selects button 21
                // - 8 = 13.
                if (lastLevelPlayed + 1 < ((selectedChapter + 1) * levelsPerChapter + levelsPerChapter))
                {
                    return Select(levelButtons[(lastLevelPlayed + 1 - prologueLevels)]);
                }
                else if (selectedChapter + 1 < maxChapter)
                {
                    // Defaults to 24 when nothing is saved. The next chapter is entered only if
                    // selectedChapter * 8 + 24 is within that value; otherwise the method falls
                    // through and returns false.
                    var purchasedLevel = Singleton<GameSaveManager>.Instance.GetInt("PurchasedLevel", 24);

                    if (selectedChapter * levelsPerChapter + 16 + prologueLevels <= purchasedLevel)
                    {
                        // DelaySelectLevel switches chapter first and selects two seconds later,
                        // so true is returned before the selection happens.
                        StartCoroutine(DelaySelectLevel(levelButtons[lastLevelPlayed + 1 - prologueLevels]));
                        return true;
                    }
                }
                else
                {
                    return Select(levelButtons[(lastLevelPlayed - prologueLevels)]);
                }
            }
            else
            {
                return Select(levelButtons[(lastLevelPlayed - prologueLevels)]);
            }
        }

        return false;
    }

    // Selects the level button; true when its chapter is paid, so the level loads
    private bool Select(ButtonLoader button)
    {
        button.Select();
        return button.IsChapterPurchased(button.chapterNumber);
    }

    public IEnumerator HighlightNextLevel()
    {
        yield return new WaitForEndOfFrame();

        var unlockedLevel = LevelUnlocker.GetUnlockedLevel() + 1;
        var allLevelCompleted = unlockedLevel > maxLevel;

        if (allLevelCompleted)
        {
            unlockedLevel = maxLevel;
        }

        int latestChapter = (unlockedLevel - prologueLevels - 1) / levelsPerChapter;
        // Here latestLevel is the slot within the chapter: 11 % 8 gives 3.
        int latestLevel = (unlockedLevel - prologueLevels - 1) % levelsPerChapter;

        int selectedChapter = hubController.CurrentChapter;

        if (selectedChapter != lastChapterPlayed)
        {
            if (selectedChapter == latestChapter && !allLevelCompleted)
            {
                HighlightLevelButton(latestLevel);
            }
            else
            {
                HighlightLevelButton(0);
            }
        }
        else
        {
            if (lastLevelPlayed < 0)
            {
                if (selectedChapter == latestChapter)
                {
                    HighlightLevelButton(latestLevel);
                }
                else
                {
                    HighlightLevelButton(0);
                }
            }
            else if (lastLevelCompleted)
            {
                if (lastLevelPlayed + 1 - prologueLevels < levelButtons.Length)
                {
                    // HighlightLevelButton reduces this modulo 8, so 21 becomes slot 5.
                    HighlightLevelButton(lastLevelPlayed + 1);
                }
            }
            else
            {
                HighlightLevelButton(lastLevelPlayed);
            }
        }
    }

    public void HighlightLevelButton(int index)
    {
        // For a non-negative index, the slot 0 to 7 is passed to every button's OnLeftStick.
        index = index % levelsPerChapter;

        for (int i = 0; i < levelButtons.Length; i++)
        {
            levelButtons[i].OnLeftStick(index);
        }
    }

    public void HighlightNextLevelButton()
    {
        var current = 0;

        // The scan skips the last button; if no earlier highlight is found, current stays 0 and
        // slot 1 is highlighted.
        for (int i = 0; i < levelButtons.Length - 1; i++)
        {
            if (levelButtons[i].highlight.activeSelf)
            {
                current = i;
                break;
            }
        }

        HighlightLevelButton(current += 1);
    }

    public void HighlightPreviousLevelButton()
    {
        var current = 1;

        // Starting at 1 with default 1 keeps the result at 0 or more, so with nothing found slot 0
        // is chosen.
        for (int i = 1; i < levelButtons.Length; i++)
        {
            if (levelButtons[i].highlight.activeSelf)
            {
                current = i;
                break;
            }
        }

        HighlightLevelButton(current -= 1);
    }

    IEnumerator DelaySelectLevel(ButtonLoader button)
    {
        // Recording the old chapter lets LoadBackground remove focus from its wheel.
        hubSwipeControls.StartChapter = hubController.CurrentChapter;

        hubController.CurrentChapter = hubController.CurrentChapter + 1;
        hubController.ChangeChapter();

        StartCoroutine(hubSwipeControls.LoadBackground());

        yield return new WaitForSeconds(2);

        button.Select();
    }

    public void EnterHubFromMenu()
    {
        enterHubFromMenu = true;
    }

    private bool loading;

    public void NextChapter()
    {
        // Ignored while a previous step's background is still loading; otherwise pending
        // coroutines such as a delayed selection are cancelled first.
        if (loading)
            return;

        this.StopAllCoroutines();
        StartCoroutine(SelectChapter(true));
    }


    public void PreviousChapter()
    {
        if (loading)
            return;

        this.StopAllCoroutines();
        StartCoroutine(SelectChapter(false));
    }

    IEnumerator SelectChapter(bool next)
    {
        hubSwipeControls.StartChapter = hubController.CurrentChapter;

        var cachedCurrentChapter = hubController.CurrentChapter;

        if (next)
        {
            hubController.CurrentChapter++;

            // Kept within 0 to 8. When a step lands on the same chapter, nothing loads.
            if (hubController.CurrentChapter >= maxChapter)
            {
                hubController.CurrentChapter = 8;
            }
        }
        else
        {
            hubController.CurrentChapter--;

            if (hubController.CurrentChapter < 0)
            {
                hubController.CurrentChapter = 0;
            }
        }

        if (hubController.CurrentChapter != cachedCurrentChapter)
        {
            loading = true;

            hubController.ChangeChapter();
            hubController.InvokeOnSwipe();

            yield return StartCoroutine(hubSwipeControls.LoadBackground());

            loading = false;
        }
    }
}
