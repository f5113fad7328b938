/*
 * Drives an attack against a single target. On each interval update it checks that the target is
 * in range and the cooldown has passed, stops movement and calls Attack. Attack fires the animator
 * trigger and, if the target has a health component, does one of two things: it queues a timed
 * DamageAction that NewUpdate runs once the time keeper reaches its time, or it starts a coroutine
 * that hurts after the delay. Tuning values come from attackData, with the DEFAULT_ constants as
 * fallbacks, and onDamage is raised after each hit from either path.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using System;
using System.Xml.Serialization;
using System.Collections;
using Zenrovan.Navigation;
using Zenrovan.Timing;
using Zenrovan.Audio;

namespace Zenrovan.Behavioural
{
    [RequireComponent(typeof(Animator))]
    public class Damager : FastBehaviour, ITargeter
    {
        #region Classes

        /// <summary>
        /// Pending hit for synced attacks, holding the health reference taken at attack time and
        /// the time-keeper time at which to apply the damage.
        /// </summary>
        public class DamageAction
        {
            public float time;
            public int damage;
            private IHealth health;

            public DamageAction(float time, int damage, IHealth health)
            {
                this.time = time;
                this.damage = damage;
                this.health = health;
            }

            public void Execute()
            {
                if (health != null)
                {
                    health.Hurt(damage);
                }
            }
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Seconds between the attack call and the hit; read from attackData once in Awake but
        /// settable afterwards.
        /// </summary>
        public float Delay { get; set; }

        public Target OurTarget { get; set; }

        #endregion

        #region Events

        public Action onDamage;

        #endregion

        #region Variables

        [Tooltip("If attacks from this object should be synced")]
        [SerializeField]
        protected bool syncAttacks;

        [DisplayIf("syncAttacks", true)]
        [Tooltip("The time keeper object for syncing attacks")]
        [SerializeField]
        private UnityEngine.Object timeKeeperObject;

        [Tooltip("The attack data that controls how this component behaves")]
        [SerializeField]
        protected DataDictionary attackData;

        [Tooltip("The particle effec to play")]
        [SerializeField]
        protected ParticleSystem particleEffect;

        [Tooltip("The sounds to make when damage occurs")]
        [SerializeField]
        protected AudioCollection attackSounds;
        
        protected const string TRIGGER_KEY = "AnimatorTrigger";
        protected const string DAMAGE_DELAY_KEY = "DamageDelay";
        protected const string DAMAGE_KEY = "Damage";
        protected const string RANGE_KEY = "Range";
        protected const string ATTACK_RATE_KEY = "AttackRate";
        protected const string FORCE_KEY = "Force";
        protected const int DEFAULT_DAMAGE = 10;
        protected const int SCHEDULE_COUNT_MULTIPLIER = 2;
        protected const float DEFAULT_DAMAGE_DELAY = 1f;
        protected const float DEFAULT_RANGE = 1f;
        protected const float DEFAULT_ATTACK_RATE = 1f;

        private int animationHash;
        private float lastAttackTime;
        private Animator animator;
        private Movement movement;
        private ITimeKeeper timeKeeper;
        private List<DamageAction> damageSchedule;

        #endregion

        #region Unity Methods

        protected virtual void Awake()
        {
            // The float attack rate is truncated before the multiplier, so a rate of 1.5 gives an
            // initial capacity of 1 * 2 = 2; the list still grows if more hits are queued.
            damageSchedule = new List<DamageAction>((int)attackData.Get<float>(ATTACK_RATE_KEY, DEFAULT_ATTACK_RATE) * SCHEDULE_COUNT_MULTIPLIER);
            Delay = attackData.Get<float>(DAMAGE_DELAY_KEY, DEFAULT_DAMAGE_DELAY);
            movement = GetComponent<Movement>();
            animator = GetComponent<Animator>();
            animationHash = Animator.StringToHash(attackData.Get<string>(TRIGGER_KEY, null));
            // Running OnValidate here resolves the time keeper at runtime and not only when the
            // inspector changes.
            OnValidate();
        }

        private void OnValidate()
        {
            timeKeeper = timeKeeperObject.Validate<ITimeKeeper>(ref timeKeeperObject);
        }

        protected override void NewUpdate()
        {
            if (syncAttacks)
            {
                // The index steps back after each removal so the element shifted into slot i is
                // not skipped; several due hits can run in one frame, each raising onDamage.
                for (int i = 0; i < damageSchedule.Count; i++)
                {
                    if (damageSchedule[i].time <= timeKeeper.Time)
                    {
                        damageSchedule[i].Execute();
                        damageSchedule.RemoveAt(i);
                        i--;
                        if (onDamage != null)
                            onDamage();
                    }
                }
            }
        }

        protected override void IntervalUpdate()
        {
            // Movement stays blocked the whole time a target is in range, even while the cooldown
            // is not ready; the early return keeps the last line from re-enabling it.
            if (!OurTarget.IsEmpty)
            {
                if (InRange(OurTarget.Position))
                {
                    if (CooldownReady())
                    {
                        lastAttackTime = Time.time;
                        if (movement) movement.CanMove = false;
                        Attack();
                    }
                    return;
                }
            }
            // Reached when there is no target or it is out of range, so the entity may move again.
            if (movement) movement.CanMove = true;
        } 
        #endregion

        #region ITargeter

        public void ClearTarget()
        {
            OurTarget = Target.Empty;
        }

        public virtual void Attack()
        {
            // Unity's bool check on the Transform treats a destroyed target as missing, which
            // gives no health and so no damage, though the trigger still fires.
            IHealth health = (OurTarget.Transform) ? OurTarget.Transform.GetComponent<IHealth>() : null;

            animator.SetTrigger(animationHash);

            if (health != null)
            {
                int damage = attackData.Get<int>(DAMAGE_KEY, DEFAULT_DAMAGE);

                if (syncAttacks)
                {
                    damageSchedule.Add(new DamageAction(timeKeeper.Time + Delay, damage, health));
                }
                else
                {
                    StartCoroutine(ScheduleDamage(Delay, damage, health));
                }
            }
        }

        public bool InRange(Vector3 position)
        {
            float range = attackData.Get<float>(RANGE_KEY, DEFAULT_RANGE);
            // Strict less-than, so a target exactly at the range distance counts as out of range.
            return Vector3.Distance(transform.position, position) < range;
        }

        public bool CooldownReady()
        {
            // The attack rate acts as seconds between attacks. With the last attack at 10 and a
            // rate of 1, this is ready only once Time.time passes 11. Real time is used here even
            // when hits are synced to the time keeper.
            return (lastAttackTime + attackData.Get<float>(ATTACK_RATE_KEY, DEFAULT_ATTACK_RATE) < Time.time);
        }
        #endregion

        #region Private Methods

        private IEnumerator ScheduleDamage(float delay, int damage, IHealth health)
        {
            yield return new WaitForSeconds(delay);

            if (health != null)
            {
                health.Hurt(damage);
            }

            if (onDamage != null)
                onDamage();
        } 

        #endregion
    }
}
