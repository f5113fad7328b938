/*
 * One grid cell holding a style id and a random variant; notEmpty is true only when the cell is
 * built through the constructor.
 */
using System;

namespace Zenrovan.Generation.MapBuilding
{
    [Serializable]
    public struct MapBit
    {
        public bool notEmpty;
        public byte id;
        public ushort variant;

        public MapBit(byte id, ushort variant)
        {
            this.id = id;
            this.variant = variant;
            notEmpty = true;
        }
    }
}
