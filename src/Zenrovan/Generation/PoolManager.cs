/*
 * Finds the pool of a prefab (one the scene holds, or one made on first use) and spawns from it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenrovan.Generation
{
    /// <summary>
    /// Gives access to the pool of each poolable prefab
    /// </summary>
    public static class PoolManager
    {
        private static Dictionary<Poolable, Pool> pools = new Dictionary<Poolable, Pool>();

        /// <summary>
        /// Spawns an active copy of the prefab from its pool
        /// </summary>
        public static Poolable Spawn(Poolable prefab, Vector3 position, Quaternion rotation)
        {
            return GetPool(prefab).Spawn(position, rotation, true);
        }

        /// <summary>
        /// The pool of the prefab, made if there is none
        /// </summary>
        public static Pool GetPool(Poolable prefab)
        {
            Pool pool;
            if (pools.TryGetValue(prefab, out pool) && pool)
            {
                return pool;
            }

            pool = System.Array.Find(Object.FindObjectsOfType<Pool>(), found => found.poolablePrefab == prefab);
            if (!pool)
            {
                pool = new GameObject("Pool " + prefab.name).AddComponent<Pool>();
                pool.poolablePrefab = prefab;
            }

            pools[prefab] = pool;
            return pool;
        }
    }
}
