using System;
using UnityEngine.Events;

namespace Zenrovan
{
    /// <summary>
    /// An inspector event that passes a bool
    /// </summary>
    [Serializable]
    public class UnityBoolEvent : UnityEvent<bool>
    {
    }
}
