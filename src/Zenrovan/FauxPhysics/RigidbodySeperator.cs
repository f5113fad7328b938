/*
 * Turns chosen objects into independent physics objects by adding a BoxCollider and a Rigidbody to
 * each, either for the whole configured list via Seperate or for one object via SeperateObject.
 */
using UnityEngine;

namespace Zenrovan.FauxPhysics
{
    public class RigidbodySeperator : MonoBehaviour 
    {
        [Tooltip("The objects to seperate")]
        [SerializeField] private GameObject[] seperationObjects;

        public void Seperate()
        {
            for (int i = 0; i < seperationObjects.Length; i++)
                SeperateObject(seperationObjects[i]);
        }

        public void SeperateObject(GameObject obj)
        {
            obj.AddComponent<BoxCollider>();
            obj.AddComponent<Rigidbody>();
        }
    }
}
