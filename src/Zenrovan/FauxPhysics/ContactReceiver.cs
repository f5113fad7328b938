/*
 * Shows, hides or moves a target GameObject based on another object's contact state. The inspector
 * field holds any Object, which Validate resolves to an IContactControl on inspector edits and in
 * Awake. Each physics step then applies the chosen action using Contacting or ContactPoint.
 */
namespace Zenrovan.FauxPhysics
{
    using UnityEngine;

    /// Description: Receives contact events from a contact controller
    public class ContactReceiver : MonoBehaviour
    {
        #region Fields
        [SerializeField] [Tooltip("The object that is checking for contact info")] Object contactControl;
        [SerializeField] [Tooltip("The action that we want to take with raycast info")] ContactAction contactAction = ContactAction.ENABLE;
        [SerializeField] [Tooltip("The object the action is taken on")] GameObject target;
        #endregion

        #region Properties
        private IContactControl ContactContol
        {
            get;
            set;
        }
        #endregion

        #region Methods
        void Awake()
        {
            // OnValidate runs only in the editor, so Awake repeats the resolution at runtime.
            OnValidate();
        }
                        
        void OnValidate()
        {
            this.ContactContol = contactControl.Validate<IContactControl>();
        }

        void FixedUpdate()
        {
            UpdateReceiver();
        }

        private void UpdateReceiver()
        {
            switch (contactAction)
            {
                case ContactAction.ENABLE:
                target.SetActive(this.ContactContol.Contacting);
                break;
                case ContactAction.DISABLE:
                target.SetActive(!ContactContol.Contacting);
                break;
                case ContactAction.MOVE_TO:
                // Copies ContactPoint every step, whether or not Contacting is set.
                target.transform.position = ContactContol.ContactPoint;
                break;
            }
        }
        #endregion
        #region Enums
        private enum ContactAction
        {
            ENABLE, DISABLE, MOVE_TO
        }
        #endregion
    }
}
