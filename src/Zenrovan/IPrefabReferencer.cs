using UnityEngine;

namespace Zenrovan
{
    /// <summary>
    /// A component that refers to a prefab that can be set from outside
    /// </summary>
    public interface IPrefabReferencer
    {
        GameObject Prefab { get; set; }
    }
}
