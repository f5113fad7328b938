using UnityEngine;
using UnityEngine.Events;

namespace Zenrovan.Control
{
    /// <summary>
    /// Base of the objects that can be selected by the pointer, holds the selected state and its events
    /// </summary>
    public class Selectable : BaseMonoBehaviour
    {
        [Tooltip("Listeners for when this object is selected")]
        [SerializeField]
        private UnityEvent onSelect;
        [Tooltip("Listeners for when this object is released")]
        [SerializeField]
        private UnityEvent onRelease;

        public bool Selected { get; protected set; }

        protected void OnSelect()
        {
            onSelect.Invoke();
        }

        protected void OnRelease()
        {
            onRelease.Invoke();
        }
    }
}
