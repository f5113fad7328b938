using UnityEngine;

namespace Zenrovan
{
    /// <summary>
    /// A component that knows if its object is in contact with something, what and where
    /// </summary>
    public interface IContactControl
    {
        bool Contacting { get; }
        Transform Contact { get; }
        Vector3 ContactPoint { get; }
    }
}
