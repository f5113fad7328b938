/*
 * Per-style generation settings: smooth is the matching-neighbour count SmoothMap requires to keep
 * a cell, and minRegionSize is the smallest connected group RemoveIsolatedRegions keeps.
 */
using System;
using UnityEngine;

namespace Zenrovan.Generation.MapBuilding
{
    [Serializable]
    public class TileStyle : PartStyle
    {
        public bool connectGroups;
        [Tooltip("The minimum amount of similar touching tiles this style requires"), Range(0, 8)]
        public int smooth = 4;
        [Range(1, 100)]
        public int minRegionSize = 10;
        [SerializeField, Tooltip("The thickness of the tile")]
        public float thickness = 1;
    }
}
