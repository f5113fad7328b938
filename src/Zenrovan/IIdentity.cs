using UnityEngine;

namespace Zenrovan
{
    /// <summary>
    /// An object in the scene that represents an <see cref="Entity"/>
    /// </summary>
    public interface IIdentity
    {
        GameObject RepresentedObject { get; }
        Entity Key { get; }
    }
}
