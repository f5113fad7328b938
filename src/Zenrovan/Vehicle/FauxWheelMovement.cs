using UnityEngine;
using Zenrovan.FauxPhysics;

namespace Zenrovan.Vehicle
{
    public class FauxWheelMovement : MonoBehaviour
    {
        public bool Gripping { get; set; }
        [Tooltip("The spring that is connected to this wheel")]
        [SerializeField]
        RaycastSpring spring;
        /// <summary>
        /// Angular speed used to drive the object
        /// </summary>
        float angularMovement;
        /// <summary>
        /// The distance around the wheel
        /// </summary>
        float circumference;
        /// <summary>
        /// The diameter of the wheel
        /// </summary>
        [Tooltip("The diameter of the wheel")]
        [SerializeField]
        float diameter = 1;
        /// <summary>
        /// The angle of the wheel at which is currently steering
        /// </summary>
        float steerAngle;
        /// <summary>
        /// If the wheels we move to drive the object or just pretend to (for steering forexample)
        /// </summary>
        [Tooltip("If the wheel responds to drive or simply moves with the object ie. steering")]
        [SerializeField]
        bool driveWheel;
        /// <summary>
        /// If this wheel will roll constantly and change friction with drive
        /// </summary>
        [SerializeField]
        [Tooltip("If this wheel will turn with the speed of the object")]
        bool rollingWheel;
        /// <summary>
        /// The mass of the steer wheel, this affects the angular velocity
        /// </summary>
        [Tooltip("The mass of the wheel, this affects its momentum")]
        [SerializeField]
        float mass = 5;
        /// <summary>
        /// The multiplier applied to the steering input
        /// </summary>
        [SerializeField]
        [Tooltip("Multiplies the steering input by this number, useful for reversing the movement, or damping it")]
        float steerInputMultiplier = 1;
        /// <summary>
        /// The rigidbody of the object we are riding on 
        /// </summary>
        Rigidbody rBody;
        /// <summary>
        /// The speed tracker of our rigidbody
        /// </summary>
        RigidbodyVehicleExtension speedMonitor;
        /// <summary>
        /// The simulator of our object
        /// </summary>
        Motor motorSimulator;
        /// <summary>
        /// The rigidbody axis that the wheel spins around
        /// </summary>
        [Tooltip("The axis to spin the wheels around")]
        [SerializeField]
        Vector3 rollAxis = Vector3.right;
        /// <summary>
        /// The axis that the wheel steers around
        /// </summary>
        [Tooltip("The axis to use for turning")]
        [SerializeField]
        Vector3 turnAxis = Vector3.up;
        /// <summary>
        /// The steering direction of our wheel
        /// </summary>
        Vector3 steerDirection = Vector3.forward;
        [SerializeField]
        [Tooltip("If we should use the rigidbody direction rather than our own")]
        bool useRigidbodyTransformDirection = true;
        /// <summary>
        /// The full circumferences of our wheel
        /// </summary>
        const float FULL_ROTATION = 360;
        /// <summary>
        /// The particle system to use for smoking out the vehicle
        /// </summary>
        [Tooltip("Particle system to use for the smoke effect")]
        [SerializeField]
        ParticleSystem smokeEffect;
        /// <summary>
        /// The amount of smoke to emit at max, this is mutliplied off power and slide value
        /// </summary>
        [Tooltip("The emission to set for any smoke particle listeners")]
        [SerializeField]
        float smokeAmount = 10;
        /// <summary>
        /// The multiplier to apply to smoke when sliding
        /// </summary>
        [Tooltip("The multiplier to apply to sliding smoke from sliding")]
        [SerializeField]
        float slideSmokeMultiplier = 1;
        /// <summary>
        /// The count of particles that need to be met in order to emit
        /// </summary>
        [Tooltip("The min amount of smoke to produce")]
        [SerializeField]
        float minSmokeEmission = 5;

        void Awake()
        {
            rBody = GetComponentInParent<Rigidbody>();
            speedMonitor = GetComponentInParent<RigidbodyVehicleExtension>();
            motorSimulator = GetComponentInParent<Motor>();
            circumference = diameter * Mathf.PI;
            if (smokeEffect)
            {
                smokeEffect.SetEmissionRate(0);
            }
            if (driveWheel)
            {
                Gripping = true;
            }
        }
        void Update()
        {
            if (rollingWheel)
            {
                UpdateSpeed(speedMonitor.Speed, speedMonitor.LocalVelocity);
                transform.Rotate(rollAxis, angularMovement * Time.deltaTime);
                if (!Gripping)
                {
                    angularMovement -= (angularMovement / mass);
                }
            }
        }
        /// <summary>
        /// Updates movement based off current speed
        /// </summary>
        public void UpdateSpeed(float speed, Vector3 localVelocity)
        {
            if (driveWheel)
            {
                if (speedMonitor.MaxSpeed != 0)
                {
                    angularMovement = (motorSimulator.TorquePoint * speedMonitor.MaxSpeed / circumference) * FULL_ROTATION;
                }
                else
                {
                    angularMovement = Vector3.Project(localVelocity, steerDirection).magnitude / circumference * FULL_ROTATION;
                }
                if (spring.Grounded)
                {
                    //emit smoke based off input speed and difference and slide speed
                    float amountToEmit = smokeAmount * (motorSimulator.TorquePoint * (speedMonitor.MaxSpeed - speed) - 1)
                        + Mathf.Abs(localVelocity.x) * slideSmokeMultiplier;
                    if (amountToEmit > minSmokeEmission)
                    {
                        if (smokeEffect)
                        {
                            smokeEffect.SetEmissionRate(amountToEmit);
                        }
                    }
                    //just in case disable before we start slide emission
                    else
                    {
                        DisableEffects();
                    }
                }
                else
                {
                    DisableEffects();
                }
            }
            else
            {
                angularMovement = Vector3.Project(localVelocity, steerDirection).magnitude / circumference * FULL_ROTATION;
            }
            angularMovement = localVelocity.z > 0 ? angularMovement : -angularMovement;
        }
        /// <summary>
        /// Rotates our wheel based off our given angle 
        /// </summary>
        public void UpdateDirection(float angle)
        {
            angle *= steerInputMultiplier;
            float difference = angle - steerAngle;
            if (useRigidbodyTransformDirection)
            {
                transform.RotateAround(transform.position, rBody.transform.TransformDirection(turnAxis), difference);
            }
            else
            {
                transform.RotateAround(transform.position, transform.TransformDirection(turnAxis), difference);
            }
            steerAngle = angle;
        }

        private void DisableEffects()
        {
            if (smokeEffect)
            {
                smokeEffect.SetEmissionRate(0);
            }
        }
    }
}
