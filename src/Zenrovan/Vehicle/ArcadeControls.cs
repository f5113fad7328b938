/*
 * Resolves the serialized input object into an IInput on Awake and exposes it to subclasses; its
 * Update does nothing.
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

        private void Awake()
        {
            Input = input.Validate<Zenrovan.UserInput.IInput>();
        }

        // Update is called once per frame
        private void Update()
        {

        }
    }
}
