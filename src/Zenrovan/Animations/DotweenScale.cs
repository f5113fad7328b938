/*
 * Tweens the animator's local scale with DOScale, either to the scale vector or, when additive, to
 * the current local scale plus it.
 */
namespace Zenrovan.Animations {
  using DG.Tweening;
  using UnityEngine;

  /// <summary>
  /// Animation class for performing Dotween scale animations
  /// </summary>
  [CreateAssetMenu(menuName = "Scriptable Object/Dotween/Scale")]
  public class DotweenScale : DotweenAnimation {

    #region Private Variables
    [Tooltip("The axis that we want to rotate around")]
    [SerializeField]
    private Vector3 scale = Vector3.zero;

    [Tooltip("If the movement is snapping")]
    [SerializeField]
    private bool snapping = false;
    #endregion

    #region Public Methods
    public override void StartAnimation(DotweenAnimator animator, TweenCallback onComplete) {
      Transform transform = animator.transform;
      // E.g. local scale (1,1,1) plus (0.5,0.5,0.5) gives (1.5,1.5,1.5); non-additive with the
      // default zero vector shrinks the object to nothing.
      Vector3 toScale = additive ? (transform.localScale + scale) : scale;
      transform.DOScale(toScale, duration).OnComplete(onComplete);
    }
    #endregion
  }
}
