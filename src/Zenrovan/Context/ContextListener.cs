using UnityEngine;

namespace Zenrovan.Context {
  /// <summary>
  /// A class for listening to context changes and applying the updates
  /// </summary>
  public class ContextListener : MonoBehaviour {
    [SerializeField, Tooltip("The context manager for this object")]
    ContextManager contextManager;
    [Tooltip("If debug mode should be enabled"), SerializeField]
    bool debug;

    IContextListener[] listeners;

    private void Awake() {
      contextManager.OnContextChanged += UpdateContext;

      listeners = GetComponents<IContextListener>();
    }

    private void OnDestroy() {
      contextManager.OnContextChanged -= UpdateContext;
    }

    /// <summary>
    /// Update this context listener with the manager's current context
    /// </summary>
    public void UpdateContext() {
      for (int i = 0; i < listeners.Length; i++) {
        listeners[i].ContextChanged(contextManager.Context);
      }

      if (debug) {
        print("Updating context listeners with context" + contextManager.Context);
      }
    }
  }
}
