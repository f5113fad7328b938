/*
 * Activates hubRevealCutscene or zeeSplitCutscene only when the unlocked level exactly equals its
 * threshold (8 or 24), so at most one starts and only at that progress step.
 */
using UnityEngine;
using Zenrovan;

public class HubCutsceneUIController : MonoBehaviour
{
    private const int HubRevealCutsceneUnlockLevel = 8;
    private const int ZeeSplitCutsceneUnlockLevel = 24;

    public GameObject hubRevealCutscene;
    public GameObject zeeSplitCutscene;

    void Start()
    {
        var unlockedLevel = LevelUnlocker.GetUnlockedLevel();

        if (unlockedLevel == HubRevealCutsceneUnlockLevel)
        {
            hubRevealCutscene.SetActive(true);
        }
        else if (unlockedLevel == ZeeSplitCutsceneUnlockLevel)
        {
            zeeSplitCutscene.SetActive(true);
        }
    }
}
