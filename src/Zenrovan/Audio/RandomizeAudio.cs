/*
 * Audio effect that overrides a source's volume and start time with values from two ranges when a
 * setting's Apply runs.
 */
namespace Zenrovan.Audio {
  using UnityEngine;

  /// <summary>
  /// Adds a bit of randomization to an audio source.
  /// Can randomize position and volume.
  /// </summary>
  [CreateAssetMenu(menuName = "Scriptable Object/Audio/Randomize Effect")]
  public class RandomizeAudio : AudioEffect {

    #region Private Variables
    [RangedVector(0, 1)]
    [SerializeField]
    private Vector2 startPositionRange = Vector2.zero;

    [SerializeField]
    [RangedVector(0, 1)]
    public Vector2 volumeRange = new Vector2(1, 1);
    #endregion

    #region Public Methods
    public override void Apply(AudioSource audio) {
      audio.volume = volumeRange.Range();
      // A start fraction of 0.5 on a 4 s clip starts playback at 2 s; audio.clip must already be
      // set.
      audio.time = (startPositionRange.Range() * audio.clip.length);
    }
    #endregion
  }
}
