/*
 * Mirrors the bound key's count in a Slider's value, which the Slider clamps to its own min and
 * max.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zenrovan.Collections.InventorySystem {
  [RequireComponent(typeof(Slider))]
  public class InventorySlider : InventoryComponent {
    Slider display;

    private void Awake() {
      display = GetComponent<Slider>();
    }

    public override void InventoryUpdated() {
      display.value = inventory.GetCount(key);
    }
  }
}
