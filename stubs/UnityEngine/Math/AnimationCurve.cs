// Stand-in for UnityEngine.AnimationCurve and Keyframe (Unity's engine is not available here): Hermite curves with Unity's semantics (clamped outside the keys).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0f; outTangent = 0f; }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
        }
    }

    [Serializable]
    public class AnimationCurve : IEquatable<AnimationCurve>
    {
        // The keys, kept sorted by time (named as in Unity's serialized data).
        public Keyframe[] m_Curve = new Keyframe[0];

        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public Keyframe[] keys
        {
            get => (Keyframe[])Curve().Clone();
            set
            {
                var sorted = new List<Keyframe>(value ?? new Keyframe[0]);
                sorted.Sort((a, b) => a.time.CompareTo(b.time));
                m_Curve = sorted.ToArray();
            }
        }

        public int length => Curve().Length;
        public Keyframe this[int index] => Curve()[index];

        private Keyframe[] Curve() => m_Curve ?? (m_Curve = new Keyframe[0]);

        public float Evaluate(float time)
        {
            Keyframe[] k = Curve();
            if (k.Length == 0) return 0f;
            // Times before the first key or after the last key always clamp to that key's value
            // here. Unity's curve also has preWrapMode and postWrapMode, which can loop or
            // ping-pong outside the keys, and this stub has neither.
            if (time <= k[0].time || k.Length == 1) return k[0].value;
            if (time >= k[k.Length - 1].time) return k[k.Length - 1].value;
            int i = 0;
            while (i < k.Length - 2 && time >= k[i + 1].time) i++;
            Keyframe k0 = k[i], k1 = k[i + 1];
            float dt = k1.time - k0.time;
            if (dt <= 0f) return k0.value;
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
            float t = (time - k0.time) / dt, t2 = t * t, t3 = t2 * t;
            float m0 = k0.outTangent * dt, m1 = k1.inTangent * dt;
            return (2f * t3 - 3f * t2 + 1f) * k0.value + (t3 - 2f * t2 + t) * m0 + (-2f * t3 + 3f * t2) * k1.value + (t3 - t2) * m1;
        }

        public int AddKey(float time, float value)
        {
            int index = AddKey(new Keyframe(time, value));
            if (index >= 0) SmoothTangents(index, 0f);
            return index;
        }

        /// <summary>Adds a key; -1 if a key already exists at that time.</summary>
        public int AddKey(Keyframe key)
        {
            Keyframe[] k = Curve();
            int index = 0;
            while (index < k.Length && k[index].time < key.time) index++;
            if (index < k.Length && k[index].time == key.time) return -1;
            var list = new List<Keyframe>(k);
            list.Insert(index, key);
            m_Curve = list.ToArray();
            return index;
        }

        /// <summary>Replaces the key at index; returns its new index after sorting (-1 if another key has that time).</summary>
        public int MoveKey(int index, Keyframe key)
        {
            // If another key already has key.time, this stub returns -1 and leaves the curve
            // unchanged. Unity's MoveKey still moves the key in that case, keeping the old key's
            // time.
            Keyframe[] k = Curve();
            for (int i = 0; i < k.Length; i++)
                if (i != index && k[i].time == key.time) return -1;
            var list = new List<Keyframe>(k);
            list.RemoveAt(index);
            m_Curve = list.ToArray();
            return AddKey(key);
        }

        public void RemoveKey(int index)
        {
            var list = new List<Keyframe>(Curve());
            list.RemoveAt(index);
            m_Curve = list.ToArray();
        }

        /// <summary>Smooths the tangents of a key (weight 0: slope between its neighbours).</summary>
        public void SmoothTangents(int index, float weight)
        {
            Keyframe[] k = Curve();
            if (index < 0 || index >= k.Length) return;
            float tangent = 0f;
            if (index > 0 && index < k.Length - 1)
            {
                Keyframe prev = k[index - 1], next = k[index + 1];
                float dt = next.time - prev.time;
                tangent = dt > 0f ? (next.value - prev.value) / dt : 0f;
                tangent *= 1f - weight;
            }
            else if (k.Length > 1)
            {
                Keyframe other = index == 0 ? k[1] : k[index - 1];
                float dt = other.time - k[index].time;
                tangent = dt != 0f ? (other.value - k[index].value) / dt * (1f - weight) : 0f;
            }
            k[index].inTangent = tangent;
            k[index].outTangent = tangent;
        }

        public static AnimationCurve Constant(float timeStart, float timeEnd, float value) => Linear(timeStart, value, timeEnd, value);

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }

        public override bool Equals(object o) => Equals(o as AnimationCurve);

        public bool Equals(AnimationCurve other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(this, other)) return true;
            Keyframe[] a = Curve(), b = other.Curve();
            if (a.Length != b.Length) return false;
            for (int i = 0; i < a.Length; i++)
                if (!a[i].Equals(b[i])) return false;
            return true;
        }

        public override int GetHashCode() => Curve().Length;
    }
}
