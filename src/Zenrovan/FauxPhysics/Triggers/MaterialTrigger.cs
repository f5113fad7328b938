/*
 * Fires a UnityEvent chosen by the physic material of a collider that enters this trigger, after
 * the base filters accept it. Enter messages are routed by is2D, and the material table is built
 * once in Awake.
 */
using Zenrovan.FauxPhysics.Triggers;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Zenrovan.FauxPhysics.Triggers
{
    public class MaterialTrigger : TriggerBase
    {
        [Tooltip("All of the triggers for each material")]
        [SerializeField] private MaterialEvent[] materialTriggers;

        private Dictionary<PhysicMaterial, MaterialEvent> materialEvents = new Dictionary<PhysicMaterial, MaterialEvent>();

        private void Awake()
        {
            // Dictionary.Add throws on a repeated or null material, so each material may appear
            // once.
            for (int i = 0; i < materialTriggers.Length; i++)
                materialEvents.Add(materialTriggers[i].material, materialTriggers[i]);
        }

        private void OnTriggerEnter(Collider collider)
        {
            if (!is2D)
                OnEnter(collider);
        }

        private void OnTriggerEnter2D(Collider2D collider)
        {
            if (is2D)
                OnEnter(collider);
        }

        protected virtual bool OnEnter(Component collider)
        {
            if (debug)
                print("Trigger entered on " + name + " by " + collider.name + " and filtering = " + CheckFilters(collider.gameObject));

            if (!CheckFilters(collider.gameObject))
                return false;

            // A Collider2D is not a Collider, so 2D entries stop here and return false after
            // passing the filters.
            var collision = collider as Collider;
            if (collision == null)
                return false;

            // Colliders with no material, or with one not in the table, still return true with no
            // event.
            if (collision.sharedMaterial != null && materialEvents.ContainsKey(collision.sharedMaterial))
                materialEvents[collision.sharedMaterial].onMaterialEntered.Invoke();

            return true;
        }

        [System.Serializable]
        private class MaterialEvent
        {
            [Tooltip("Material to react to")]
            public PhysicMaterial material;
            [Tooltip("When we collide with the given material")]
            public UnityEvent onMaterialEntered;
        }
    }
}
