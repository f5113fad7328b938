using System;

namespace Zenrovan
{
    /// <summary>
    /// A flag per axis of a vector
    /// </summary>
    [Serializable]
    public struct AxisToggle
    {
        public bool x;
        public bool y;
        public bool z;
    }
}
