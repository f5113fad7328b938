/*
 * Keeps UI display objects in step with an inventory. On each state change there is at most one
 * display per item, capped at the number of placeholders. Displays are reused by index, created
 * under the matching placeholder when missing, and destroyed when there are more displays than
 * items. Each display's InventoryComponents are then pointed at that item's key. Finally the
 * displays are linked into a vertical navigation loop. Clearing the inventory destroys every
 * display. Both handlers are subscribed in Awake and removed in OnDestroy, so the inventory must
 * be assigned before Awake.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Zenrovan.Collections.InventorySystem
{
    public class SamsaraInventoryDisplayBuilder : MonoBehaviour
    {
        [Tooltip("The inventory to display items for")]
        [SerializeField]
        private Inventory inventory;
        [Tooltip("The prefab for the display objects")]
        [SerializeField]
        private GameObject displayPrefab;
        [SerializeField]
        private List<GameObject> placeholders;
        [SerializeField]
        private GameObject[] dynamicObjects;

        private List<GameObject> displays = new List<GameObject>();

        private void Awake()
        {
            inventory.onStateChanged += UpdateDisplays;
            inventory.onClear += ClearDisplays;
        }

        private void OnDestroy()
        {
            inventory.onStateChanged -= UpdateDisplays;
            inventory.onClear -= ClearDisplays;
        }

        /// <summary>
        /// Destroy is deferred to the end of the frame, but the list is emptied at once.
        /// </summary>
        private void ClearDisplays()
        {
            foreach (GameObject display in displays)
            {
                Destroy(display);
            }
            displays.Clear();
        }

        private void UpdateDisplays()
        {
            //Remove remaining displays
            if (inventory.Items.Count < displays.Count)
            {
                // For example, 5 displays and 3 items destroy indices 3 and 4, then RemoveRange(3,
                // 2) drops them.
                for (int i = inventory.Items.Count; i < displays.Count; i++)
                {
                    Destroy(displays[i]);
                }
                displays.RemoveRange(inventory.Items.Count, displays.Count - inventory.Items.Count);
            }

            //Process and/or add new displays that didn't exist already
            for (int i = 0; i < inventory.Items.Count; i++)
            {
                if (i >= placeholders.Count)
                {
                    // For example, with 4 placeholders and 6 items, only the first 4 items get
                    // displays.
                    break; //ignore extra items
                }

                //Instantiate if we don't already have an object
                GameObject display;
                if (i >= displays.Count)
                {
                    // Passing false keeps the prefab's local layout under the placeholder. Scale
                    // is then forced to 1.
                    display = Instantiate(displayPrefab, placeholders[i].transform, false);
                    display.GetComponent<RectTransform>().localScale = Vector3.one;
                    displays.Add(display);
                }
                else
                {
                    display = displays[i];
                }

                //Initialize child objects
                InventoryComponent[] components = display.GetComponentsInChildren<InventoryComponent>(true);
                foreach (InventoryComponent t in components)
                {
                    t.Initialize(inventory, inventory.Items[i].Key);
                }
            }

            //Now update the navigation
            for (int i = 0; i < displays.Count; i++)
            {
                // Each display root needs a Selectable, or reading its navigation throws
                // NullReferenceException.
                Selectable currentPrefabSelectable = displays[i].GetComponent<Selectable>();
                UnityEngine.UI.Navigation currentPrefabNavigation = currentPrefabSelectable.navigation;

                // Up and down wrap around. With 3 displays, index 0 goes up to 2 and index 2 goes
                // down to 0. A single display points to itself both ways.
                if (i == 0)
                {
                    //select the last inventory object
                    currentPrefabNavigation.selectOnUp = displays[displays.Count - 1].GetComponent<Selectable>();
                }
                else
                {
                    //select the inverntory object above it in sequence
                    currentPrefabNavigation.selectOnUp = displays[i - 1].GetComponent<Selectable>();
                }

                if (i == displays.Count - 1)
                {
                    //select the first inventory object
                    currentPrefabNavigation.selectOnDown = displays[0].GetComponent<Selectable>();
                }
                else
                {
                    //select the inverntory object below it in sequence
                    currentPrefabNavigation.selectOnDown = displays[i + 1].GetComponent<Selectable>();
                }
                // Navigation is a struct, so the edited copy must be assigned back for the change
                // to take effect.
                currentPrefabSelectable.navigation = currentPrefabNavigation;
            }
        }
    }
}
