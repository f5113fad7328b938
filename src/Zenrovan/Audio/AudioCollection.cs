/*
 * Holds a set of clips and one AudioSetting, and plays a randomly chosen clip through
 * AudioManager. The clip plays at the world origin, at a transform's current position, or attached
 * to a transform. Because no key is passed, AudioManager keys each play by the chosen clip's
 * instance ID.
 */
using UnityEngine;

namespace Zenrovan.Audio {

  /// <summary>
  /// Scriptable Object with a list of audio clips to play.
  /// </summary>
  [CreateAssetMenu(menuName = "Scriptable Object/Audio/Audio Collection")]
  public class AudioCollection : ScriptableObject {

    #region Public Properties
    public AudioClip RandomClip {
      // The int overload of Random.Range excludes the upper bound, so every index from 0 to Length
      // - 1 can come up; audios must hold at least one clip.
      get { return audios[Random.Range(0, audios.Length)]; }
    }
    #endregion

    #region Serialized Private Variables
    [SerializeField, Tooltip("The setting used to play these audios")]
    private AudioSetting setting;

    [Tooltip("The audios to play")]
    [SerializeField]
    private AudioClip[] audios = null;
    #endregion

    #region Public Methods
    /// <summary>
    /// Plays a random audio clip from the collection without tracking its location
    /// </summary>
    public void PlayRandomClip() {
      AudioManager.Instance.PlayWorldAudio(RandomClip, Vector3.zero, setting);
    }

    /// <summary>
    /// Play a random audio clip on as local within the world based off the position
    /// </summary>
    /// <param name="position">the position to play the audio at</param>
    public void PlayRandomWorldClip(Transform position) {
      // Only the position at call time is used; the sound stays there if the transform moves.
      AudioManager.Instance.PlayWorldAudio(RandomClip, position.position, setting);
    }

    /// <summary>
    /// Plays a rndom audio clip on as local within the passed transform.
    /// results in audio source always being on the transform
    /// </summary>
    /// <param name="transform">the transform to track when playing</param>
    public void PlayRandomLocalClip(Transform transform) {
      // The source is parented to the transform, so it follows it.
      AudioManager.Instance.PlayLocalAudio(RandomClip, transform, setting);
    }

    /// <summary>
    /// Checks to see if this collection contains a certain clip
    /// </summary>
    /// <param name="clip">The clip to search for</param>
    /// <returns>true if the clip is within this collection</returns>
    public bool Contains(AudioClip clip) {
      // Compares through Unity's object equality; a null clip matches a null slot.
      for (int i = 0; i < audios.Length; i++) {
        if (audios[i] == clip) {
          return true;
        }
      }

      return false;
    }
    #endregion
  }
}
