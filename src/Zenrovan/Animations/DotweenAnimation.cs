/*
 * Serves as a ScriptableObject base for DOTween animations driven by a DotweenAnimator. Subclasses
 * implement StartAnimation and call onComplete when they finish. The base holds a duration, an
 * additive flag and a lock type, and CanStartAnimation uses the lock type to decide whether
 * another animation may interrupt this one.
 */
using DG.Tweening;
using UnityEngine;

namespace Zenrovan.Animations
{
    public abstract class DotweenAnimation : ScriptableObject
    {
        public enum AnimationLock
        {
            NONE,
            SELF,
            TYPE,
            COMPLETE
        }

        [Tooltip("The duration of the tween")]
        [SerializeField]
        protected float duration = 1;
        [Tooltip("If the animation is additive to the current values")]
        [SerializeField]
        protected bool additive = true;
        [Tooltip("If we should lock the animator from entering other states")]
        [SerializeField]
        protected AnimationLock lockType = AnimationLock.SELF;

        /// <summary>
        /// NONE always allows and COMPLETE never does. SELF blocks only this same asset instance.
        /// TYPE blocks any animation of the same concrete class. For example, two assets of one
        /// subclass block each other under TYPE but not under SELF.
        /// </summary>
        public bool CanStartAnimation(DotweenAnimation animation)
        {
            switch (lockType)
            {
                case AnimationLock.NONE:
                    return true;
                case AnimationLock.COMPLETE:
                    return false;
                case AnimationLock.SELF:
                    return animation != this;
                case AnimationLock.TYPE:
                    return animation.GetType() != GetType();
                default:
                    return true;
            }
        }

        public abstract void StartAnimation(DotweenAnimator animator, TweenCallback onComplete);
    }
}
