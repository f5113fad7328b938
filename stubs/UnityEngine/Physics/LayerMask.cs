// Stand-in for UnityEngine.LayerMask (Unity's engine is not available here): a bit mask of layers, with the layer-name table.
using System;
using System.Linq;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        [SerializeField] private int m_Mask;
        /// <summary>Unity's built-in layers; the project's own are named through SetLayerName.</summary>
        private static readonly string[] table = new[] { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" }.Concat(Enumerable.Repeat("", 26)).ToArray();

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int mask) { return new LayerMask { m_Mask = mask }; }

        public static string LayerToName(int layer) { return layer >= 0 && layer < 32 ? table[layer] : ""; }
        public static int NameToLayer(string layerName) { return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(table, layerName); }
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string layerName in layerNames)
            {
                int layer = NameToLayer(layerName);
                if (layer >= 0) mask |= 1 << layer;
            }
            return mask;
        }

        /// <summary>Stand-in only: names a user layer (8-31), as the project's tag manager does.</summary>
        public static void SetLayerName(int layer, string layerName) { table[layer] = layerName ?? ""; }
    }
}
