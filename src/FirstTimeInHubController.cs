using UnityEngine;

/// <summary>
/// Keeps whether the player has yet to finish the first visit of the hub (its reveal)
/// </summary>
public class FirstTimeInHubController : MonoBehaviour
{
    private const string FirstTimeInHubPrefsKey = "FirstTimeInHub";

    private static int firstTimeInHub = -1;

    /// <summary>
    /// If the first visit of the hub has not been finished yet
    /// </summary>
    public static bool IsFirstTimeInHub()
    {
        if (firstTimeInHub < 0)
            firstTimeInHub = GameSaveManager.Instance.GetInt(FirstTimeInHubPrefsKey, 1);

        return firstTimeInHub == 1;
    }

    /// <summary>
    /// Forgets the first visit, so the next one counts as the first again
    /// </summary>
    public static void DeleteFirstTimeInHub(bool deleteSave)
    {
        firstTimeInHub = -1;
        if (deleteSave)
            GameSaveManager.Instance.DeleteKey(FirstTimeInHubPrefsKey);
    }

    /// <summary>
    /// Marks the first visit as finished, called at the end of the hub reveal
    /// </summary>
    public void CompleteFirstTimeInHub()
    {
        firstTimeInHub = 0;
        GameSaveManager.Instance.SetInt(FirstTimeInHubPrefsKey, 0);
    }
}
