/*
 * Plays a single animation on track 0 of the sibling SkeletonAnimation, either looping or once;
 * calls made before Start or without that component do nothing.
 */
using UnityEngine;

using Spine.Unity;

public class SpineAnimationExtension : MonoBehaviour
{
    SkeletonAnimation skeletonAnimation;

	// Use this for initialization
	void Start ()
    {
        skeletonAnimation = GetComponent<SkeletonAnimation>();
	}

    public void SetAnimationLoop(string animationName)
    {
        if (skeletonAnimation != null)
        {
            skeletonAnimation.AnimationState.SetAnimation(0, animationName, true);
        }
    }

    /// <summary>
    /// Setting track 0 replaces whatever animation was playing there.
    /// </summary>
    public void SetAnimation(string animationName)
    {
        if (skeletonAnimation != null)
        {
            skeletonAnimation.AnimationState.SetAnimation(0, animationName, false);
        }
    }

}
