/*
 * Base for components that show or act on one key of one inventory; subclasses implement
 * InventoryUpdated, which runs on every inventory state change once Initialize has bound the pair.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Zenrovan.Collections.InventorySystem {
  public abstract class InventoryComponent : MonoBehaviour {
    [Tooltip("If we should initialize in the awake method"), SerializeField]
    bool initializeOnAwake;
    [Tooltip("Inventory to display information for"), SerializeField]
    protected Inventory inventory;
    [Tooltip("The item from the inventory we are displaying information for"), SerializeField]
    protected Key key;

    protected virtual void Start() {
      if (initializeOnAwake) {
        Initialize(inventory, key);
      }
    }

    /// <summary>
    /// Remove the callbacks
    /// </summary>
    protected virtual void OnDestroy() {
      if (inventory != null) {
        inventory.onStateChanged -= InventoryUpdated;
      }
    }

    /// <summary>
    /// Called when the inventory is updated
    /// </summary>
    public abstract void InventoryUpdated();
    /// <summary>
    /// Initialize
    /// </summary>
    public virtual void Initialize(Inventory inventory, Key key) {
      // Unsubscribing first keeps repeated calls, such as a display builder reusing this object,
      // from stacking handlers; the InventoryUpdated call at the end brings the view up to date
      // without waiting for a change.
      if (this.inventory != null) {
        this.inventory.onStateChanged -= InventoryUpdated;
      }

      this.inventory = inventory;
      this.key = key;

      inventory.onStateChanged += InventoryUpdated;

      InventoryUpdated();
		}
	}
}
