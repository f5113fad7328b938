/*
 * Writes integer preferences from inspector-wired calls and can wipe them, sending each write to
 * one of three stores. GameSaveManager is used when useGameSaveManager is set, otherwise
 * ZPlayerPrefs when useEncryption is set, otherwise PlayerPrefs. The methods that take a string
 * name their key directly. The overloads that take an int act on the serialized preference field
 * instead. Nothing here reads values back for the caller.
 */
using UnityEngine;

namespace Zenrovan.Utility
{
    /// <summary>
    /// Preference control just meant for setting stuff via the player prefs inspector,
    /// doesnt provide readback of said prefs
    /// </summary>
    [CreateAssetMenu(menuName = "Scriptable Object/Preference Control")]
    public class PreferenceControl : ScriptableObject
    {
        #region Fields

        /// <summary>
        /// Only the int overloads, Increment(int), Deccrement(int) and SetInt, read this field. The
        /// string overloads take their own key.
        /// </summary>
        [Tooltip("The current preference we are editing")]
        [SerializeField]
        private string preference;

        [SerializeField]
        private bool useEncryption;

        /// <summary>
        /// Takes priority over useEncryption: when both are set, GameSaveManager is used and
        /// ZPlayerPrefs is never touched.
        /// </summary>
        [SerializeField]
        private bool useGameSaveManager;


        #endregion

        #region Public Methods



        /// <summary>
        /// Reset all preferences
        /// </summary>
        public void Reset()
        {
            // Wipes only the store chosen by useGameSaveManager. There is no separate branch for
            // ZPlayerPrefs.
            if(useGameSaveManager)
            {
                GameSaveManager.Instance.DeleteAll();
            }
            else
            {
                PlayerPrefs.DeleteAll();
            }
        }
        /// <summary>
        /// Sets the current preference a true
        /// </summary>
        /// <param name="preference">Preference.</param>
        public void SetTrue(string preference)
        {
            // The string parameter hides the preference field, so this writes 1 under whatever key
            // the caller passes.
            if(useGameSaveManager)
            {
                GameSaveManager.Instance.SetInt(preference, 1);
            }
            else if(useEncryption)
            {
                ZPlayerPrefs.SetInt(preference, 1);
            }
            else
            {
                PlayerPrefs.SetInt(preference, 1);
            }
        }

        /// <summary>
        /// Sets the current preference to false
        /// </summary>
        /// <param name="preference">Preference.</param>
        public void SetFalse(string preference)
        {
            if(useGameSaveManager)
            {
                GameSaveManager.Instance.SetInt(preference, 0);
            }
            else if(useEncryption)
            {
                ZPlayerPrefs.SetInt(preference, 0);
            }
            else
            {
                PlayerPrefs.SetInt(preference, 0);
            }
        }

        /// <summary>
        /// Increment the specified preference.
        /// </summary>
        /// <param name="preference">Preference.</param>
        public void Increment(string preference)
        {            
            if(useGameSaveManager)
            {
                // Read-modify-write on the caller's key. For PlayerPrefs a missing key reads as 0,
                // so the first call stores 1.
                GameSaveManager.Instance.SetInt(preference, GameSaveManager.Instance.GetInt(preference) + 1);
            }
            else if(useEncryption)
            {
                ZPlayerPrefs.SetInt(preference, ZPlayerPrefs.GetInt(preference) + 1);
            }
            else
            {
                PlayerPrefs.SetInt(preference, PlayerPrefs.GetInt(preference) + 1);
            }
        }

        /// <summary>
        /// Increment the specified preference.
        /// </summary>
        /// <param name="amount">Preference.</param>
        public void Increment(int amount)
        {            
            if(useGameSaveManager)
            {
                // Adds to the key held in the serialized preference field. A negative amount
                // lowers the stored value.
                GameSaveManager.Instance.SetInt(preference, GameSaveManager.Instance.GetInt(preference) + amount);
            }
            else if(useEncryption)
            {
                ZPlayerPrefs.SetInt(preference, ZPlayerPrefs.GetInt(preference) + amount);
            }
            else
            {
                PlayerPrefs.SetInt(preference, PlayerPrefs.GetInt(preference) + amount);
            }
        }

        /// <summary>
        /// Deccrement the specified preference.
        /// </summary>
        /// <param name="preference">Preference.</param>
        public void Deccrement(string preference)
        {
            if(useGameSaveManager)
            {
                // Subtracts 1 with no lower bound, so a missing PlayerPrefs key becomes -1.
                GameSaveManager.Instance.SetInt(preference, GameSaveManager.Instance.GetInt(preference) - 1);
            }
            else if(useEncryption)
            {
                ZPlayerPrefs.SetInt(preference, ZPlayerPrefs.GetInt(preference) - 1);
            }
            else
            {
                PlayerPrefs.SetInt(preference, PlayerPrefs.GetInt(preference) - 1);
            }
        }

        /// <summary>
        /// Deccrement the specified preference.
        /// </summary>
        /// <param name="amount">Amount.</param>
        public void Deccrement(int amount)
        {
            if(useGameSaveManager)
            {
                // Same as Increment(int) with the sign flipped: an amount of -3 raises the stored
                // value by 3.
                GameSaveManager.Instance.SetInt(preference, GameSaveManager.Instance.GetInt(preference) - amount);
            }
            else if(useEncryption)
            {
                ZPlayerPrefs.SetInt(preference, ZPlayerPrefs.GetInt(preference) - amount);
            }
            else
            {
                PlayerPrefs.SetInt(preference, PlayerPrefs.GetInt(preference) - amount);
            }
        }

        /// <summary>
        /// Sets the int.
        /// </summary>
        /// <param name="value">The value you'd like to replace the current value with</param>
        public void SetInt(int value)
        {
            // Overwrites the value under the preference field's key, whatever was stored there
            // before.
            if(useGameSaveManager)
            {
                GameSaveManager.Instance.SetInt(preference, value);
            }
            else if(useEncryption)
            {
                ZPlayerPrefs.SetInt(preference, value);
            }
            else
            {
                PlayerPrefs.SetInt(preference, value);
            }
        }

        #endregion
    }
}
