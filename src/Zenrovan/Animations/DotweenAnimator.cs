/*
 * Plays DotweenAnimation assets on this object's transform and keeps a list of those still
 * running. A new animation starts only if every running one accepts it through its
 * CanStartAnimation check. Each started animation gets a completion callback that takes it back
 * off the list, which frees the lock it held.
 */
namespace Zenrovan.Animations {
  using DG.Tweening;
  using System.Collections.Generic;
  using UnityEngine;

  /// <summary>
  /// Animator that administers Dotween animations.
  /// </summary>
  public class DotweenAnimator : BaseMonoBehaviour {

    #region Private Variables
    //List of animations that are currently playing
    private List<DotweenAnimation> currentAnimations = new List<DotweenAnimation>();
    #endregion

    #region Public Methods
    /// <summary>
    /// Starts playing the given animation if all the current animations in the animator allow it
    /// </summary>
    /// <param name="animation">the animation to play</param>
    public void PlayAnimation(DotweenAnimation animation) {
      if (CanStartAnimation(animation)) {
        animation.StartAnimation(this, () => AnimationFinished(animation));
        // Added after starting; the same asset played twice appears twice in the list, and each
        // completion removes one entry.
        currentAnimations.Add(animation);
      } else {
        if (debug) {
          Debug.Log("Trying to play animation " + animation.name + " but the current animations have a lock on the animator");
        }
      }
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Called when the animation has completed.
    /// Allows new animations to play on this animator.
    /// </summary>
    /// <param name="animation">the animation that has completed</param>
    private void AnimationFinished(DotweenAnimation animation) {
      // Contains is checked first only so that a missing entry can be logged under debug;
      // List.Remove alone would return false without any message.
      if (currentAnimations.Contains(animation)) {
        currentAnimations.Remove(animation);
      } else {
        if (debug) {
          Debug.LogError("Trying to remove animation " + animation.name + " from animator but it does not exist as a current animation");
        }
      }
    }

    /// <summary>
    /// if all the current animations allow for this animation to play.
    /// </summary>
    /// <param name="animation">The animation to try to play</param>
    /// <returns>true if the animations position, rotation, and scale allow this animation to play</returns>
    private bool CanStartAnimation(DotweenAnimation animation) {
      // With no running animations the loop is skipped and anything may start; a single refusal is
      // enough to block.
      for (int i = 0; i < currentAnimations.Count; i++) {
        if (!currentAnimations[i].CanStartAnimation(animation)) {
          return false;
        }
      }

      return true;
    }
    #endregion
  }
}
