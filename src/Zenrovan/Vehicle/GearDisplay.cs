/*
 * Shows a gearbox's current gear name as UI text, replacing any inspector-assigned gearbox with
 * the one on the object tagged "Player" when auto-targeting is on.
 */
using UnityEngine;

using Zenrovan.UI;

namespace Zenrovan.Vehicle
{
    /// <summary>
    /// Displays the gear of a gearbox
    /// </summary>
    public class GearDisplay : UIDisplay
    {
        [SerializeField]
        [Tooltip("If we should auto target the player")]
        bool autoTargetPlayer;
        [SerializeField]
        [Tooltip("The gearbox we are displaying info for")]
        Gearbox targetGearbox;

        void Awake()
        {
            base.Awake();
            if (autoTargetPlayer)
            {
                targetGearbox = GameObject.FindGameObjectWithTag("Player").GetComponent<Gearbox>();
            }
            // Text is written only when the gearbox signals a gear change, so nothing is shown
            // before the first change.
            targetGearbox.onGearChanged.AddListener(() => { Display(); });
        }

        void Display()
        {
            SetDisplayText(targetGearbox.CurrentGear.name);
        }
    }

}
