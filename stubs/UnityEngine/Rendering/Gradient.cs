// Stand-in for UnityEngine.Gradient, GradientColorKey and GradientAlphaKey (Unity's engine is not available here): colour and alpha keys evaluated as Unity blends them.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum GradientMode { Blend = 0, Fixed = 1 }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        [SerializeField] private GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        [SerializeField] private GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
        [SerializeField] private GradientMode m_Mode;

        /// <summary>
        /// Any number of keys is taken here, while Unity caps a gradient at eight colour keys and
        /// eight alpha keys.
        /// </summary>
        public GradientColorKey[] colorKeys { get { return (GradientColorKey[])m_ColorKeys.Clone(); } set { m_ColorKeys = value.OrderBy(k => k.time).ToArray(); } }
        public GradientAlphaKey[] alphaKeys { get { return (GradientAlphaKey[])m_AlphaKeys.Clone(); } set { m_AlphaKeys = value.OrderBy(k => k.time).ToArray(); } }
        public GradientMode mode { get { return m_Mode; } set { m_Mode = value; } }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        /// <summary>Blend: linear between the keys around time (the end keys hold beyond them); Fixed: the first key at or after time.</summary>
        public Color Evaluate(float time)
        {
            Color c = Sample(m_ColorKeys.Length, i => m_ColorKeys[i].time, i => m_ColorKeys[i].color, time);
            c.a = Sample(m_AlphaKeys.Length, i => m_AlphaKeys[i].time, i => new Color(0f, 0f, 0f, m_AlphaKeys[i].alpha), time).a;
            return c;
        }

        private Color Sample(int count, Func<int, float> at, Func<int, Color> value, float t)
        {
            if (count == 0) return Color.white;
            for (int i = 0; i < count; i++)
                if (t <= at(i))
                    return i == 0 || m_Mode == GradientMode.Fixed ? value(i) : Color.Lerp(value(i - 1), value(i), Mathf.InverseLerp(at(i - 1), at(i), t));
            return value(count - 1);
        }
    }
}
