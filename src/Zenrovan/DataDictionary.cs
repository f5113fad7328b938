/*
 * An asset of named values, such as the "Damage" and "Range" of an attack. Values are stored as text
 * and converted to the type asked for when read, so a number can be read as an int or a float.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Zenrovan
{
    /// <summary>
    /// A set of values looked up by key
    /// </summary>
    [CreateAssetMenu(menuName = "Scriptable Object/Data Dictionary")]
    public class DataDictionary : ScriptableObject
    {
        /// <summary>
        /// A named value
        /// </summary>
        [Serializable]
        public class Entry
        {
            public string key;
            public string value;
        }

        [Tooltip("The values, by key")]
        [SerializeField]
        private List<Entry> entries = new List<Entry>();

        /// <summary>
        /// Gets the value converted to T, or the default value if there is no such key
        /// </summary>
        /// <param name="key">The key of the value</param>
        /// <param name="defaultValue">The value to give when the key is missing</param>
        public T Get<T>(string key, T defaultValue)
        {
            for (int i = 0; i < entries.Count; i++)
            {
                if (entries[i].key == key)
                {
                    if (typeof(T) == typeof(int))
                    {
                        return (T)(object)(int)Convert.ToSingle(entries[i].value, CultureInfo.InvariantCulture);
                    }
                    return (T)Convert.ChangeType(entries[i].value, typeof(T), CultureInfo.InvariantCulture);
                }
            }

            return defaultValue;
        }
    }
}
