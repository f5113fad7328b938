/*
 * Damages every collider with a health component inside a sphere around this object after the
 * attack delay, then plays effects and pushes the hit objects away. Attack reads damage and force
 * from the inherited attack data and starts a coroutine. The coroutine fills a reusable collider
 * buffer and sorts the hits nearest first. It then hurts each hit, plays sound and particles,
 * raises onDamage, and finally applies force to one collider per frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Zenrovan.Behavioural
{
    public class AreaDamager : Damager
    {
        #region Variables

        [Tooltip("The radius to look for health components to damage")]
        [SerializeField]
        [Header("Area Damage")]
        private float damageRadius = 1f;
        [Range(1, 100)]
        [Tooltip("The maximum amount of colliders we can find to damage")]
        [SerializeField]
        private int maxColliders = 20;
        [Tooltip("The layers to look for damageable components on")]
        [SerializeField]
        private LayerMask damageMask;

        /// <summary>
        /// Reused physics query buffer, sized once in Awake from maxColliders, so at most that many
        /// colliders are hit per attack; changing maxColliders after Awake has no effect.
        /// </summary>
        private Collider[] colliders;

        #endregion

        #region Unity Methods

        protected override void Awake()
        {
            base.Awake();
            colliders = new Collider[maxColliders];
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Schedules damage to everything within the damage radius
        /// </summary>
        public override void Attack()
        {
            int damage = attackData.Get<int>(DAMAGE_KEY, DEFAULT_DAMAGE);
            float force = attackData.Get<float>(FORCE_KEY, 0f);

            StartCoroutine(ScheduleDamage(Delay, damage, force));
        }
        #endregion

        #region Private Methods

        private IEnumerator ScheduleDamage(float delay, int damage, float force)
        {
            yield return Yielder.Get(delay);

            int hitCount = Physics.OverlapSphereNonAlloc(transform.position, damageRadius, colliders, damageMask);

            // Only the first hitCount entries are sorted; entries left past that point from
            // earlier queries are not touched.
            Array.Sort(colliders, 0, hitCount, Comparer<Collider>.Create(CompareColliderDistances));

            if (hitCount > colliders.Length)
                Debug.LogWarning(name + " colliders array cannot take the handle of colliders that were found " + hitCount);

            for (int i = 0; i < hitCount; i++)
            {
                IHealth health = colliders[i].GetComponent<IHealth>();
                if (health != null)
                {
                    health.Hurt(damage);
                }
            }

            attackSounds.PlayRandomWorldClip(transform);
            particleEffect.Play();

            if (onDamage != null)
                onDamage();

            //Apply the force to the colliders
            for (int i = 0; i < hitCount; i++)
            {
                // Waiting a frame before each push spreads the force over hitCount frames, so five
                // hits take five frames, while damage was already applied to all of them at once.
                yield return Yielder.NullYield;

                FauxPhysics.IForceReceiver moveable = colliders[i].GetComponentInChildren<FauxPhysics.IForceReceiver>(); if (moveable != null)
                {
                    moveable.ApplyForce(transform.position, (colliders[i].transform.position - transform.position).normalized * force);
                }
            }
        }

        private int CompareColliderDistances(Collider x, Collider y)
        {
            // Nulls sort after any real collider so they gather at the end of the range; squared
            // distances are compared, which gives the same order as true distances without a
            // square root.
            if (x == null) return 1;
            if (y == null) return -1;

            Vector3 originToX = (transform.position - x.transform.position);
            Vector3 originToY = (transform.position - y.transform.position);

            float sqrDistanceX = originToX.sqrMagnitude;
            float sqrDistanceY = originToY.sqrMagnitude;

            return sqrDistanceX.CompareTo(sqrDistanceY);
        } 

        #endregion
    }
}
