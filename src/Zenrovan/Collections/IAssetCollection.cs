using UnityEngine;

namespace Zenrovan.Collections {
  /// <summary>
  /// A collection of assets that hands out random ones
  /// </summary>
  public interface IAssetCollection {
    int Count { get; }

    object GetRandom();

    object GetRandom(System.Random random);

    /// <summary>
    /// Applies a random asset to the object
    /// </summary>
    void Apply(GameObject obj);
  }
}
