using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenrovan.Serialization;

namespace Zenrovan.Collections.InventorySystem {
  [CreateAssetMenu(menuName = "Scriptable Object/Inventory")]
  public class Inventory : Key, ISerializationCallbackReceiver {
    public delegate void InventoryStateChanged(Key key);

    [System.Serializable]
    public class InventoryItem {
      [ReadOnly]
      public int id;
      public int max;
      public int count;

      public InventoryItem(Key key, int count, int max = int.MaxValue) {
        id = key.ID;

        if (count > max) {
          count = max;
        }

        this.count = count;
        this.max = max;
      }

      public Key Key { get { return Key.GetKey(id); } }
    }

    [SerializeField, Header("Inventory"), Tooltip("If the state of this inventory should save/load")]
    bool save = true;
    [Tooltip("If we should remove the item when empty")]
    [SerializeField]
    private bool removeItemWhenEmpty;
    [Tooltip("If the state of this inventory should serialize in the editor")]
    [SerializeField]
    bool serialize = true;
    [Tooltip("If we should empty when the object is enabled")]
    [SerializeField]
    bool emptyOnEnable = true;

    [SerializeField]
    protected List<InventoryItem> items = new List<InventoryItem>();
    protected Dictionary<int, InventoryItem> sortedItems = new Dictionary<int, InventoryItem>();

    const string ITEMS_KEY = "Items";

    public int Count {
      get {
        int items = 0;
        foreach (KeyValuePair<int, InventoryItem> item in sortedItems) {
          items += item.Value.count;
        }

        return items;
      }
    }

    public List<InventoryItem> Items {
      get {
        return sortedItems.Values.ToList();
      } 
    }
    
    public event StateChanged onStateChanged;
    public event InventoryStateChanged onPopulated;
    public event InventoryStateChanged onEmptied;
    public event StateChanged onClear;

    private void OnEnable() {
      if (save && PlayerPrefs.HasKey(ITEMS_KEY + ID)) {
        items = (List<InventoryItem>)Serialize.Load(ITEMS_KEY + ID);
        sortedItems = items.ToDictionary(item => item.id);
      }

      if (emptyOnEnable) {
        Empty();
      }
    }

    private void OnDisable() {
      if (save) {
        items = sortedItems.Values.ToList();
        Serialize.Save(ITEMS_KEY + ID, items);
      }
    }

    /// <summary>
    /// Add the key with a default count of 1
    /// </summary>
    /// <param name="key">The key of the item</param>
    public void AddItem(Key key) {
      Add(key, 1);
    }

    /// <summary>
    /// Add the key to the inventory with a given count (NOTE: This will cap at the max amount for the item)
    /// </summary>
    /// <param name="key">The key of the item</param>
    /// <param name="count">The count we want to add</param>
    public void Add(Key key, int count) {
      if (!sortedItems.ContainsKey(key.ID)) {
        if (onPopulated != null) {
          onPopulated(key);
        }

        sortedItems[key.ID] = new InventoryItem(key, count);
      } else {
        InventoryItem item = sortedItems[key.ID];
        if (item.count == 0 && onPopulated != null) {
          onPopulated(key);
        }

        count = Mathf.Clamp(count, 0, item.max - item.count);

        item.count += count;
      }

      if (onStateChanged != null) {
        onStateChanged();
      }
    }

    /// <summary>
    /// Remove a specific amount from the inventory
    /// </summary>
    /// <param name="key">The key of the item to remove</param>
    /// <param name="amount">The amount to remove</param>
    public void Remove(Key key, int amount) {
      int remaining = 0;

      if (sortedItems.ContainsKey(key.ID)) {
        InventoryItem item = sortedItems[key.ID];

        remaining = Mathf.Clamp(item.count - amount, 0, int.MaxValue);
        item.count = remaining;
      } else {
        return;
      }

      if (onStateChanged != null) {
        onStateChanged();
      }

      if (remaining == 0 && onEmptied != null) {
        onEmptied(key);
      }
    }

    /// <summary>
    /// Add all gameobjects with identifiers and add them to the inventory
    /// </summary>
    /// <param name="parent">The transform that has children with prefab connections</param>
    public void AddAllChildren(Transform parent) {
      IIdentity[] prefabTargeters = parent.GetComponentsInChildren<IIdentity>(true);

      for (int i = 0; i < prefabTargeters.Length; i++) {
        AddItem(prefabTargeters[i].Key);
      }
    }

    /// <summary>
    /// Remove one of the key from the inventory
    /// </summary>
    /// <param name="key">The key that we want to remove</param>
    public void RemoveItem(Key key) {
      Remove(key, 1);
    }

    public int GetCount(Key key) {
      if (sortedItems.ContainsKey(key.ID)) {
        return sortedItems[key.ID].count;
      }

      return 0;
    }

    public Key GetEntity(int index) {
      int up = 0;
      foreach (KeyValuePair<int, InventoryItem> item in sortedItems) {
        up += item.Value.count;
        if (up > index) {
          return item.Value.Key;
        }
      }

      return null;
    }

    /// <summary>
    /// Empty the inventory
    /// </summary>
    public void Empty() {
      if (removeItemWhenEmpty) {
        sortedItems.Clear();
      }
      else {
        foreach (KeyValuePair<int, InventoryItem> item in sortedItems) {
          item.Value.count = 0;
        }
      }

      if (onClear != null) {
        onClear();
      }
    }

    public void OnBeforeSerialize() {
      if (serialize) {
        items.Clear();
        foreach (KeyValuePair<int, InventoryItem> item in sortedItems) {
          items.Add(new InventoryItem(item.Value.Key, item.Value.count, item.Value.max));
        }
      }
    }

    public void OnAfterDeserialize() {
      if (serialize) {
        sortedItems.Clear();

        for (int i = 0; i < items.Count; i++) {
          sortedItems.Add(items[i].id, items[i]);
        }
      }
    }
  }
}
