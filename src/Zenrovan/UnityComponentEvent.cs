using System;
using UnityEngine;
using UnityEngine.Events;

namespace Zenrovan
{
    /// <summary>
    /// An inspector event that passes a component
    /// </summary>
    [Serializable]
    public class UnityComponentEvent : UnityEvent<Component>
    {
    }
}
