/*
 * A pair of integer coordinates that can be scaled by an int and compared by both components, with
 * a hash that equal pairs share.
 */
using System;

namespace Zenrovan
{
    /// <summary>
    /// A pair of integer coordinates
    /// </summary>
    [Serializable]
    public struct Int2
    {
        public int x;
        public int y;

        public Int2(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public static Int2 operator *(Int2 a, int b)
        {
            return new Int2(a.x * b, a.y * b);
        }

        public static bool operator ==(Int2 a, Int2 b)
        {
            return a.x == b.x && a.y == b.y;
        }

        public static bool operator !=(Int2 a, Int2 b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            // Null or any other type gives false.
            return obj is Int2 && this == (Int2)obj;
        }

        public override int GetHashCode()
        {
            // `*` binds tighter than `^`, so (1, 2) gives 397 ^ 2 = 399.
            return x * 397 ^ y;
        }
    }
}
