using System;
using UnityEngine;
using UnityEngine.Events;

namespace Zenrovan
{
    /// <summary>
    /// An inspector event that passes a component and a float
    /// </summary>
    [Serializable]
    public class UnityComponentFloatEvent : UnityEvent<Component, float>
    {
    }
}
