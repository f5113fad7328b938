/*
 * A shared asset that identifies something (an event, an entity, an item) by an int ID. The ID is
 * the serialized id when one is set, else an FNV-1a hash of the asset's name, so it is the same on
 * every run and can be used in saved data. Every key adds itself to a list when constructed, and the
 * keys dictionary is filled from that list, by ID, each time it is read, so a name or id set after
 * construction is picked up. Nothing is done in Awake, OnEnable or OnDisable, because subclasses
 * declare their own private ones.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenrovan
{
    /// <summary>
    /// An asset that other objects can be associated with, known by a stable ID
    /// </summary>
    [CreateAssetMenu(menuName = "Scriptable Object/Key")]
    public class Key : ScriptableObject
    {
        #region Static

        private const uint FNV_OFFSET_BASIS = 2166136261;
        private const uint FNV_PRIME = 16777619;

        /// <summary>
        /// Every key constructed, destroyed ones are dropped when the keys dictionary is read
        /// </summary>
        private static List<Key> allKeys = new List<Key>();

        private static Dictionary<int, Key> registeredKeys = new Dictionary<int, Key>();

        /// <summary>
        /// All live keys by ID
        /// </summary>
        public static Dictionary<int, Key> keys
        {
            get
            {
                allKeys.RemoveAll(key => key == null);

                registeredKeys.Clear();
                for (int i = 0; i < allKeys.Count; i++)
                {
                    registeredKeys[allKeys[i].ID] = allKeys[i];
                }

                return registeredKeys;
            }
        }

        /// <summary>
        /// Gets the key with the given ID, or null if there is none
        /// </summary>
        /// <param name="id">The ID of the key</param>
        public static Key GetKey(int id)
        {
            Key key;
            keys.TryGetValue(id, out key);
            return key;
        }

        #endregion

        #region Fields

        [Tooltip("If we should debug this key")]
        [SerializeField]
        protected bool debug;

        [Tooltip("The ID of this key, 0 to use a hash of the asset name")]
        [SerializeField]
        private int id;

        #endregion

        /// <summary>
        /// The serialized id, or when that is 0 a hash of the name
        /// </summary>
        public int ID
        {
            get
            {
                if (id != 0)
                {
                    return id;
                }

                uint hash = FNV_OFFSET_BASIS;
                for (int i = 0; i < name.Length; i++)
                {
                    hash ^= name[i];
                    hash *= FNV_PRIME;
                }
                return (int)hash;
            }
        }

        public Key()
        {
            allKeys.Add(this);
        }
    }
}
