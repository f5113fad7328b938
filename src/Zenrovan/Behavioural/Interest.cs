using System;

namespace Zenrovan.Behavioural
{
    /// <summary>
    /// An entity a sensor looks out for, and how much it is worth
    /// </summary>
    [Serializable]
    public class Interest
    {
        public Entity entity;
        public int value;
    }
}
