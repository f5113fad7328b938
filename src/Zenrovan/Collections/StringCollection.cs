/*
 * Picks a random string from a fixed array and, through Apply, uses it to rename a GameObject; the
 * System.Random overload gives repeatable picks.
 */
using UnityEngine;

namespace Zenrovan.Collections {
  public class StringCollection : ScriptableObject, IAssetCollection {
    [Tooltip("All of the strings in this collection"), SerializeField]
    string[] strings;
    
    public int Count { get { return strings.Length; } }

    public void Apply(GameObject obj) {
			obj.name = (string)GetRandom();
		}

    public object GetRandom() {
      return strings[Random.Range(0, strings.Length)];
    }

    public object GetRandom(System.Random random) {
      return strings[random.Next(0, strings.Length)];
    }
  }
}
