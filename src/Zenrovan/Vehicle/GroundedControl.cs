namespace Zenrovan.Vehicle
{
    using Zenrovan.FauxPhysics;
    using UnityEngine;

    /// <summary>
    /// Handles if we are grounded in multiple capacities
    /// </summary>
    public class GroundedControl : MonoBehaviour
    {
        #region Properties

        /// <summary>
        /// Gets a value indicating whether control should be activated.
        /// </summary>
        public bool ControlGrounded { get; private set; }

        /// <summary>
        /// Gets a value indicating whether we can drive.
        /// </summary>
        public bool DriveGrounded { get; private set; }

        /// <summary>
        /// Gets a value indicating whether we are grounded.
        /// </summary>
        public bool Grounded { get; private set; }

        #endregion Properties

        #region Fields

        [Header("Springs")]
        [Tooltip("The springs that dictate if the object has control or not")]
        [SerializeField]
        private RaycastSpring[] controlSprings;

        [Tooltip("The springs that dictate if this object can move")]
        [SerializeField]
        private RaycastSpring[] driveSprings;

        [SerializeField]
        [Tooltip("The springs that dictate if the object is grounded")]
        private RaycastSpring[] groundedSprings;

        [Header("Listeners")]
        [Tooltip("The methods to invoke when we are in control")]
        [SerializeField]
        private UnityBoolEvent OnControl;

        [SerializeField]
        [Tooltip("The methods to invoke when we can drive")]
        private UnityBoolEvent OnDrive;

        [Tooltip("The methods to invoke when we are grounded")]
        [SerializeField]
        private UnityBoolEvent OnGrounded;

        #endregion Fields

        #region Methods

        private void Update()
        {
            this.SetControlGrounded();
            this.SetDriveGrounded();
            this.SetGrounded();

            // Invoke Listeners
            this.OnControl.Invoke(this.ControlGrounded);
            this.OnDrive.Invoke(this.DriveGrounded);
            this.OnGrounded.Invoke(this.Grounded);
        }

        /// <summary>
        /// Set if we are in control or not.
        /// </summary>
        private void SetControlGrounded()
        {
            for (int springIndex = 0; springIndex < this.controlSprings.Length; springIndex++)
            {
                if (!this.controlSprings[springIndex].Grounded)
                {
                    this.ControlGrounded = false;
                    return;
                }
            }

            this.ControlGrounded = true;
        }

        /// <summary>
        /// Sets if we can accelerate or not.
        /// </summary>
        private void SetDriveGrounded()
        {
            for (int springIndex = 0; springIndex < this.driveSprings.Length; springIndex++)
            {
                if (this.driveSprings[springIndex].Grounded)
                {
                    this.DriveGrounded = true;
                    return;
                }
            }

            this.DriveGrounded = false;
        }

        /// <summary>
        /// Sets if we are grounded or not.
        /// </summary>
        private void SetGrounded()
        {
            for (int springIndex = 0; springIndex < this.groundedSprings.Length; springIndex++)
            {
                if (this.groundedSprings[springIndex].Grounded)
                {
                    this.Grounded = true;
                    return;
                }
            }

            this.Grounded = false;
        }

        #endregion Methods
    }
}
