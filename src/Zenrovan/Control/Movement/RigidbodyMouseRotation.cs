/*
 * Spins its Rigidbody with local-space torque each physics step. The torque comes from pointer
 * movement while Fire1 is held and from three button axes. Pointer movement is the change in
 * pointer position since the previous FixedUpdate, and Rotate inverts and optionally swaps its x
 * and y parts before applying torque.
 */
using UnityEngine;

namespace Zenrovan.Control.Movement
{
    [RequireComponent(typeof(Rigidbody))]
    public class RigidbodyMouseRotation : RigidbodyControl
    {
        private Rigidbody rBody;
        private Vector3 lastMousePosition;
        private Vector3 deltaMousePosition;
        private bool clickHolding;

        [SerializeField]
        [Tooltip("If we should rotate when the Fire1 button is held down")]
        [Header("Mouse")]
        private bool mouseRotatiionEnabled = true;
        [SerializeField]
        [Tooltip("If we should invert x movement in the opposite direction")]
        private bool invertX = true;
        [Tooltip("If we should invert y movement in the opposite direction")]
        [SerializeField]
        private bool invertY = true;
        [Tooltip("If we should flip the x and y axis")]
        [SerializeField]
        private bool swapXY = true;
        [Tooltip("The sensitivity of the control")]
        [SerializeField]
        private float mouseSensitivity = 1;

        [Tooltip("The x axis rotation input")]
        [SerializeField]
        [Header("Buttons")]
        private string xRotationAxis = "Horizontal";
        [Tooltip("The y axis rotation input")]
        [SerializeField]
        private string yRotationAxis = "Vertical";
        [Tooltip("The z axis rotation input")]
        [SerializeField]
        private string zRotationAxis = "Roll";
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

            //Mouse rotation
            if (mouseRotatiionEnabled && clickHolding)
            {
                Rotate(deltaMousePosition * mouseSensitivity);
            }

            //Button rotation
            if (Input.GetButton(xRotationAxis) || Input.GetButton(yRotationAxis) || Input.GetButton(zRotationAxis))
            {
                // These values are negated here and may be negated again in Rotate. With invertX
                // on, a Horizontal value of 1 becomes -1 here and 1 again in Rotate.
                Rotate(new Vector3(-Input.GetAxis(xRotationAxis) * buttonSensitivity, -Input.GetAxis(yRotationAxis) * buttonSensitivity, -Input.GetAxis(zRotationAxis) * buttonSensitivity));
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

        private void Rotate(Vector3 rotation)
        {
            float x = invertX ? -rotation.x : rotation.x;
            float y = invertY ? -rotation.y : rotation.y;

            // Swapping maps horizontal pointer motion to torque about local y, and vertical motion
            // to local x. With both inverts on and swapXY, a delta of (10, 0) gives torque (0,
            // -10, 0). The z part, from the Roll axis, passes through unchanged.
            rotation = swapXY ? new Vector3(y, x, rotation.z) : new Vector3(x, y, rotation.z);

            rBody.AddRelativeTorque(rotation);
        }
    }
}
