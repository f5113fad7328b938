using System;

namespace Zenrovan
{
    /// <summary>
    /// A flag per component of a quaternion
    /// </summary>
    [Serializable]
    public struct RotationAxisToggle
    {
        public bool x;
        public bool y;
        public bool z;
        public bool w;
    }
}
