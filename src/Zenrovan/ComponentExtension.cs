/*
 * Base MonoBehaviour that gives subclasses public methods to destroy an object and to toggle their
 * own game object.
 */
using UnityEngine;

namespace Zenrovan
{
    public abstract class ComponentExtension : MonoBehaviour
    {
        public void DestroyNow(Object obj)
        {
            Destroy(obj);
        }

        public void ToggleGameObjectActive()
        {
            gameObject.SetActive(!gameObject.activeSelf);
        }
    }
}
