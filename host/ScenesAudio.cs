using UnityEngine;

namespace Host
{
    /// <summary>
    /// Audio and localization (area 09): AudioManager makes itself on first use; the LocalizationManager sits on the
    /// first scene's kept manager object, so labels of every later scene reach it as they wake.
    /// </summary>
    public static partial class GameScenes
    {
        private static void AddLocalization(GameObject managers)
        {
            managers.AddComponent<LocalizationManager>();
        }
    }
}
