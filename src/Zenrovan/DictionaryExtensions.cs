using System.Collections.Generic;

namespace Zenrovan
{
    public static class DictionaryExtensions
    {
        /// <summary>
        /// A new dictionary that maps each key to the value at the same index
        /// </summary>
        /// <param name="dictionary">The dictionary being initialized, may be null</param>
        /// <param name="keys">The keys</param>
        /// <param name="values">The values, one per key</param>
        public static Dictionary<K, V> Initialize<K, V>(this Dictionary<K, V> dictionary, K[] keys, V[] values)
        {
            dictionary = new Dictionary<K, V>();
            for (int i = 0; i < keys.Length; i++)
            {
                dictionary.Add(keys[i], values[i]);
            }
            return dictionary;
        }

        /// <summary>
        /// A new dictionary that groups each value under the key at the same index; null keys are skipped
        /// </summary>
        /// <param name="dictionary">The dictionary being initialized, may be null</param>
        /// <param name="keys">The keys</param>
        /// <param name="values">The values, one per key</param>
        public static Dictionary<K, List<V>> Initialize<K, V>(this Dictionary<K, List<V>> dictionary, K[] keys, V[] values)
        {
            dictionary = new Dictionary<K, List<V>>();
            for (int i = 0; i < keys.Length; i++)
            {
                if (keys[i] == null)
                {
                    continue;
                }

                List<V> list;
                if (!dictionary.TryGetValue(keys[i], out list))
                {
                    list = new List<V>();
                    dictionary.Add(keys[i], list);
                }
                list.Add(values[i]);
            }
            return dictionary;
        }
    }
}
