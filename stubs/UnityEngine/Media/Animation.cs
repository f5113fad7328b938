// Stand-in for Unity's AnimationClip and the legacy Animation component: a clip plays for its length with the frame loop (nothing is animated).
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        /// <summary>In seconds (stand-in: settable, as the clip's keys would give it).</summary>
        public float length { get; set; }
        public float frameRate { get; set; } = 60f;
    }

    public sealed class Animation : Behaviour
    {
        [SerializeField] private AnimationClip clipValue;
        [SerializeField] private List<AnimationClip> clips = new List<AnimationClip>();
        [SerializeField] private List<string> names = new List<string>();
        private AnimationClip current;
        private float time;

        /// <summary>The default clip, played by Play().</summary>
        public AnimationClip clip { get { return clipValue; } set { clipValue = value; } }
        public bool isPlaying { get { return current != null; } }

        public void AddClip(AnimationClip clip, string newName)
        {
            int index = names.IndexOf(newName);
            if (index >= 0) clips[index] = clip;
            else
            {
                clips.Add(clip);
                names.Add(newName);
            }
        }
        public AnimationClip GetClip(string name) { int index = names.IndexOf(name); return index >= 0 ? clips[index] : null; }
        public bool Play() { return Begin(clipValue); }
        public bool Play(string animation) { return Begin(GetClip(animation)); }
        public bool IsPlaying(string name) { return current != null && current == GetClip(name); }
        public void Stop() { current = null; }

        private bool Begin(AnimationClip clip)
        {
            if (clip == null) return false;
            if (current != clip) time = 0f;
            current = clip;
            return true;
        }

        private void Update()
        {
            if (current == null) return;
            time += Time.deltaTime;
            if (time >= current.length) current = null;
        }
    }
}
