/*
 * Resolves the serialized input object into an IInput on Awake and exposes it to subclasses; its
 * Update drives the sibling ArcadeVehicleController: "Vertical" forward accelerates through the
 * Motor's power (the raw input without a Motor), backward brakes or reverses, "Horizontal" turns.
 */
using System;
using UnityEngine;

namespace Zenrovan.Vehicle
{
    public class ArcadeControls : MonoBehaviour
    {
        [Tooltip("The input to use")]
        [SerializeField] UnityEngine.Object input;

        protected Zenrovan.UserInput.IInput Input {get; private set;}

        private ArcadeVehicleController controller;
        private Motor motor;

        private void Awake()
        {
            Input = input.Validate<Zenrovan.UserInput.IInput>();
            controller = GetComponent<ArcadeVehicleController>();
            motor = GetComponent<Motor>();
        }

        // Update is called once per frame
        private void Update()
        {
            float vertical = Input.GetAxis("Vertical");

            if (vertical > 0)
                controller.Accelerate(motor ? motor.CalculatePower(vertical, controller.SpeedRatio) : vertical);
            else
                controller.ContextBrake(-vertical);

            controller.Turn(Input.GetAxis("Horizontal"));
        }
    }
}
