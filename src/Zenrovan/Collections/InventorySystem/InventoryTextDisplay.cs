using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Zenrovan.Collections.InventorySystem {
  /// <summary>
  /// A GUI element that will display various information about an inventory
  /// </summary>
  [RequireComponent(typeof(Text))]
  public class InventoryTextDisplay : InventoryComponent {
    private enum DisplayType {
      NAME,
      DESCRIPTION,
      COUNT,
    }

    [Tooltip("The information to display on this gameobject"), SerializeField]
    DisplayType displayType;

    Text text;

    private void Awake() {
      text = GetComponent<Text>();

      if (displayType == DisplayType.COUNT) {
        Initialize(inventory, key);
      }
    }
    
    public override void InventoryUpdated() {
      switch(displayType) {
        case DisplayType.NAME:
          DisplayName();
          break;
        case DisplayType.DESCRIPTION:
          DisplayDescription();
          break;
        case DisplayType.COUNT:
          DisplayCount();
          break;
      }
    }

    /// <summary>
    /// Display the name of this inventory
    /// </summary>
    void DisplayName() {
      text.text = key.name;
    }

    /// <summary>
    /// Display the description of this inventory
    /// </summary>
    void DisplayDescription() {
      if (key is Entity) {
        text.text = ((Entity)key).description;
      }
      else {
        Debug.LogError("Can't display description for " + key.name + " as it is not of type entity");
      }
    }

    /// <summary>
    /// Display the count for this inventory
    /// </summary>
    void DisplayCount() {
      text.text = inventory.GetCount(key).ToString();
    }
  }
}
