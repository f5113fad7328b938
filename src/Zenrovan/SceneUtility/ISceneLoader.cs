using System.Collections.Generic;

namespace Zenrovan.SceneUtility
{
    /// <summary>
    /// An object that decides on scenes to load additively with a <see cref="SceneBuilder"/>'s scene
    /// </summary>
    public interface ISceneLoader
    {
        /// <summary>
        /// The names of the scenes to load
        /// </summary>
        IEnumerable<string> LoadingScenes { get; }
    }
}
