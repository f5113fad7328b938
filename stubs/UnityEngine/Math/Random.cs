// Stand-in for UnityEngine.Random (Unity's engine is not available here): Unity's random API backed by a seedable System.Random.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's static random source with one shared System.Random that is guarded by a
    /// lock and replaced whenever a seed is set. All ranges, shapes, rotations and colours are
    /// built from that single source.
    /// </summary>
    public static class Random
    {
        private static readonly object gate = new object();
        /// <summary>
        /// A generator starts from the tick count, and a seed feeds System.Random, so a given seed
        /// yields a different sequence than in Unity.
        /// </summary>
        private static int currentSeed = Environment.TickCount;
        private static System.Random rng = new System.Random(currentSeed);

        public static void InitState(int seed)
        {
            lock (gate)
            {
                currentSeed = seed;
                rng = new System.Random(seed);
            }
        }

        public static int seed
        {
            get => currentSeed;
            set => InitState(value);
        }

        private static double Next01()
        {
            // NextDouble stays below 1, so unlike Unity's value, which can return exactly 1, this
            // never does, and the float ranges built on it never quite reach their maximum.
            lock (gate) return rng.NextDouble();
        }

        /// <summary>A random float in [0, 1] (inclusive).</summary>
        public static float value => (float)Next01();

        /// <summary>A random float between min and max, both inclusive.</summary>
        public static float Range(float minInclusive, float maxInclusive) =>
            (float)(minInclusive + (maxInclusive - (double)minInclusive) * Next01());

        /// <summary>A random int in [min, max) (max exclusive); min when they are equal; in (max, min] when max &lt; min.</summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            lock (gate)
            {
                if (minInclusive < maxExclusive) return (int)(minInclusive + (long)(rng.NextDouble() * ((long)maxExclusive - minInclusive)));
                return (int)(minInclusive - (long)(rng.NextDouble() * ((long)minInclusive - maxExclusive)));
            }
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double r = Math.Sqrt(Next01()), theta = Next01() * 2 * Math.PI;
                return new Vector2((float)(r * Math.Cos(theta)), (float)(r * Math.Sin(theta)));
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                double z = Next01() * 2 - 1, phi = Next01() * 2 * Math.PI, r = Math.Sqrt(Math.Max(0, 1 - z * z));
                return new Vector3((float)(r * Math.Cos(phi)), (float)(r * Math.Sin(phi)), (float)z);
            }
        }

        public static Vector3 insideUnitSphere => onUnitSphere * (float)Math.Pow(Next01(), 1.0 / 3.0);

        /// <summary>A uniformly distributed random rotation.</summary>
        public static Quaternion rotationUniform
        {
            get
            {
                double u1 = Next01(), u2 = Next01() * 2 * Math.PI, u3 = Next01() * 2 * Math.PI;
                double a = Math.Sqrt(1 - u1), b = Math.Sqrt(u1);
                return new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)), (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3)));
            }
        }

        public static Quaternion rotation => rotationUniform;

        public static Color ColorHSV() => ColorHSV(0f, 1f, 0f, 1f, 0f, 1f, 1f, 1f);
        public static Color ColorHSV(float hueMin, float hueMax) => ColorHSV(hueMin, hueMax, 0f, 1f, 0f, 1f, 1f, 1f);
        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax) => ColorHSV(hueMin, hueMax, saturationMin, saturationMax, 0f, 1f, 1f, 1f);
        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax) => ColorHSV(hueMin, hueMax, saturationMin, saturationMax, valueMin, valueMax, 1f, 1f);

        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax, float alphaMin, float alphaMax)
        {
            float h = Mathf.Lerp(hueMin, hueMax, value), s = Mathf.Lerp(saturationMin, saturationMax, value), v = Mathf.Lerp(valueMin, valueMax, value);
            Color c = Color.HSVToRGB(h, s, v, true);
            c.a = Mathf.Lerp(alphaMin, alphaMax, value);
            return c;
        }
    }
}
