// Stand-in for the Spine runtime (Spine): skeleton, bone and animation-state holders with real bone maths; nothing is drawn.
using System;
using System.Collections.Generic;

namespace Spine
{
    /// <summary>A skeleton. The skeleton data is not loaded here: the host or a test adds bones with the stand-in-only AddBone.</summary>
    public class Skeleton
    {
        private readonly List<Bone> bones = new List<Bone>();

        public Bone FindBone(string boneName)
        {
            if (boneName == null) throw new ArgumentNullException(nameof(boneName));
            return bones.Find(b => b.name == boneName);
        }

        /// <summary>Stand-in-only: adds a bone at the setup pose (under the named parent, else a root at the skeleton's origin).</summary>
        public Bone AddBone(string boneName, string parentName = null)
        {
            var bone = new Bone(boneName, parentName == null ? null : FindBone(parentName));
            bones.Add(bone);
            bone.Update();
            return bone;
        }
    }

    /// <summary>A bone: its local pose (X, Y, Rotation in degrees, ScaleX, ScaleY) and its world transform (A, B, C, D,
    /// WorldX, WorldY), which Update computes from the parent's world transform and the local pose.</summary>
    public class Bone
    {
        internal readonly string name;

        internal Bone(string name, Bone parent) { this.name = name; Parent = parent; }

        public Bone Parent { get; }
        public float X { get; set; }
        public float Y { get; set; }
        public float Rotation { get; set; }
        public float ScaleX { get; set; } = 1f;
        public float ScaleY { get; set; } = 1f;
        public float A { get; private set; }
        public float B { get; private set; }
        public float C { get; private set; }
        public float D { get; private set; }
        public float WorldX { get; private set; }
        public float WorldY { get; private set; }

        public void Update()
        {
            double radians = Rotation * Math.PI / 180.0;
            float cos = (float)Math.Cos(radians), sin = (float)Math.Sin(radians);
            float la = cos * ScaleX, lb = -sin * ScaleY, lc = sin * ScaleX, ld = cos * ScaleY;
            if (Parent == null) { A = la; B = lb; C = lc; D = ld; WorldX = X; WorldY = Y; return; }
            Bone p = Parent;
            WorldX = p.A * X + p.B * Y + p.WorldX;
            WorldY = p.C * X + p.D * Y + p.WorldY;
            A = p.A * la + p.B * lc; B = p.A * lb + p.B * ld;
            C = p.C * la + p.D * lc; D = p.C * lb + p.D * ld;
        }

        /// <summary>Transforms a point in skeleton space into this bone's own coordinates (the inverse of its world transform).</summary>
        public void WorldToLocal(float worldX, float worldY, out float localX, out float localY)
        {
            float inverse = 1f / (A * D - B * C), x = worldX - WorldX, y = worldY - WorldY;
            localX = (x * D - y * B) * inverse;
            localY = (y * A - x * C) * inverse;
        }

        public override string ToString() => name;
    }

    public class Animation
    {
        public Animation(string name, float duration) { Name = name; Duration = duration; }
        public string Name { get; }
        public float Duration { get; }
        public override string ToString() => Name;
    }

    /// <summary>An animation playing on a track. Complete is raised each time a looping animation ends a loop, and once
    /// when a non-looping one reaches its end.</summary>
    public class TrackEntry
    {
        internal TrackEntry(int trackIndex, Animation animation, bool loop) { TrackIndex = trackIndex; Animation = animation; Loop = loop; }

        public int TrackIndex { get; }
        public Animation Animation { get; }
        public bool Loop { get; set; }
        public float TimeScale { get; set; } = 1f;
        public float TrackTime { get; set; }
        public bool IsComplete => TrackTime >= Animation.Duration;
        public event AnimationState.TrackEntryDelegate Complete;
        private bool ended;

        internal void Advance(float delta)
        {
            float before = TrackTime, duration = Animation.Duration;
            TrackTime += delta * TimeScale;
            if (Loop ? duration > 0f && Math.Floor(TrackTime / duration) > Math.Floor(before / duration) : !ended && TrackTime >= duration)
            {
                ended |= !Loop;
                Complete?.Invoke(this);
            }
        }

        public override string ToString() => Animation.Name;
    }

    /// <summary>The animations playing on each track. Animation lengths are not loaded here: the stand-in-only
    /// SetDuration gives one (seconds; an unknown one lasts 0 s and so completes at its first update).</summary>
    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        private readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();
        private readonly Dictionary<string, float> durations = new Dictionary<string, float>();

        /// <summary>Stand-in-only: the length of the named animation.</summary>
        public void SetDuration(string animationName, float seconds) => durations[animationName] = seconds;

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            if (animationName == null) throw new ArgumentNullException(nameof(animationName));
            durations.TryGetValue(animationName, out float duration);
            return tracks[trackIndex] = new TrackEntry(trackIndex, new Animation(animationName, duration), loop);
        }

        public TrackEntry GetCurrent(int trackIndex) => tracks.TryGetValue(trackIndex, out TrackEntry entry) ? entry : null;

        /// <summary>Advances every track by delta seconds (times the entry's TimeScale), raising Complete as it passes an end.</summary>
        public void Update(float delta)
        {
            foreach (TrackEntry entry in new List<TrackEntry>(tracks.Values)) entry.Advance(delta);
        }
    }
}
