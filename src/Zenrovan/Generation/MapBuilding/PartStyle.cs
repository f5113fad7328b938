/*
 * Inspector entry that pairs a prefab with a rarity weight; TileMap repeats each style rarity
 * times in its pick table.
 */
using System;
using UnityEngine;

namespace Zenrovan.Generation.MapBuilding
{
    [Serializable]
    public class PartStyle
    {
        [HideInInspector]
        public string name;
        public GameObject prefab;
        [Tooltip("Rarity of the tile on the first pass of the map (1 = rare, 100 = common)"), Range(1, 100)]
        public int rarity = 50;
    }
}
