/*
 * Asset describing how a pooled AudioSource should play: mixer group, looping, volume, distances,
 * spatial blend and extra effects. Apply writes all of these and, given a clip, runs the effects.
 * ApplyFast writes only clip, start time and volume, for sources that are already configured;
 * ApplyEffects then runs the effects on each play.
 */
namespace Zenrovan.Audio {
  using UnityEngine;
  using UnityEngine.Audio;

  /// <summary>
  /// Setting that contains all the information about how audio should react when instantiated
  /// </summary>
  [CreateAssetMenu(menuName = "Scriptable Object/Audio/Audio Setting")]
  public class AudioSetting : ScriptableObject {

    public const float SPATIAL_BLEND_3D = 1;
    public const float SPATIAL_BLEND_2D = 0;
    public const float ZERO_ATTENUATION = -80;
    public const float NORMAL_ATTENUATION = 0;
    public const float MAX_ATTENUATION = 20;

    #region Serialized Private Variables
    [Tooltip("The mixer that we filter the audio through")]
    public AudioMixerGroup mixerGroup = null;

    [Tooltip("If the audio source should loop")]
    public bool looping = false;

    /// <summary>
    /// Range 0 to 1, the same scale as AudioSource.volume; ApplyFast copies it on every play.
    /// </summary>
    [Tooltip("The volume to apply to the audio source")]
    [Range(0, 1)]
    public float volume = 1f;

    [Tooltip("The minimum distance that we hear the max volume in 3D space")]
    public float minDistance = 5;

    [Tooltip("The max distance that we hear the sound in 3D space")]
    public float maxDistance = 25f;

    /// <summary>
    /// 0 is fully 2D and 1 is fully 3D, matching SPATIAL_BLEND_2D and SPATIAL_BLEND_3D.
    /// </summary>
    [Tooltip("If the audio should play in 3D or 2D")]
    [Range(0, 1)]
    public float spatialBlend = SPATIAL_BLEND_2D;

    [SerializeField]
    [Tooltip("The effects to implement when playing audio on this setting IAudioEffect")]
    public AudioEffect[] effectObjects = new AudioEffect[0];
    #endregion

    #region Public Methods
    /// <summary>
    /// Fast Applying function for use in the audio manager.
    /// This cuts 30% off not calling the optimized set string commands
    /// </summary>
    /// <param name="audioSource">the audio source to apply settings to</param>
    /// <param name="clip">the clip to apply to this audio source</param>
    public void ApplyFast(AudioSource audioSource, AudioClip clip) {
      audioSource.clip = clip;
      // Resetting time makes a reused pooled source start its new clip from the beginning.
      audioSource.time = 0;
      audioSource.volume = volume;
    }

    /// <summary>
    /// Applies the settings in this class to the passed audio source
    /// </summary>
    /// <param name="audioSource"> the audio source to set values on</param>
    /// <param name="clip">the clip to apply to the audio source</param>
    public void Apply(AudioSource audioSource, AudioClip clip) {
      audioSource.clip = clip;
      audioSource.time = 0;
      audioSource.loop = looping;
      audioSource.volume = volume;
      // Keeps sources from starting playback by themselves when pooled objects are activated.
      audioSource.playOnAwake = false;
      audioSource.minDistance = minDistance;
      audioSource.maxDistance = maxDistance;
      audioSource.outputAudioMixerGroup = mixerGroup;
      audioSource.spatialBlend = spatialBlend;

      // Effects run last so they can override fields set above; RandomizeAudio, for one, replaces
      // volume and start time, so it needs the clip (a pool's prefab has none).
      if (clip != null) {
        ApplyEffects(audioSource);
      }
    }

    /// <summary>
    /// Runs the effects on the audio source, which holds its clip
    /// </summary>
    /// <param name="audioSource">the audio source to apply the effects to</param>
    public void ApplyEffects(AudioSource audioSource) {
      for (int i = 0; i < effectObjects.Length; i++) {
        effectObjects[i].Apply(audioSource);
      }
    }
    #endregion
  }
}
