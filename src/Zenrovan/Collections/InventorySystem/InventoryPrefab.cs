/*
 * On each inventory change, gives every IPrefabReferencer below this object, inactive ones
 * included, the prefab of a PrefabConnection key; other keys are ignored.
 */
namespace Zenrovan.Collections.InventorySystem {
  public class InventoryPrefab : InventoryComponent {
    public override void InventoryUpdated() {
      if (key is PrefabConnection) {
        IPrefabReferencer[] prefabTargeters = GetComponentsInChildren<IPrefabReferencer>(true);
        for (int i = 0; i < prefabTargeters.Length; i++) {
          prefabTargeters[i].Prefab = ((PrefabConnection)key).Prefab;
        }
      }
    }
  }
}
