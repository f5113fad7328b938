/*
 * Picks random prefabs from a fixed array, with Unity's shared generator or a supplied
 * System.Random for repeatable picks, and Apply assigns one to the first IPrefabReferencer under a
 * GameObject.
 */
using UnityEngine;

namespace Zenrovan.Collections {
  [CreateAssetMenu(menuName = "Scriptable Object/Collection/Prefab Collection")]
  public class PrefabCollection : ScriptableObject, IAssetCollection {
    [Tooltip("All of the prefabs to select from"), SerializeField]
    GameObject[] prefabs;

    /// <summary>
    /// The int overload of Range excludes its upper bound, so indices run from 0 to Length - 1.
    /// </summary>
    public GameObject RandomPrefab { get { return prefabs[Random.Range(0, prefabs.Length)]; } }
    public int Count { get { return prefabs.Length; } }

		public void Apply(GameObject obj) {
      IPrefabReferencer referencer = obj.GetComponentInChildren<IPrefabReferencer>(true);
      referencer.Prefab = RandomPrefab;
		}

    public object GetRandom() {
      return RandomPrefab;
    }

    public object GetRandom(System.Random random) {
      return prefabs[random.Next(0, prefabs.Length)];
    }
  }
}
