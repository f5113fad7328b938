/*
 * Counts pointer clicks down from requiredTap and reports the achievement at 100 percent once the
 * count reaches zero; ResetTapCount restores the count captured in Awake.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class AchievementUnlocker : MonoBehaviour, IPointerClickHandler
{
    [SerializeField] private string achievementID;
    [SerializeField] private int requiredTap = 1;
    private int originalRequiredTap;

    private void Awake()
    {
        originalRequiredTap = requiredTap;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // The count keeps going down past zero, so every further click reports the achievement
        // again.
        requiredTap--;
        if (requiredTap <= 0)
        {
            UnlockAchievement();
        }
    }

    public void OnExternalClick()
    {
        OnPointerClick(null);
    }

    public void ResetTapCount()
    {
        requiredTap = originalRequiredTap;
    }

    public void UnlockAchievement()
    {
        Social.ReportProgress(achievementID, 100, null);
    }
}
