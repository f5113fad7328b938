/*
 * Adds a debug flag and an isDestroying flag set in OnDestroy, which overrides must call as base.
 */
namespace Zenrovan {
  using UnityEngine;

  public class BaseMonoBehaviour : MonoBehaviour {

    [Tooltip("If we should debug this component")]
    [SerializeField]
    protected bool debug;

    protected bool isDestroying = false;

    protected virtual void OnDestroy() {
      isDestroying = true;
    }
  }
}
