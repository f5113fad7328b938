/*
 * Places the object at a rest position plus the summed control inputs on each elected update, so
 * releasing all input returns it to rest. With lerping on, each update covers lerpMultiplier times
 * deltaTime of the remaining gap, about 1.6% at multiplier 1 and 60 frames per second.
 */
using UnityEngine;

namespace Zenrovan.Control.Movement
{
    public class TransformExactMovement : TransformControl
    {
        [Header("Control")]
        [SerializeField]
        [Tooltip("If we should lerp the movement")]
        private bool lerpMovement = true;
        [Tooltip("All of the movement controls to implement")]
        [SerializeField]
        private ControlInput[] movementControls;
        [SerializeField]
        [Tooltip("The multiplier to lerp by")]
        private float lerpMultiplier = 1;

        private Vector3 defaultPosition;
        /// <summary>
        /// Start records the starting position as the rest position, overwriting any value set here
        /// before Start runs.
        /// </summary>
        public Vector3 DefaultPosition { set { defaultPosition = value; } }

        private void Start()
        {
            defaultPosition = transform.position;
        }

        public override void ElectedUpdate()
        {
            Vector3 translation = defaultPosition;

            if (InputEnabled)
            {
                //Get all of the axis for controls
                for (int i = 0; i < movementControls.Length; i++)
                {
                    translation += movementControls[i].GetTranslatedInput(Input);
                }
            }

            transform.position = lerpMovement ? Vector3.Lerp(transform.position, translation, lerpMultiplier * Time.deltaTime) : translation;
        }
    }
}
