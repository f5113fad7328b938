// Stand-in for Unity's audio (AudioClip, AudioSource; AudioMixer and AudioMixerGroup in UnityEngine.Audio): plain holders, nothing is heard; a source plays for its clip's length.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    /// <summary>Sound data of a length in samples; AudioClip.Create makes one of a given length.</summary>
    public sealed class AudioClip : Object
    {
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }
    }

    /// <summary>Plays a clip: isPlaying holds for the clip's length over the pitch, unless it loops, in real (unscaled) time as Unity's audio does.</summary>
    public sealed class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip clipValue;
        [SerializeField] private float volumeValue = 1f;
        [SerializeField] private float pitchValue = 1f;
        [SerializeField] private bool loopValue;
        [SerializeField] private bool playOnAwakeValue = true;
        private bool playing, paused;
        private float delay, oneShotLeft;

        public AudioClip clip { get { return clipValue; } set { clipValue = value; } }
        public float volume { get { return volumeValue; } set { volumeValue = Mathf.Clamp01(value); } }
        public float pitch { get { return pitchValue; } set { pitchValue = value; } }
        public bool loop { get { return loopValue; } set { loopValue = value; } }
        public bool playOnAwake { get { return playOnAwakeValue; } set { playOnAwakeValue = value; } }
        public bool mute;
        public float spatialBlend;
        public float minDistance = 1f;
        public float maxDistance = 500f;
        public int priority = 128;
        public AudioMixerGroup outputAudioMixerGroup;
        /// <summary>The play position in seconds.</summary>
        public float time { get; set; }
        public bool isPlaying { get { return (playing && !paused) || oneShotLeft > 0f; } }

        public void Play() { PlayDelayed(0f); }
        public void PlayDelayed(float delay)
        {
            if (clipValue == null) return;
            if (playing) time = 0f;
            this.delay = delay;
            playing = true;
            paused = false;
        }
        public void Stop()
        {
            playing = paused = false;
            time = oneShotLeft = 0f;
        }
        public void Pause() { paused = playing; }
        public void UnPause() { paused = false; }
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip != null) oneShotLeft = Mathf.Max(oneShotLeft, clip.length / Mathf.Max(Mathf.Abs(pitchValue), 0.01f));
        }

        private void OnEnable() { if (playOnAwakeValue) Play(); }
        private void OnDisable() { Stop(); }

        private void Update()
        {
            float dt = Time.unscaledDeltaTime;
            oneShotLeft = Mathf.Max(0f, oneShotLeft - dt);
            if (!playing || paused) return;
            if (delay > 0f)
            {
                dt -= delay;
                delay = Mathf.Max(0f, -dt);
                if (dt <= 0f) return;
            }
            float length = clipValue != null ? clipValue.length : 0f;
            time += dt * Mathf.Abs(pitchValue);
            if (time < length) return;
            if (loopValue && length > 0f) time %= length;
            else
            {
                playing = false;
                time = 0f;
            }
        }
    }
}

namespace UnityEngine.Audio
{
    /// <summary>A mixer whose exposed parameters (made with the stand-in-only Expose) are read and written by name.</summary>
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> defaults = new Dictionary<string, float>();
        private readonly Dictionary<string, float> values = new Dictionary<string, float>();

        /// <summary>Stand-in only: exposes a parameter with its snapshot value, as the mixer asset does.</summary>
        public void Expose(string name, float value = 0f) { defaults[name] = value; }
        /// <summary>Stand-in only: a group of this mixer, as the mixer asset holds it.</summary>
        public AudioMixerGroup AddGroup(string name) { return new AudioMixerGroup { name = name, audioMixer = this }; }

        /// <summary>Sets an exposed parameter; false if no parameter of that name is exposed.</summary>
        public bool SetFloat(string name, float value)
        {
            if (!defaults.ContainsKey(name)) return false;
            values[name] = value;
            return true;
        }
        public bool GetFloat(string name, out float value)
        {
            if (values.TryGetValue(name, out value)) return true;
            return defaults.TryGetValue(name, out value);
        }
        /// <summary>Gives the parameter back to the snapshot's value.</summary>
        public bool ClearFloat(string name) { return values.Remove(name) || defaults.ContainsKey(name); }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; internal set; }
    }
}
