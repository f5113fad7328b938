/*
 * Turns one named input axis into a scaled direction vector. For example, an axis value of 0.5
 * with power 2 and the default left axis gives (-1, 0, 0). The movement components sum several of
 * these.
 */
using Zenrovan.UserInput;
using UnityEngine;
using UnityEngine.UI;

namespace Zenrovan.Control
{
    [System.Serializable]
    public class ControlInput
    {
        [Tooltip("The key used to get the axis from cross platform input")]
        [SerializeField]
        private string axisKey = "Horizontal";
        [Tooltip("The axis that we are controlling")]
        [SerializeField]
        private Vector3 axis = Vector3.left;
        [Tooltip("The sensitivity multiplier to apply to input")]
        [SerializeField]
        private float power = 1;

        public Vector3 GetTranslatedInput(IInput input)
        {
            return input.GetAxis(axisKey) * power * axis;
        }
    }
}
