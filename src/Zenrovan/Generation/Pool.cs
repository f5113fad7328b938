/*
 * Hands out copies of one poolable prefab. Spawn reuses an inactive, undestroyed copy made before,
 * or instantiates a new one under the pool; a killed copy is deactivated and goes back under the pool.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenrovan.Generation
{
    /// <summary>
    /// A pool of copies of a poolable prefab
    /// </summary>
    public class Pool : MonoBehaviour
    {
        [Tooltip("The prefab this pool makes copies of")]
        public Poolable poolablePrefab;

        [SerializeField, Tooltip("The amount of copies made by WarmUpPool")]
        private int warmUpCount = 5;

        private List<Poolable> instances = new List<Poolable>();

        /// <summary>
        /// A free copy of the prefab, placed at the position and rotation
        /// </summary>
        public Poolable Spawn(Vector3 position, Quaternion rotation, bool setActive)
        {
            instances.RemoveAll(instance => !instance);
            Poolable poolable = instances.Find(instance => !instance.gameObject.activeSelf);

            if (!poolable)
            {
                poolable = Create();
            }

            poolable.transform.SetPositionAndRotation(position, rotation);
            poolable.gameObject.SetActive(setActive);
            return poolable;
        }

        /// <summary>
        /// Makes the copies ahead of use, each caching its component of type T
        /// </summary>
        public void WarmUpPool<T>() where T : Component
        {
            for (int i = 0; i < warmUpCount; i++)
            {
                Create().GetCachedComponent<T>();
            }
        }

        private Poolable Create()
        {
            Poolable poolable = Instantiate(poolablePrefab, transform);
            poolable.gameObject.SetActive(false);
            poolable.Pool = this;
            instances.Add(poolable);
            return poolable;
        }
    }
}
