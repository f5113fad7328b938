/*
 * Asset that links an Entity to its prefab; the static lookup casts the entry stored in Key.keys
 * under the given key back to this type.
 */
using UnityEngine;

namespace Zenrovan
{
	[CreateAssetMenu (menuName = "Scriptable Object/Prefab Connection")]
	public class PrefabConnection : Entity
	{
		[Tooltip("The prefab that represents this object")]
		[SerializeField, Header ("Prefab")]
		private GameObject prefab;

		public GameObject Prefab {
			get { return prefab; }
			set { prefab = value; }
		}

		public static GameObject GetPrefab (int key)
		{
			return ((PrefabConnection)Key.keys [key]).Prefab;
		}
	}
}
