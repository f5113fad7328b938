/*
 * Base of the game's one-per-run managers. The first instance to wake registers itself; a later
 * duplicate (e.g. from a reloaded scene) destroys its own GameObject and leaves the live one in
 * place. Instance falls back to a search of the loaded objects, then, for types marked with
 * AutoCreatedSingletonAttribute, to a new GameObject. While the application quits it gives null.
 */
using UnityEngine;

namespace Zenrovan
{
    /// <summary>
    /// A component of which only one instance is live at a time, reached through <see cref="Instance"/>
    /// </summary>
    public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        private static bool applicationIsQuitting = false;

        /// <summary>
        /// The live instance, else one found in the loaded objects, else a new one for auto created
        /// types, else null. Always null once the application is quitting.
        /// </summary>
        public static T Instance
        {
            get
            {
                if (applicationIsQuitting)
                {
                    return null;
                }

                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                }

                if (instance == null && typeof(T).IsDefined(typeof(AutoCreatedSingletonAttribute), false))
                {
                    // Awake registers the new component and keeps its object across scene loads.
                    new GameObject(typeof(T).Name).AddComponent<T>();
                }

                return instance;
            }
        }

        /// <summary>
        /// Registers this as the instance, or destroys this object if another instance is live
        /// </summary>
        protected virtual void Awake()
        {
            if (instance == null)
            {
                instance = this as T;
            }
            else if (instance != this)
            {
                Destroy(gameObject);
                return;
            }

            if (typeof(T).IsDefined(typeof(AutoCreatedSingletonAttribute), false))
            {
                DontDestroyOnLoad(gameObject);
            }
        }

        private void OnApplicationQuit()
        {
            applicationIsQuitting = true;
        }
    }
}
