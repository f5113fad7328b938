/*
 * Shared base for Rigidbody controls. At Awake it resolves an inspector object into IInput and
 * collects the Rigidbody, plus the contact checkers on this object and its children.
 */
using Zenrovan.UserInput;
using UnityEngine;

namespace Zenrovan.Control
{
    public abstract class RigidbodyControl : MonoBehaviour
    {
        [Tooltip("If we should debug this component")]
        [SerializeField][Header("Input")]

        protected bool debug;

        [Tooltip("Object to generate input values from, must inherit IInput")]
        [SerializeField]
        private Object inputObject;
        protected IContactControl[] groundedControls;
        public IInput Input { get; set; }
        public Rigidbody Rigidbody { get; private set; }

        protected virtual void Awake()
        {
            OnValidate();
            Rigidbody = GetComponent<Rigidbody>();
            groundedControls = GetComponentsInChildren<IContactControl>();
        }

        private void OnValidate()
        {
            //Input must be validated
            if (inputObject)
            {
                Input = inputObject.GetAs<IInput>();

                // An object that does not provide IInput is cleared from the field, leaving Input
                // null. With no object set, Input is untouched, so code can assign it through the
                // public setter.
                if (Input == null)
                {
                    inputObject = null;
                    return;
                }
            }
        }
    }
}
