using System;
using UnityEngine;
using UnityEngine.Events;

namespace Zenrovan
{
    /// <summary>
    /// An inspector event that passes a transform
    /// </summary>
    [Serializable]
    public class UnityTransformEvent : UnityEvent<Transform>
    {
    }
}
