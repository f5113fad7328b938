using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityStandardAssets.CrossPlatformInput;

namespace Zenrovan.UserInput
{

    /// <summary>
    /// Gets pointer update
    /// </summary>
    public class PointerEventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerUpHandler, IPointerDownHandler
    {

        [Tooltip("If we should check the pointer enter event")]
        [SerializeField]
        private bool checkPointerEnter;
        [SerializeField]
        [Tooltip("If we should check the pointer exit event")]
        private bool checkPointerExit;
        [Tooltip("If we should check the pointer exit event")]
        [SerializeField]
        private bool checkPointerDown;
        [Tooltip("If we should check the pointer up event")]
        [SerializeField]
        private bool checkPointerUp;
        [Tooltip("Filters used for blocking the event")]
        [SerializeField]
        private PointerFilter[] filters;
        [Tooltip("When the filter allows the event to occur")]
        [SerializeField]
        public UnityEvent onEvent;

        // If we have released the pointer
        private bool hasReleased = true;

        // Checks each filter, if it returns false return else fire the unity event
        public void CheckFilters()
        {
            //For each filter call Check()
            for (int i = 0; i < filters.Length; i ++)
            {
                if (!filters[i].Check(gameObject))
                {
                    return;
                }
            }
            //Fire the input event
            onEvent.Invoke();
            //Make sure we don't rapid fire
            hasReleased = false;
        }

        /// <summary>
        /// Triggers when the pointer enters this button
        /// </summary>
        /// <param name="eventData"></param>
        public void OnPointerEnter(PointerEventData eventData)
        {
            if (checkPointerEnter && hasReleased)
            {
                CheckFilters();
            }
        }

        /// <summary>
        /// Triggers when the pointer exits this button
        /// </summary>
        /// <param name="eventData"></param>
        public void OnPointerExit(PointerEventData eventData)
        {
            if (checkPointerExit && hasReleased)
            {
                CheckFilters();
            }
        }

        /// <summary>
        /// Triggers on pointer down
        /// </summary>
        /// <param name="eventData"></param>
        public void OnPointerDown(PointerEventData eventData)
        {
            if (checkPointerDown)
            {
                CheckFilters();
            }
        }

        /// <summary>
        /// Triggers on pointer up
        /// </summary>
        /// <param name="eventData"></param>
        public void OnPointerUp(PointerEventData eventData)
        {
            if (checkPointerUp)
            {
                CheckFilters();
            }
            hasReleased = true;
        }
    }
}
