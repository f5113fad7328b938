using System;
using UnityEngine.Events;

namespace Zenrovan
{
    /// <summary>
    /// An inspector event that passes a float
    /// </summary>
    [Serializable]
    public class UnityFloatEvent : UnityEvent<float>
    {
    }
}
