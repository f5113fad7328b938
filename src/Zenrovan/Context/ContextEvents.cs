using UnityEngine;
using UnityEngine.Events;

namespace Zenrovan.Context {
	/// <summary>
	/// A class to invoke methods based on context updates, think of whenever you are selecting something and the context changes, it then becomes selected
	/// </summary>
	public class ContextEvents : MonoBehaviour {
		[SerializeField, Tooltip("The context manager for this object")]
		ContextManager contextManager;
		[Tooltip("The related entity type that we are interested in being in context"), SerializeField]
		Object contextObject;
		[Tooltip("If debug mode should be enabled"), SerializeField]
		bool debug;

		[SerializeField, Tooltip("Methods to invoke when the entity is selected")]
		UnityEvent onSelected;
		[Tooltip("Methods to invoke when the entity is deselected"), SerializeField]
		UnityEvent onDeselected;

		public bool InContext { get; private set; }
    public Object ContextObject { get { return contextObject; } }

    private void Awake() {
      contextManager.OnContextChanged += CheckContext;
    }

    private void OnDestroy() {
      contextManager.OnContextChanged -= CheckContext;
    }

    /// <summary>
    /// Run the check context method
    /// </summary>
    public void CheckContext() {
      if (!InContext && contextManager.IsInContext(ContextObject)) {
        InContext = true;
        onSelected.Invoke();
        if (debug) {
          print(gameObject.name + " selected and is in context");
        }
      }
      else if (InContext && !contextManager.IsInContext(ContextObject)) {
        InContext = false;
        onDeselected.Invoke();
      }
    }
  }
}
