/*
 * Holds the game's current context as either a single object or a List<object>, and raises
 * OnContextChanged after each Set, Add and Clear and after a Remove on a list. Set replaces the
 * context outright, Add turns it into a list, and IsInContext checks membership or identity
 * depending on which form it has. When save is on, the context is cleared and then loaded from
 * PlayerPrefs on enable, and written back on disable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenrovan.Serialization;

namespace Zenrovan.Context {
	/// <summary>
	/// A class that instantiated dynamically to hold information about the current context of this game
	/// Ex: When in a dialogue context, show all the GUI elements related to that context while removing the ones that relate to combat
	/// </summary>
  [CreateAssetMenu(menuName="Scriptable Object/Context Manager")]
	public class ContextManager : ScriptableObject {
		[SerializeField]
		[Tooltip("If we should save the context")]
		private bool save = false;

		private const string PREFS_PREFIX = "StoredContext";

    public object Context { get; private set; }

		public event StateChanged OnContextChanged;

		private void OnEnable() {
			Clear();

			if (save) {
				Load();
			}
		}

		private void OnDisable() {
			if (save) {
				Save();
			}
		}

		public T GetContext<T>() {
			if (Context is T) {
				return (T)Context;
			}

			return default(T);
		}

		public void Add(object newContext) {
			// Only an actual List<object> is appended to; a single value is discarded. Example:
			// Set(a) then Add(b) leaves a list holding just b.
			if (Context == null || Context.GetType() != typeof(List<object>)) {
				List<object> list = new List<object>() {
					newContext
				};

				Context = list;
			}
			else {
				((List<object>)Context).Add(newContext);
			}

			if (OnContextChanged != null) {
				OnContextChanged();
			}
		}

    public void Add(GameObject gameObject) {
      Add((object)gameObject);
    }

    public void Add(Transform transform) {
      Add((object)transform);
    }

    public void Add(Component component) {
      Add((object)component);
    }

    public void Add(UnityEngine.Object obj) {
      Add((object)obj);
    }

    public void Add(string obj) {
      Add((object)obj);
    }

    public void Set(GameObject gameObject) {
      Set((object)gameObject);
    }

    public void Set(Transform transform) {
      Set((object)transform);
    }

    public void Set(Component component) {
      Set((object)component);
    }

    public void Set(UnityEngine.Object obj) {
      Set((object)obj);
    }

    public void Set(object obj) {
      Context = obj;

      if (OnContextChanged != null) {
        OnContextChanged();
      }
    }

    public void Set(string obj) {
      Set((object)obj);
    }

    public void Remove(object obj) {
			if (Context != null && Context.GetType() == typeof(List<object>)) {
				((List<object>)Context).Remove(obj);

				if (OnContextChanged != null) {
					OnContextChanged();
				}
			}
		}

		/// <summary>
		/// A list is emptied in place and stays a list, so later Adds append to it, while a single
		/// value becomes null.
		/// </summary>
		public void Clear() {
			if (Context != null && Context.GetType() == typeof(List<object>)) {
				((List<object>)Context).Clear();
			}
			else {
				Context = null;
			}

			if (OnContextChanged != null) {
				OnContextChanged();
			}
		}

		public bool IsInContext(object obj) {
			if (Context != null && Context.GetType() == typeof(List<object>)) {
				return ((List<object>)Context).Contains(obj);
			}

			// Both sides are typed object, so this compares references; the list branch uses
			// Contains, which calls Equals instead.
			return obj == Context;
		}

		private void Load() {
			// The storage key joins the prefix with the asset's name, so managers sharing a name
			// share stored context.
			if (PlayerPrefs.HasKey(PREFS_PREFIX + name)) {
        Context = Serialize.Load(PREFS_PREFIX + name);
      }
		}

		private void Save() {
			// A null context writes nothing and leaves any earlier stored value; a type not marked
			// serializable throws instead of saving.
			if (Context == null) {
				return;
			}

			if (Context.GetType().IsSerializable) {
				Serialize.Save(PREFS_PREFIX + name, Context);
			}
			else {
				throw new System.Exception("Can not serialize an object of type " + Context.GetType());
			}
		}
	}
}
