using UnityEngine;
namespace Zenrovan.Vehicle
{
    public class ArcadeVehicleController : RigidbodyVehicleExtension
    {
        /// <summary>
        /// The point of our acceleration, simulates the vehicle pulling the object with the front wheels, if the point is lower than the center mass, it will twist the object up and down
        /// </summary>
        [Tooltip("The point of the object that we apply the acceleration to, place slighty below and forward of the center of the object")]
        [SerializeField]
        Transform accelerationPoint;

        /// <summary>
        /// The direction of our acceleration
        /// </summary>
        public Vector3 AccelerationDirection { get; private set; }
        /// <summary>
        /// The amount of drag at a certain speed
        /// </summary>
        [SerializeField]
        [Header("Acceleration/Braking")]
        [Tooltip("How much drag is applied with speed")]
        float dragCoefficient = 1;

        /// <summary>
        /// The amount of cut off the power has at a certain speed (simulates the tyres slipping)
        /// </summary>
        [SerializeField]
        [Tooltip("Used to simulate grip")]
        float accelerationSlip = 1;
        /// <summary>
        /// The current steering angle as a counter turn so the rigidbody does not continue to steer
        /// </summary>
        Vector3 counterSteerTorque;
        /// <summary>
        /// The force that is used to apply deceleration force
        /// </summary>
        [Tooltip("The power to apply when braking")]
        [SerializeField]
        float brakePower = 100;
        /// <summary>
        /// The current acceleration power
        /// </summary>
        float power;
        /// <summary>
        /// The default drag we initalized with
        /// </summary>
        float defaultDrag;
        /// <summary>
        /// The steering value
        /// </summary>
        public float Steering { get; private set; }
        /// <summary>
        /// Affects how much torque is applied when in low speeds, loosens the vehicle when steering
        /// </summary>
        [Tooltip("The torque applied by the steer angle to rotate the object at low speed")]
        [SerializeField]
        [Header("Steering")]
        float lowSpeedSteering = 2;
        /// <summary>
        /// Affects how much torque is applied when in high speeds, tighteness the vehicle when steering
        /// </summary>
        [Tooltip("The torgue applied by the steer angle to rotate the object at high speed")]
        [SerializeField]
        float highSpeedSteering = 0.5f;
        /// <summary>
        /// Simulates the effect that wheels have on a vehicle, lowered the angular velocity
        /// </summary>
        [Tooltip("The resistance to apply when rotating the object")]
        [SerializeField]
        float steerStiffness = 0.25f;
        /// <summary>
        /// Simulates the sliding of the wheels if we are steering, the higher the value the more slippery the wheels
        /// </summary>
        [SerializeField]
        [Tooltip("The amount of slip that the object has when turning, WARNING: Setting too high will cause judder in collisions")]
        float steerGrip = 0.1f;
        /// <summary>
        /// The maximum speed the steering will ever be applied at
        /// </summary>
        [Tooltip("The speed that constitutes as high speed (used for steer angle)")]
        [SerializeField]
        float highSpeed = 100;
        /// <summary>
        /// The value that we send to our tyre animations, this simulates how much the wheel is slipping
        /// </summary>
        public float SpeedSlipRatio { get; private set; }
        /// <summary>
        /// The ref to the vehicle gearbox
        /// </summary>
        Gearbox gearbox;

        protected override void Awake()
        {
            base.Awake();
            rBody = GetComponent<Rigidbody>();
            gearbox = GetComponent<Gearbox>();
            defaultDrag = rBody.drag;
            AccelerationDirection = accelerationPoint.forward;
        }
        protected override void FixedUpdate()
        {
            base.FixedUpdate();
            CalculateVariables();
            if (Grounded)
                if (Speed > MaxSpeed)
                {
                    if (MaxSpeed != 0)
                    {
                        rBody.velocity = rBody.velocity.normalized * MaxSpeed;
                    }
                }
        }
        /// <summary>
        /// Accelerates forward
        /// </summary>
        public void Accelerate(float power)
        {
            this.power = power;
            if (gearbox) power = Mathf.Sign(power) * gearbox.GetAppliedPower(Mathf.Abs(power), 1, 0);
            if (CanMove)
            {
                rBody.AddForceAtPosition(accelerationPoint.forward * power * Time.deltaTime, accelerationPoint.position, ForceMode.Force);
            }
        }
        /// <summary>
        /// Accelerates or brakes depending on input and the current direction
        /// </summary>
        public void ContextBrake(float input)
        {
            if (ForwardSpeed > 0 && input > 0)
            {
                Brake(input);
            }
            else if (ForwardSpeed <= 0 && input > 0)
            {
                Accelerate(-Mathf.Abs(input));
            }
        }
        /// <summary>
        /// Applies a deceleration force to the object
        /// </summary>
        public void Brake(float input)
        {
            if (input != 0 && Grounded)
            {
                input = Mathf.Abs(input);
                float rate = Mathf.Clamp(Speed, -5, 5) / 5;
                rBody.AddForceAtPosition(rate * brakePower * input * -rBody.velocity.normalized * Time.deltaTime, accelerationPoint.position, ForceMode.Force);
            }
        }
        /// <summary>
        /// Turns the vehicle based on an input angle
        /// </summary>
        public void Turn(float turnInput)
        {
            if (CanRotate)
            {
                float finalSteeringForce = (lowSpeedSteering - highSpeedSteering) *
                        (1.0f - Mathf.Clamp01(Speed / highSpeed)) + highSpeedSteering;
                float force = Mathf.Sign(ForwardSpeed);
                counterSteerTorque = LocalAngularVelocity.y * steerStiffness * Vector3.up;
                rBody.AddRelativeTorque(force * turnInput * (Speed / highSpeed) * finalSteeringForce * 
                    Time.deltaTime * Vector3.up - counterSteerTorque, ForceMode.VelocityChange);
                Vector3 rightSlipTarget = Vector3.Project(LocalVelocity, Vector3.right);
                rBody.AddRelativeForce(-rightSlipTarget * steerGrip / Time.deltaTime, ForceMode.Force);
            }
        }
        /// <summary>
        /// Calculates the variables that need to be calculated based off external outcomes such as drag and relationship to speed
        /// </summary>
        void CalculateVariables()
        {
            rBody.drag = (Speed * dragCoefficient) + defaultDrag;
            SpeedSlipRatio = CanMove ? Mathf.Clamp01(power * accelerationSlip * Speed) : 0;
        }
    }
}
