/*
 * Moves the animator's transform with DOMove to the position of an object found by tag, plus a
 * fixed offset.
 */
namespace Zenrovan.Animations {
  using DG.Tweening;
  using UnityEngine;

  /// <summary>
  /// Animation class for moving an object to a specific tag
  /// </summary>
  [CreateAssetMenu(menuName = "Scriptable Object/Dotween/TagMovement")]
  public class DotweenTagMovement : DotweenAnimation {

    #region Private Variables
    [Tooltip("The tag on the object we want to move to")]
    [SerializeField]
    private string tag;

    [Tooltip("The offset from the tagged object position")]
    [SerializeField]
    private Vector3 offset = Vector3.zero;

    [Tooltip("If the movement is snapping")]
    [SerializeField]
    private bool snapping = false;
    #endregion

    #region Public Methods
    public override void StartAnimation(DotweenAnimator animator, TweenCallback onComplete) {
      Transform transform = animator.transform;
      // The target is read once when the animation starts, so a tagged object that moves
      // afterwards is not followed; the first object Unity finds with that tag is used.
      Vector3 toMove = GameObject.FindGameObjectWithTag(tag).transform.position + offset;
      transform.DOMove(toMove, duration, snapping).OnComplete(onComplete);
    }
    #endregion
  }
}
