/*
 * Rotates the animator's transform to Euler angles built from an angle about an axis, optionally
 * added to the current angles and rounded to a snap step, then tweens there with DORotate.
 */
namespace Zenrovan.Animations {
  using DG.Tweening;
  using UnityEngine;

  /// <summary>
  /// DotweenAnimation for rotating an object
  /// </summary>
  [CreateAssetMenu(menuName = "Scriptable Object/Dotween/Rotation")]
  public class DotweenRotation : DotweenAnimation {

    #region Private Variables
    [Tooltip("The degrees that we want to rotate")]
    [SerializeField]
    private float degrees = 0;

    [SerializeField]
    [Tooltip("The angles that we want to snap the roation to")]
    private float snapAngle = 0;

    [Tooltip("The axis that we want to rotate around")]
    [SerializeField]
    private Vector3 axis;

    [Tooltip("The rotate mode to use")]
    [SerializeField]
    private RotateMode mode = RotateMode.Fast;
    #endregion

    #region Public Methods
    public override void StartAnimation(DotweenAnimator animator, TweenCallback onComplete) {
      Transform transform = animator.transform;
      // eulerAngles come back in the 0 to 360 range, so 370 degrees about y becomes (0,10,0).
      Vector3 toRotation = Quaternion.AngleAxis(degrees, axis).eulerAngles;

      toRotation = additive ? (transform.eulerAngles + toRotation) : toRotation;

      // A snapAngle of zero means no snapping; e.g. snapAngle 90 turns (0,100,0) into (0,90,0),
      // because 100/90 rounds to 1.
      if (snapAngle != 0) {
        toRotation = new Vector3(
          Mathf.Round(toRotation.x / snapAngle) * snapAngle,
          Mathf.Round(toRotation.y / snapAngle) * snapAngle,
          Mathf.Round(toRotation.z / snapAngle) * snapAngle);
      }

      transform.DORotate(toRotation, duration, mode).OnComplete(onComplete);
    }
    #endregion
  }
}
