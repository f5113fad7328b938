/*
 * Fires a configured event when the ground under the object changes to a given physic material,
 * reusing the downward ray of the grounded check. The base FixedUpdate casts and fills hit, then
 * this class compares the hit collider's shared material with the last one seen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Zenrovan.FauxPhysics
{
    public class GroundSubstanceReactions : RaycastGroundedControl
    {
        [Tooltip("All of the reactions that will occur")]
        [SerializeField] private SubstanceReaction[] substanceReactions;
        private Dictionary<PhysicMaterial, SubstanceReaction> reactions = new Dictionary<PhysicMaterial, SubstanceReaction>();

        public PhysicMaterial CurrentSubstance { get; private set; }

        private void Awake()
        {
            // Builds the lookup once; a repeated material or a null material makes Dictionary.Add
            // throw.
            for (int i = 0; i < substanceReactions.Length; i++)
                reactions.Add(substanceReactions[i].substance, substanceReactions[i]);
        }

        protected override void FixedUpdate()
        {
            base.FixedUpdate();

            // The remembered material changes only while something is hit, so leaving the ground
            // keeps it: grass, then air, then grass again fires the grass event just once.
            if (hit.collider && hit.collider.sharedMaterial != CurrentSubstance)
            {
                CurrentSubstance = hit.collider.sharedMaterial;

                if (CurrentSubstance != null && reactions.ContainsKey(CurrentSubstance))
                    reactions[CurrentSubstance].onEnterSubstance.Invoke();
            }
        }

        [System.Serializable]
        private class SubstanceReaction
        {
            [Tooltip("The substance that we will be entering")]
            public PhysicMaterial substance;

            [Tooltip("Methods to invoke when we enter the selected substance")]
            public UnityEvent onEnterSubstance;
        }
    }
}
