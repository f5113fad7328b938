/*
 * Moves the object on each elected update by the sum of its control inputs, expressed in the
 * pivot's axes. When enabled, non-zero input is scaled by distance from the pivot. With no input,
 * the last movement either decays gradually or stops at once.
 */
using UnityEngine;

namespace Zenrovan.Control.Movement
{
    public class TransformMovement : TransformControl
    {
        [SerializeField]
        [Header("Control")]
        [Tooltip("The pivot that we are connected to, uses this transform by default")]
        private Transform pivot;
        [Tooltip("All of the movement controls to implement")]
        [SerializeField]
        private ControlInput[] movementControls;

        public Transform Pivot => pivot ? pivot : transform;
        public float PivotDistance { get; private set; }

        [Header("Sensitivity")]
        [SerializeField]
        [Tooltip("If the sensitivity should increse with the distance from the pivot")]
        private bool increaseSensitivityWithDistance;
        [Tooltip("The max increase increase in sensitivity")]
        [SerializeField]
        private float maxSensitivity = 5;
        [SerializeField]
        [Tooltip("The distance for max sensitivity")]
        private float maxSensitivityDistance = 100;

        [Header("Physics")]
        [SerializeField]
        [Tooltip("If the rotation should carry momentum when the user stops the gesture")]
        private bool carryMomentum;
        [SerializeField]
        [Tooltip("The friction to apply to momentum after movement stops")]
        private float drag = 0.05f;

        private Vector3 lastTranslation;

        public override void ElectedUpdate()
        {
            // Without a pivot this is the object's own transform, so the distance is zero and
            // distance scaling leaves input unchanged.
            PivotDistance = Vector3.Distance(transform.position, Pivot.position);

            Vector3 translation = Vector3.zero;

            //Get all of the axis for controls
            for (int i = 0; i < movementControls.Length; i++)
            {
                translation += movementControls[i].GetTranslatedInput(Input);
            }

            if (translation != Vector3.zero)
            {
                translation = IncreaseSensitivity(translation);
            }
            else
            {
                translation = EaseMovement(lastTranslation);
            }

            // Stores the scaled or eased value, so momentum decays from the movement actually
            // applied.
            lastTranslation = translation;

            // Translate relative to Pivot reads the vector in the pivot's local axes.
            transform.Translate(translation, Pivot);
        }

        public Vector3 EaseMovement(Vector3 movement)
        {
            //Carry momentum
            if (carryMomentum)
            {
                // Divided once per update, not per second. With drag 0.05, a movement of 1 becomes
                // about 0.952, then 0.907, shrinking toward zero without reaching it.
                movement = movement / (1 + drag);
            }
            else
            {
                movement = new Vector3(0, 0);
            }

            return movement;
        }

        public Vector3 IncreaseSensitivity(Vector3 movement)
        {
            if (increaseSensitivityWithDistance)
            {
                // Mathf.Lerp clamps its factor, so the multiplier runs from 1 at the pivot to
                // maxSensitivity at maxSensitivityDistance and beyond. With the defaults, 50 units
                // away gives 3.
                movement *= Mathf.Lerp(1, maxSensitivity, PivotDistance / maxSensitivityDistance);
            }

            return movement;
        }

    }
}
