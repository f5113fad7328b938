/*
 * Moves the animator's transform in world space with DOMove, either to movement itself or, when
 * additive, to the current position plus movement, using the chosen ease and calling back on
 * completion.
 */
namespace Zenrovan.Animations {
  using DG.Tweening;
  using UnityEngine;

  /// <summary>
  /// Dotween animation for moving an object
  /// </summary>
  [CreateAssetMenu(menuName = "Scriptable Object/Dotween/Movement")]
  public class DotweenMovement : DotweenAnimation {

    #region Private Variables
    [Tooltip("The axis that we want to rotate around")]
    [SerializeField]
    private Vector3 movement = Vector3.zero;

    [Tooltip("If the movement is snapping")]
    [SerializeField]
    private bool snapping = false;

    [SerializeField]
    private Ease easeType;
    #endregion

    #region Public Methods
    public override void StartAnimation(DotweenAnimator animator, TweenCallback onComplete) {
      Transform transform = animator.transform;
      // E.g. position (1,0,0) with movement (0,2,0) targets (1,2,0) when additive and (0,2,0)
      // otherwise.
      Vector3 toMove = additive ? (transform.position + movement) : movement;
      transform.DOMove(toMove, duration, snapping).OnComplete(onComplete).SetEase(easeType);
    }
    #endregion
  }
}
