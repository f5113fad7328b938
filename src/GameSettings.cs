using UnityEngine;

/// <summary>
/// The player's game settings
/// </summary>
public static class GameSettings
{
    private const string UIOptionPrefsKey = "UIOption";

    /// <summary>
    /// If the UI is laid out for the left hand
    /// </summary>
    public static bool IsUIOptionLeft => PlayerPrefs.GetInt(UIOptionPrefsKey, 0) == 1;
}
