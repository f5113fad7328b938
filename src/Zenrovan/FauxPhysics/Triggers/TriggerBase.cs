/*
 * The shared ground of the trigger components: whether the trigger works with 2D or 3D physics, and
 * the layers it reacts to. Subclasses declare their own Awake and physics callbacks.
 */
using UnityEngine;

namespace Zenrovan.FauxPhysics.Triggers
{
    /// <summary>
    /// Base of the triggers: dimension and layer filter
    /// </summary>
    public abstract class TriggerBase : BaseMonoBehaviour
    {
        /// <summary>
        /// If the trigger uses 2D physics
        /// </summary>
        [Tooltip("If the trigger uses 2D physics")]
        [SerializeField]
        protected bool is2D;

        /// <summary>
        /// The layers that set off the trigger
        /// </summary>
        [Tooltip("The layers that set off the trigger")]
        [SerializeField]
        protected LayerMask layerFilter;

        /// <summary>
        /// If the object passes the filters of this trigger
        /// </summary>
        /// <param name="other">The object to check</param>
        protected bool CheckFilters(GameObject other)
        {
            return layerFilter.ContainsLayer(other.layer);
        }

        /// <summary>
        /// The collider of this trigger, 2D or 3D as set
        /// </summary>
        protected Component GetTrigger()
        {
            return is2D ? (Component)GetComponent<Collider2D>() : GetComponent<Collider>();
        }
    }
}
