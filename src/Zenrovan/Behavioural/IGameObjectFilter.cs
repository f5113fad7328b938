using UnityEngine;

namespace Zenrovan.Behavioural
{
    /// <summary>
    /// Decides if a detected object is of interest
    /// </summary>
    public interface IGameObjectFilter
    {
        bool IsInteresting(GameObject gameObject);
    }
}
