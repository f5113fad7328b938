using UnityEngine;
using UnityEngine.UI;

namespace Zenrovan.Vehicle
{
    [RequireComponent(typeof(Slider))]
    public class BoostDisplay : MonoBehaviour
    {
        /// <summary>
        /// The cached slider
        /// </summary>
        Slider boostSlider;
        /// <summary>
        /// The motor boost that we are displaying a value for
        /// </summary>
        [SerializeField]
        [Tooltip("The motor boost that we are displaying level for")]
        Motor motorBoost;
        /// <summary>
        /// If we are targetting the player
        /// </summary>
        [SerializeField]
        [Tooltip("If we should target the player motor")]
        bool targetPlayer;

        void Awake()
        {
            boostSlider = GetComponent<Slider>();
            if (targetPlayer)
            {
                motorBoost = GameObject.FindWithTag("Player").GetComponent<Motor>();
                if (!motorBoost)
                {
                    Debug.LogError(gameObject.name + " is trying to find a MotorBoost component on the player but the player does not have one");
                }
            }
        }

        void Update()
        {
            //display the ratio of the boost
            if (motorBoost)
            {
                boostSlider.value = motorBoost.BoostLevel / motorBoost.MaxBoost;

            }
        }
    }
}
