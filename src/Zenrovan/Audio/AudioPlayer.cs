/*
 * Forwards play and fade requests to AudioManager.Instance, using its own transform for position
 * and its own AudioSetting and fadeTime. Keys decide what counts as the same sound: a clip's
 * instance ID for single clips and the collection's instance ID for random picks. The IfNotPlaying
 * methods therefore skip while that key is alive, and the fade-out methods use the same key to
 * find the source to fade.
 */
namespace Zenrovan.Audio {
  using UnityEngine;

  /// <summary>
  /// Plays an audio clip in the AudioManager
  /// </summary>
  public class AudioPlayer : MonoBehaviour {

    /// <summary>
    /// The space which the audio can be played in
    /// </summary>
    public enum AudioSpace {
      LOCAL,
      WORLD
    }

    #region Serialized Private Variables
    [Tooltip("The current setting for this audio player")]
    [SerializeField]
    private AudioSetting setting = null;

    /// <summary>
    /// Passed as fadeTime to AudioManager.FadeAudio, where the step size makes a change of 1 in
    /// volume take about this long; a change of 0.5 takes half as long.
    /// </summary>
    [Tooltip("The time that it takes to fade from 0f - 1f volume")]
    [SerializeField]
    private float fadeTime = 2f;
    #endregion

    #region Public Methods

    /// <summary>
    /// Plays an audio clip local to this player
    /// </summary>
    /// <param name="clip">the audio clip to play</param>
    public void PlayLocalAudio(AudioClip clip) {
      PlayLocal(clip, clip.GetInstanceID());
    }

    /// <summary>
    /// Plays a specific audio clip local to this player
    /// </summary>
    /// <param name="clip">the clip to play</param>
    /// <param name="key">the key to help stop the audio from duplicating</param>
    public void PlayLocal(AudioClip clip, int key = 0) {
      // Key 0 lets AudioManager fall back to the clip's instance ID.
      AudioManager.Instance.PlayLocalAudio(clip, transform, setting, key);
    }

    /// <summary>
    /// Play an audio clip on the map based off of the audio player world position
    /// </summary>
    /// <param name="clip">the clip to play on the map</param>
    public void PlayWorldAudio(AudioClip clip) {
      PlayWorld(clip, clip.GetInstanceID());
    }

    /// <summary>
    /// Plays a specific audio clip
    /// </summary>
    /// <param name="clip">the clip to play</param>
    /// <param name="key">the key to prevent duplicates playing</param>
    public void PlayWorld(AudioClip clip, int key) {
      AudioManager.Instance.PlayWorldAudio(clip, transform.position, setting, key);
    }

    /// <summary>
    /// Plays a random audio clip from the collection on this player as a local source
    /// </summary>
    /// <param name="audioCollection">the collection to work off of</param>
    public void PlayRandomLocalAudio(AudioCollection audioCollection) {
      // Keyed by the collection, not the clip, so any clip from it counts as the same sound for
      // IsPlaying and fades.
      PlayLocal(audioCollection.RandomClip, audioCollection.GetInstanceID());
    }

    /// <summary>
    /// Plays a random audio clip from the collection on this player within the world
    /// </summary>
    /// <param name="audioCollection">the collection to use</param>
    public void PlayRandomWorldAudio(AudioCollection audioCollection) {
      PlayWorld(audioCollection.RandomClip, audioCollection.GetInstanceID());
    }

    /// <summary>
    /// Plays a world audio clip if it is not already playing
    /// </summary>
    /// <param name="clip"></param>
    public void PlayWorldAudioIfNotPlaying(AudioClip clip) {
      // This is the same key PlayWorldAudio uses, so a clip already playing through it is skipped.
      int key = clip.GetInstanceID();
      if (!AudioManager.Instance.IsPlaying(key)) {
        PlayWorld(clip, key);
      }
    }

    /// <summary>
    /// Plays a random audio clip if we are not playing an audio clip already
    /// </summary>
    /// <param name="audioCollection">the collection to use as audio</param>
    public void PlayRandomWorldAudioIfNotPlaying(AudioCollection audioCollection) {
      // Checks the collection key used by PlayRandomWorldAudio; clips that AudioCollection plays
      // on its own are keyed by clip and are not seen here.
      int key = audioCollection.GetInstanceID();
      if (!AudioManager.Instance.IsPlaying(key)) {
        PlayRandomWorldAudio(audioCollection);
      }
    }

    /// <summary>
    /// Fades a certain audio clip in from silence
    /// </summary>
    /// <param name="audio">the clip to fade in</param>
    public void FadeToAudio(AudioClip audio) {
      int key = audio.GetInstanceID();
      // Plays the clip locally under its instance ID key, then fades the returned source from 0
      // toward setting.volume over fadeTime.
      AudioSource source = AudioManager.Instance.PlayLocalAudio(audio, transform, setting, key);
      source.volume = 0;
      AudioManager.Instance.FadeAudio(source, key, setting.volume, fadeTime);
    }

    /// <summary>
    /// Fades out an audio if it is in the AudioManager
    /// </summary>
    /// <param name="audio">the audio clip to fade out</param>
    public void FadeOutAudio(AudioClip audio) {
      // Fading to 0 makes AudioManager kill the sound when the fade ends.
      FadeAudio(audio.GetInstanceID(), 0);
    }

    /// <summary>
    /// Fades out an audio collection if it is in the AudioManager
    /// </summary>
    /// <param name="audioCollection">the collection to fade out</param>
    public void FadeOutAudioCollection(AudioCollection audioCollection) {
      FadeAudio(audioCollection.GetInstanceID(), 0);
    }

    /// <summary>
    /// Fades an audio clip to the given volume
    /// </summary>
    /// <param name="key">the key to check for</param>
    /// <param name="volume">the volume to get to</param>
    public void FadeAudio(int key, float volume) {
      // Nothing happens when no sound is alive under the key.
      AudioSource source = AudioManager.Instance.GetAudioSource(key);
      if (source != null) {
        AudioManager.Instance.FadeAudio(source, key, volume, fadeTime);
      }
    }

    /// <summary>
    /// Fades an audio clip in and out
    /// </summary>
    /// <param name="clip">the clip to play</param>
    /// <param name="fromVolume">the volume to start at</param>
    /// <param name="toVolume">the volume to end at</param>
    /// <param name="space">the audio space to play within</param>
    /// <param name="key">the key to help differenciate audio</param>
    public void FadeAudio(AudioClip clip, float fromVolume, float toVolume, AudioSpace space, int key = 0) {
      AudioSource source;
      if (space == AudioSpace.WORLD) {
        // WORLD plays at the current position and stays there; LOCAL parents the source to this
        // transform.
        source = AudioManager.Instance.PlayWorldAudio(clip, transform.position, setting, key);
      } else {
        source = AudioManager.Instance.PlayLocalAudio(clip, transform, setting, key);
      }

      // The source starts at fromVolume, overriding the setting volume written by ApplyFast, and
      // the fade begins from there.
      source.volume = fromVolume;
      AudioManager.Instance.FadeAudio(source, key, toVolume, fadeTime);
    }
    #endregion
  }
}
