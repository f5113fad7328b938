using UnityEngine;
using System;

namespace Zenrovan.Behavioural
{
    public class Health : FastBehaviour, IHealth
    {
        #region Public Properties

        public int HealthAmount { get { return health; } }
        public float HealthPercent {
            get {
                if (fullHealth == 0)
                {
                    return 1f;
                }
                else
                {
                    return ((float)HealthAmount / (float)fullHealth);
                }
            }
        }

        public Action OnHealthDepleted { get; set; }
        public Action OnHealthChanged { get; set; }

        #endregion

        #region Variables

        [Tooltip("The health for the entity")]
        [SerializeField]
        private int health = 100;
        [Tooltip("If the health should slowly regenerate")]
        [SerializeField]
        private bool regenerate;

        protected int fullHealth;

        //The player might have just died
        private bool dead;

        #endregion

        #region Unity Methods

		protected virtual void Start()
		{
			fullHealth = health;
		}

        protected override void IntervalUpdate()
        {
            if (!dead)
            {
                //Regenerate the health if we can regen
                if (regenerate)
                {
                    health = Mathf.Clamp(health += 1, 0, fullHealth);
                }
            }
        } 
        #endregion

        #region Public Methods

        /// <summary>
        /// Hurt the health
        /// </summary>
        /// <param name="damage">No. of health to knock off the pool</param>
        public void Hurt(int damage)
        {
            health -= damage;
            CheckHealth();
        }

        /// <summary>
        /// Hurt the health
        /// </summary>
        /// <param name="damage">Amout damage to reduce the health by</param>
        public void Hurt(float damage)
        {
            health -= (int)damage;
            CheckHealth();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Check the health and see if the player died
        /// </summary>
        private void CheckHealth()
        {
            if (!dead)
            {
                if (health <= 0)
                {
                    if (OnHealthDepleted != null)
                        OnHealthDepleted();
                        
                    dead = true;
                }
            }
            health = Mathf.Clamp(health, 0, fullHealth);

            if (OnHealthChanged != null)
                OnHealthChanged();
        } 
        #endregion
    }
}
