using UnityEngine;

namespace Zenrovan
{
    /// <summary>
    /// Destroys its object when told to, e.g. from an animation event
    /// </summary>
    public class Destroy : MonoBehaviour
    {
        public void DestroyGameObject()
        {
            Destroy(gameObject);
        }
    }
}
