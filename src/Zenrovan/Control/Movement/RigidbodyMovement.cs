/*
 * Applies a force built from summed ControlInput vectors each physics step, at forcePosition and
 * in world or local space. The Rigidbody can be on this object or an ancestor. A contact checker
 * on this object can gate the force so it applies only while grounded, or only while not.
 */
using UnityEngine;

namespace Zenrovan.Control.Movement
{
    public class RigidbodyMovement : RigidbodyControl
    {
        [Tooltip("If we should translate in world or local space")]
        [SerializeField]
        private Space space;
        [Tooltip("Position to apply the force")]
        [SerializeField]
        private Transform forcePosition;
        [Tooltip("When we should enable rotation")]
        [SerializeField]
        private GroundedMode rotateWhenGrounded;

        [Tooltip("The input that will take affect on the rigidbody")]
        [SerializeField]
        private ControlInput[] controlInput;

        private Rigidbody rBody;
        private IContactControl groundedControl;

        private bool Grounded
        {
            get
            {
                // Without a contact checker the object counts as grounded, so GROUNDED mode always
                // applies force and NOT_GROUNDED never does.
                if (groundedControl != null)
                {
                    return groundedControl.Contacting;
                }

                return true;
            }
        }

        protected override void Awake()
        {
            base.Awake();

            rBody = GetComponentInParent<Rigidbody>();
            groundedControl = GetComponent<IContactControl>();

            if (!rBody)
            {
                Debug.LogError("No rigidbody attached to " + name);
            }
        }

        private void FixedUpdate()
        {
            //Should we rotate or not
            if (GroundedCheck())
            {
                Vector3 power = Vector3.zero;

                for (int i = 0; i < controlInput.Length; i++)
                {
                    power += controlInput[i].GetTranslatedInput(Input);
                }

                Move(power);
            }
        }

        private bool GroundedCheck()
        {
            switch (rotateWhenGrounded)
            {
                case GroundedMode.GROUNDED:
                    return Grounded;
                case GroundedMode.NOT_GROUNDED:
                    return !Grounded;
            }

            // Any other mode applies force regardless of contact.
            return true;
        }

        /// <summary>
        /// Called when we want to apply power to our rigidbody
        /// </summary>
        /// <param name="power">Amount of power to apply</param>
        private void Move(Vector3 power)
        {
            if(space == Space.World)
            {
                // forcePosition must be assigned. Applying the force away from the centre of mass
                // also produces torque.
                rBody.AddForceAtPosition(power, forcePosition.position);
            }
            else
            {
                // TransformVector uses this transform's rotation and scale, so local input follows
                // this object's orientation. That can differ from the Rigidbody's orientation when
                // the Rigidbody is on a parent.
                power = transform.TransformVector(power);
                rBody.AddForceAtPosition(power, forcePosition.position);
            }
        }
    }
}
