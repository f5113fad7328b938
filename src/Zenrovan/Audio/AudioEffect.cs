/*
 * Base for effects that an AudioSetting runs on a source in Apply, after setting its own fields.
 */
namespace Zenrovan.Audio {
  using UnityEngine;

  /// <summary>
  /// Interface for any sort of audio effect to apply on a certain setting
  /// </summary>
  public abstract class AudioEffect : ScriptableObject {
    public abstract void Apply(AudioSource audio);
  }
}
