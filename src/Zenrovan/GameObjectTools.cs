/*
 * Exposes three GameObject operations as instance methods on a menu-creatable ScriptableObject
 * asset, so any holder of the asset can apply them to an object passed in.
 */
using UnityEngine;

namespace Zenrovan
{
    /// <summary>
    /// Used for tools regarding gameobject control
    /// </summary>
    [CreateAssetMenu(menuName = "Scriptable Object/GameObject Tools")]
    public class GameObjectTools : ScriptableObject
    {
        #region Methods
        /// <summary>
        /// Marks an object as donotdestroyonload
        /// </summary>
        /// <param name="target"></param>
        public void SetAsDontDestroyOnLoad(GameObject target)
        {
            DontDestroyOnLoad(target);
        }

        /// <summary>
        /// Destroys the target object
        /// </summary>
        /// <param name="target"></param>
        public void DestroyObject(GameObject target)
        {
            Destroy(target);
        }

        /// <summary>
        /// Disables the root of the target
        /// </summary>
        /// <param name="component"></param>
        public void DisableRoot(Component component)
        {
            // This deactivates the whole hierarchy the component belongs to, from its root down,
            // not just the component's own object.
            component.transform.root.gameObject.SetActive(false);
        }
        #endregion
    }
}
