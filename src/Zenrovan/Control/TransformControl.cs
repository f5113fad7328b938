using UnityEngine;
using Zenrovan.UserInput;

namespace Zenrovan.Control
{
    /// <summary>
    /// A control that moves its transform from an input
    /// </summary>
    public abstract class TransformControl : UpdatingBehaviour
    {
        [SerializeField]
        [Tooltip("The object that gives the input")]
        private Object inputObject;

        /// <summary>
        /// The input of the control
        /// </summary>
        protected IInput Input { get; private set; }

        /// <summary>
        /// If the control takes input
        /// </summary>
        public bool InputEnabled { get; set; } = true;

        protected virtual void Awake()
        {
            Input = inputObject.Validate<IInput>();
        }
    }
}
