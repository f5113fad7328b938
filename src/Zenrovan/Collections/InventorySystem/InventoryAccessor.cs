/*
 * Binds UnityEvents to one key of an inventory: each inventory change invokes onInventoryUpdated,
 * and the inventory's populated and emptied events are filtered to this key before their
 * UnityEvents fire. AddItem and RemoveItem change the count by one, and CheckItem re-fires the
 * emptied event when the count is zero.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Zenrovan.Collections.InventorySystem {
  public class InventoryAccessor : InventoryComponent {
    [Header("Events"), SerializeField, Tooltip("Events to invoke when the inventory updates")]
    public UnityEvent onInventoryUpdated;
    [SerializeField, Tooltip("Events to invoke when the count for this key becomes greater than zero")]
    public UnityEvent onInventoryPopulated;
    [Tooltip("Events to invoke when the count for this key reaches zero"), SerializeField]
    public UnityEvent onInventoryEmptied;
    [Tooltip("If we should update IPrefabTargeters with key prefabs"), SerializeField]
    bool updateTargets = true;

    protected override void OnDestroy() {
      base.OnDestroy();

      if (inventory != null) {
        inventory.onPopulated -= InventoryPopulated;
        inventory.onEmptied -= InventoryEmptied;
      }
    }

    /// <summary>
    /// Detaches the populated and emptied handlers from the previous inventory first, so a rebound
    /// accessor never hears both; the base call runs InventoryUpdated once before these handlers
    /// are attached.
    /// </summary>
    public override void Initialize(Inventory inventory, Key key) {
      if (this.inventory != null) {
        this.inventory.onPopulated -= InventoryPopulated;
        this.inventory.onEmptied -= InventoryEmptied;
      }

      base.Initialize(inventory, key);
      inventory.onPopulated += InventoryPopulated;
      inventory.onEmptied += InventoryEmptied;
		}

    public override void InventoryUpdated() {
      onInventoryUpdated.Invoke();

      // Targets refresh only at a count of exactly one: adding the first item (0 to 1) or removing
      // from 2 to 1 triggers it, while 1 to 2 does not.
      if (inventory.GetCount(key) == 1 && updateTargets) {
        UpdateTargets();
      }
    }

    /// <summary>
    /// Check the inventory for this key, if there are no items this key remaining, invoke the emptied event
    /// </summary>
    public void CheckItem() {
      if (inventory.GetCount(key) == 0) {
        onInventoryEmptied.Invoke();
      }
    }

    /// <summary>
    /// Given a key, add it to the inventory
    /// </summary>
    public void AddItem() {
      inventory.AddItem(key);
    }

    /// <summary>
    /// Given a key, remove one from the inventory
    /// </summary>
    public void RemoveItem() {
      inventory.RemoveItem(key);
    }

    void UpdateTargets() {
      if (key is PrefabConnection) {
        IPrefabReferencer[] prefabTargeters = GetComponentsInChildren<IPrefabReferencer>(true);
        for (int i = 0; i < prefabTargeters.Length; i++) {
          prefabTargeters[i].Prefab = ((PrefabConnection)key).Prefab;
        }
      }
    }

    /// <summary>
    /// The inventory raises this for every key, so only a match with this component's key reaches
    /// the UnityEvent.
    /// </summary>
    void InventoryPopulated(Key key) {
      if (this.key == key) {
        onInventoryPopulated.Invoke();
      }
    }

    void InventoryEmptied(Key key) {
      if (this.key == key) {
        onInventoryEmptied.Invoke();
      }
    }
  }
}
