/*
 * Base behaviour that stores the transform in Awake and keeps a per-type component cache, filled
 * ahead of time by Cache or on first use by GetCachedComponent.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Zenrovan
{
    public abstract class CacheBehaviour : MonoBehaviour
    {
        private Dictionary<Type, Component> cache = new Dictionary<Type, Component>();

        public Transform CachedTransform { get; private set; }

        protected virtual void Awake()
        {
            CachedTransform = transform;
        }

        public void Cache<T>()
        {
            if (!cache.ContainsKey(typeof(T)))
            {
                cache.Add(typeof(T), GetComponent(typeof(T)));
            }
            else
            {
                // An entry already cached is kept, and this warning is logged instead of replacing
                // it.
                Debug.LogWarning(name + " is already caching an object of type " + typeof(T).Name);
            }
        }
        public T GetCachedComponent<T>() where T : Component
        {
			Component output;
            if (!cache.TryGetValue(typeof(T), out output))
			{
				output = GetComponent<T>();
				// The lookup result is stored even when no component was found, so later calls
				// return it without searching again.
				cache.Add(typeof(T), output);
			}
			return output as T;
        }
    }
}
