/*
 * Sets an Image's sprite from the bound key, choosing the Entity's icon or its image by the
 * inspector's display type; a key that is not an Entity logs an error and leaves the sprite as it
 * was.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zenrovan.Collections.InventorySystem {
  [RequireComponent(typeof(Image))]
  public class InventoryImageDisplay : InventoryComponent {
    private enum DisplayType {
      ICON,
      IMAGE
    }

    [Tooltip("The type of image that we want to display")]
    [SerializeField]
    private DisplayType displayType;

    Image image;

    /// <summary>
    /// The Image is cached here, so InventoryUpdated relies on Awake having run before the first
    /// Initialize.
    /// </summary>
    private void Awake() {
      image = GetComponent<Image>();
    }

    public override void InventoryUpdated() {
      switch(displayType) {
        case DisplayType.ICON:
          DisplayIcon();
          break;
        case DisplayType.IMAGE:
          DisplayImage();
          break;
      }
    }

    void DisplayIcon() {
      if (key is Entity) {
        image.sprite = ((Entity)key).icon;
      } else {
        Debug.LogError("Can't display description for " + key.name + " as it is not of type entity");
      }
    }

    void DisplayImage() {
      if (key is Entity) {
        image.sprite = ((Entity)key).image;
      }
      else {
        Debug.LogError("Can't display description for " + key.name + " as it is not of type entity");
      }
    }
  }
}
