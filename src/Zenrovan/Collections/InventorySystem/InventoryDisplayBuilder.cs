/*
 * Keeps one instance of a display prefab per distinct inventory entry under this transform and
 * rebuilds on each state change: surplus instances are destroyed, missing ones are instantiated,
 * and every InventoryComponent inside each instance is rebound to the key of the entry at the same
 * index.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenrovan.Collections.InventorySystem {
  /// <summary>
  /// A class that builds visuals for each member of the inventory (ie. if you have 3 items in your inventory this will build 3 visuals)
  /// </summary>
  public class InventoryDisplayBuilder : MonoBehaviour {
    [Tooltip("The inventory to display items for"), SerializeField]
    Inventory inventory;
    [SerializeField, Tooltip("The prefab for the display objects")]
    GameObject displayPrefab;

    List<GameObject> displays = new List<GameObject>();

    private void Awake() {
      inventory.onStateChanged += UpdateDisplays;
    }

    private void OnDestroy() {
      inventory.onStateChanged -= UpdateDisplays;
    }

    void UpdateDisplays() {
      // Example: with 5 displays and 3 entries, indices 3 and 4 are destroyed and RemoveRange(3,
      // 2) drops them from the list.
      if (inventory.Items.Count < displays.Count) {
        for (int i = inventory.Items.Count; i < displays.Count; i++) {
          Destroy(displays[i]);
        }
        displays.RemoveRange(inventory.Items.Count, displays.Count - inventory.Items.Count);
      }

      GameObject display;
      for (int i = 0; i < inventory.Items.Count; i++) {
        if (i >= displays.Count) {
          display = Instantiate(displayPrefab, transform);
          display.GetComponent<RectTransform>().localScale = Vector3.one;
          displays.Add(display);
        }
        else {
          display = displays[i];
        }

        // Inactive children are included; Initialize unsubscribes each component's earlier
        // binding, so reused displays gain no duplicate handlers.
        InventoryComponent[] inventories = display.GetComponentsInChildren<InventoryComponent>(true);
        for (int j = 0; j < inventories.Length; j++) {
          inventories[j].Initialize(inventory, inventory.Items[i].Key);
        }
      }
    }
  }
}
