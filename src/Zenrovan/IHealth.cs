using System;

namespace Zenrovan
{
    /// <summary>
    /// A pool of health that can be hurt
    /// </summary>
    public interface IHealth
    {
        int HealthAmount { get; }
        float HealthPercent { get; }
        Action OnHealthDepleted { get; set; }
        Action OnHealthChanged { get; set; }

        void Hurt(int damage);
        void Hurt(float damage);
    }
}
