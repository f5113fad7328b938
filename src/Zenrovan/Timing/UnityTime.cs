/*
 * UnityTime exposes Unity's clock as an ITimeKeeper.
 */
using UnityEngine;

namespace Zenrovan.Timing {
    [CreateAssetMenu(menuName = "Scriptable Object/Timing/Unity Time")]
    public class UnityTime : ScriptableObject, ITimeKeeper {
        public float Time { get { return UnityEngine.Time.time; } }
    }
}
