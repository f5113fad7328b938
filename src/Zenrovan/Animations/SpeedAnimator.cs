/*
 * Copies a RigidbodyExtension's Speed into a float Animator parameter every frame, looking up the
 * parameter hash once in Awake.
 */
namespace Zenrovan.Animations {
  using UnityEngine;

  /// <summary>
  /// Animator component that animates based off of all objects with the rigidbody extension
  /// </summary>
  public class SpeedAnimator : MonoBehaviour {

    #region Private Variables
    [Tooltip("If we should auto target the player")]
    [SerializeField]
    private bool autoTargetPlayer = true;

    [Tooltip("Rigidbody extension with speed information")]
    [SerializeField]
    private RigidbodyExtension rigidbodyExtension;

    [Tooltip("Key in the animator to set the speed value")]
    [SerializeField]
    private string speedKey = "Speed";

    private Animator animator;
    private int speedHash;
    #endregion

    #region Unity Methods
    private void Awake() {
      animator = GetComponent<Animator>();
      speedHash = Animator.StringToHash(speedKey);

      // When enabled, this replaces any reference set in the inspector with the one on the object
      // tagged Player, so that object must exist and carry the component by Awake.
      if (autoTargetPlayer) {
        rigidbodyExtension = GameObject.FindGameObjectWithTag("Player").GetComponent<RigidbodyExtension>();
      }
    }

    private void Update() {
      animator.SetFloat(speedHash, rigidbodyExtension.Speed);
    }
    #endregion
  }
}
