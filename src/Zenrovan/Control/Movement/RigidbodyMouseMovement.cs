/*
 * Pushes its Rigidbody with local-space forces each physics step. The forces come from pointer
 * movement while Fire1 is held and from two button axes. Pointer movement is the change in pointer
 * position since the previous FixedUpdate.
 */
using UnityEngine;

namespace Zenrovan.Control.Movement
{
    [RequireComponent(typeof(Rigidbody))]
    public class RigidbodyMouseMovement : RigidbodyControl
    {
        private Rigidbody rBody;
        private Vector3 lastMousePosition;
        private Vector3 deltaMousePosition;
        private bool clickHolding;

        [Tooltip("If we should rotate when the Fire1 button is held down")]
        [SerializeField][Header("Mouse")]
        private bool mouseMovementEnabled = true;
        [Tooltip("If we should invert x movement in the opposite direction")]
        [SerializeField]
        private bool invertX = true;
        [Tooltip("If we should invert y movement in the opposite direction")]
        [SerializeField]
        private bool invertY = true;
        [Tooltip("The sensitivity of the control")]
        [SerializeField]
        private float mouseSensitivity = 1;

        [Tooltip("The x axis movement input")]
        [SerializeField][Header("Buttons")]
        private string xMovementAxis = "Horizontal";
        [Tooltip("The y axis movement input")]
        [SerializeField]
        private string yMovementAxis = "Vertical";
        [Tooltip("The sensitivity for the buttons")]
        [SerializeField]
        private float buttonSensitivity = 1;

        protected override void Awake()
        {
            base.Awake();
            rBody = GetComponent<Rigidbody>();
        }

        private void OnEnable()
        {
            // Resetting on enable keeps the first delta after re-enabling from covering all the
            // movement made while disabled.
            lastMousePosition = Input.mousePosition;
        }

        private void FixedUpdate()
        {
            deltaMousePosition = Input.mousePosition - lastMousePosition;

            //Mouse movement
            if (mouseMovementEnabled && clickHolding)
            {
                Move(deltaMousePosition * mouseSensitivity);
            }
            //Button movement
            if (Input.GetButton(xMovementAxis) || Input.GetButton(yMovementAxis))
            {
                // Both axes are read whenever either button is held, with no z component.
                Move(new Vector3(Input.GetAxis(xMovementAxis) * buttonSensitivity, Input.GetAxis(yMovementAxis) * buttonSensitivity));
            }

            if (Input.GetButton("Fire1"))
            {
                clickHolding = true;
            }
            else
            {
                clickHolding = false;
            }

            lastMousePosition = Input.mousePosition;
        }

        private void AddTorque(Vector3 power)
        {
            rBody.AddRelativeTorque(power * mouseSensitivity);
        }

        private void Move(Vector3 movement)
        {
            float x = invertX ? -movement.x : movement.x;
            float y = invertY ? -movement.y : movement.y;

            // Drops any z component. With both inverts on and sensitivity 1, a pointer delta of
            // (10, -4) gives a local force of (-10, 4, 0).
            movement = new Vector3(x,y);

            rBody.AddRelativeForce(movement);
        }
    }
}
