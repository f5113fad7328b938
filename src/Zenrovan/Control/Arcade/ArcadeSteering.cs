using Zenrovan.Context;
using UnityEngine;

namespace Zenrovan.Control.Arcade
{
    /// <summary>
    /// SProvides arcade steering for an object that moves on its own or one with its own rigidbody
    /// </summary>
    public class ArcadeSteering : RigidbodyControl
    {
        /// <summary>
        /// The state of our vehicle
        /// </summary>
        public enum State : int
        {
            ///<summary>Our vehicle is stopped, but will keep steering</summary>
            STOP,
            ///<summary> Our vehicle is moving, this will cause us to reach max speed, and stop steering if we arent If we are stopping then sign the steer input</summary>
            GO
        }

        /// <summary>
        /// The method to use to steer the object
        /// </summary>
        public enum SteerMode : int
        {
            /// <summary>Force the object to turn in the direction and then stop</summary>
            FORCE,
            /// <summary>Turn straight on the input axis</summary>
            ANGLE,
            /// <summary>Turn on the input axis with lerp turn to add a more natural feel</summary>
            LERP_ANGLE
        }
        [System.Serializable]
        public class ParticleEffectMultiplier
        {
            /// <summary>
            /// The particle system to set emission on
            /// </summary>
            public ParticleSystem system;

            /// <summary>
            /// Internal for auto calculating max emission
            /// </summary>
            [HideInInspector]
            public float maxEmission;

            public void Initialize()
            {
                maxEmission = system.emission.rateOverTime.constantMax;
            }
        }

        /// <summary>
        /// The axis used to determine in which direction to spin
        /// </summary>
        [Tooltip("Axis used for steering")]
        [SerializeField]
        string axisName = "Horizontal";

        /// <summary>
        /// The state of the object
        /// </summary>
        [SerializeField]
        [Tooltip("The state of the object")]
        State state;

        /// <summary>
        /// The speed multiplier of our steering
        /// </summary>
        [SerializeField]
        [Tooltip("The power of our steering")]
        float spinSpeed = 0.1f;
        /// <summary>
        /// The maximum angle between our forward direction and our steering
        /// </summary>
        [SerializeField]
        [Tooltip("The max angle to steer at")]
        float maxSteerAngle = 90f;

        /// <summary>
        /// The constant force that is acting on the object for steering, based off the forwards direction of the object
        /// </summary>
        [SerializeField]
        [Tooltip("The constant force that is acting on the body")]
        [Header("Forces")]
        Vector3 forwardForce = new Vector3(0, 0, 10);
        /// <summary>
        /// The amount of friction applied at max steer angle
        /// </summary>
        [Tooltip("The drag applied at full steer")]
        [SerializeField]
        float frictionForce = 1f;
        /// <summary>
        /// The angle offset of the reaction force from the forward direction
        /// </summary>
        [SerializeField]
        [Tooltip("The angle offset of the reaction force from the forward direction")]
        [Header("Reaction Force")]
        float reactionAngle = 90f;
        /// <summary>
        /// The maximum force of the reaction force, this force is rendered when our object is traveling parralel to our steer angle
        /// </summary>
        [Tooltip("The max reaction force when facing 90 deg from velocity")]
        [SerializeField]
        float slowReactionForce = 10f;
        /// <summary>
        /// The maximum force of the reaction force, this force is rendered when our object is traveling parralel to our steer angle
        /// </summary>
        [Tooltip("The max reaction force when facing 90 deg from velocity")]
        [SerializeField]
        float fastReactionForce = 40f;

        /// <summary>
        /// The mode to use to steer the object
        /// </summary>
        [Tooltip("The mode to use for steering")]
        [Header("Steering")]
        [SerializeField]
        SteerMode steerMode;

        /// <summary>
        /// The animators to send turn angle to
        /// </summary>
        [Tooltip("Animators interested in the turn angle")]
        [SerializeField]
        Animator[] turnAnimators;
        /// <summary>
        /// The key to feed into turn animator set floats
        /// </summary>
        [Tooltip("Key to set in turn animators")]
        [Header("Animation")]
        [SerializeField]
        string turnAnimationKey = "Turn";
        /// <summary>
        /// The audio to adjust with slide
        /// </summary>
        [SerializeField]
        [Tooltip("Animators interested in the slide value")]
        [Header("Sound")]
        AudioSource slideSound;

        /// <summary>
        /// Particles that react to the speed of the object
        /// </summary>
        [Tooltip("Particles that react to the speed of the object")]
        [Header("Effects")]
        [SerializeField]
        ParticleEffectMultiplier[] speedEffects;
        /// <summary>
        /// Effects to emit when sliding to the left
        /// </summary>
        [Tooltip("All of the effects to emit with sliding left")]
        [SerializeField]
        ParticleEffectMultiplier[] leftSlideEffects;
        /// <summary>
        /// Effects to emit when sliding to the right
        /// </summary>
        [SerializeField]
        [Tooltip("All of the effects to emit with sliding right")]
        ParticleEffectMultiplier[] rightSlideEffects;
        /// <summary>
        /// The context that stores our race position
        /// </summary>
        [Header("Race")]
        [Tooltip("Context with stored race position")]
        [SerializeField]
        ContextManager raceContext;
        /// <summary>
        /// The key to get our checkpoint position from the provider
        /// </summary>
        [SerializeField]
        [Tooltip("The context key with the race position")]
        string lastCheckpointKey;

        /// <summary>
        /// The speed that we reach maximum effectiveness for certain affects
        /// </summary>
        const float HIGH_SPEED = 50;
        /// <summary>
        /// The speed that we reach maximum effectiveness for certain affects
        /// </summary>
        const float CRUISE_SPEED = 10;
        /// <summary>
        /// The multiplier that allows a radius of reaction force to be rendered, the smaller the number the more smaller the reaction force
        /// </summary>
        const float REACTION_MULTIPLIER = 10;
        /// <summary>
        /// The multiplier of the spin to calculate the left and right turn angle increase speed
        /// </summary>
        const float ANGLE_SPIN_MULTIPLIER = 35;
        /// <summary>
        /// The multiplier of the spin to calculate the left and right return to zero angle
        /// </summary>
        const float ANGLE_SPIN_RETURN_MULTIPLIER = 20;

        /// <summary>
        /// The angle that we are steering at
        /// </summary>
        public float SteerAngle { get; private set; }
        /// <summary>
        /// The force applied by our simulated centrifugal force
        /// </summary>
        public Vector3 Reaction { get; private set; }
        /// <summary>
        /// The frictional force the steering applies from the speed and steer angle to slow the vehicle down 
        /// </summary>
        public Vector3 Friction { get; private set; }
        /// <summary>
        /// The sliding value of our steering
        /// </summary>
        public float SlideValue { get; private set; }
        /// <summary>
        /// The value of what speed we are cruising at currently
        /// </summary>
        public float CruiseValue { get; private set; }
        /// <summary>
        /// The raw force that is applied by the reaction force in its direction (The force of the reaction force)
        /// </summary>
        float reactionForce;
        /// <summary>
        /// The multiplier to apply to all forces to simulate a sliding that slows the object to a stop
        /// </summary>
        float forceMultiplier;
        /// <summary>
        /// The hash of the turn animation key
        /// </summary>
        int turnHash;

        /// <summary>
        /// The mode that we are using for our steering operation
        /// </summary>
        public SteerMode SteeringMode
        {
            get => steerMode;
            set => steerMode = value;
        }

        void Start()
        {
            SteerAngle = transform.localEulerAngles.y;
            turnHash = Animator.StringToHash(turnAnimationKey);

            for (int i = 0; i < leftSlideEffects.Length; i++)
            {
                leftSlideEffects[i].Initialize();
            }
            for (int i = 0; i < rightSlideEffects.Length; i++)
            {
                rightSlideEffects[i].Initialize();
            }
            for (int i = 0; i < speedEffects.Length; i++)
            {
                speedEffects[i].Initialize();
            }
        }
        void FixedUpdate()
        {
            Steer();
            SetForceMultiplier();
            ApplyReactionForce();
            //always apply the force forward of the object so that it appears like its ig rigidbody is driving it
            Rigidbody.AddForce(forwardForce * forceMultiplier);

            CruiseValue = Mathf.Clamp01(Rigidbody.velocity.magnitude / CRUISE_SPEED);
            //update our the sliding value
            SlideValue = Mathf.Clamp01(Vector3.Angle(transform.forward, Rigidbody.velocity) / maxSteerAngle);

            slideSound.volume = SlideValue * CruiseValue;
            //update all animators
            for (int i = 0; i < turnAnimators.Length; i++)
            {
                turnAnimators[i].SetFloat(turnHash, SlideValue * (SteerAngle / maxSteerAngle));
            }
            //update speed particles
            for (int i = 0; i < speedEffects.Length; i++)
            {
                speedEffects[i].system.SetEmissionRate(Mathf.Clamp01(Rigidbody.velocity.magnitude / HIGH_SPEED) * speedEffects[i].maxEmission);
            }
            //update slide left particles
            float left = Mathf.Clamp01(SteerAngle / maxSteerAngle);
            for (int i = 0; i < leftSlideEffects.Length; i++)
            {
                leftSlideEffects[i].system.SetEmissionRate(left * SlideValue * CruiseValue * leftSlideEffects[i].maxEmission);
            }
            //update slide right particles
            float right = Mathf.Clamp01(-SteerAngle / maxSteerAngle);
            for (int i = 0; i < rightSlideEffects.Length; i++)
            {
                rightSlideEffects[i].system.SetEmissionRate(right * SlideValue * CruiseValue * rightSlideEffects[i].maxEmission);
            }
        }

        void OnDrawGizmos()
        {
            if (debug)
            {
                Gizmos.color = Color.blue;
                Gizmos.DrawLine(transform.position, transform.position + Friction);
                Gizmos.color = Color.red;
                Gizmos.DrawLine(transform.position, transform.position + Reaction);
            }
        }

        /// <summary>
        /// Sets the mode of the steering
        /// </summary>
        /// <param name="mode">The index of the mode</param>
        public void SetMode(int mode)
        {
            steerMode = (SteerMode)mode;
        }

        /// <summary>
        /// Proxy for setting state, useful for events
        /// </summary>
        /// <param name="state">The index of the state</param>
        public void SetState(int state)
        {
            this.state = (State)state;
        }

        /// <summary>
        /// Sets the steering state to stopped and return the object to its last checkpoint
        /// </summary>
        public void ReturnToLastCheckpoint()
        {
            state = State.STOP;
            SteerAngle = maxSteerAngle;
            Rigidbody.velocity = Vector3.zero;
            Rigidbody.MovePosition(((Transform)raceContext.Context).position);
        }

        /// <summary>
        /// Sets the rotation of the steering from the input
        /// </summary>
        void Steer()
        {
            float inputAxis = Input.GetAxis(axisName);
            //if we are stopped and we have input
            if (state == State.STOP && inputAxis != 0)
            {
                //we are going
                state = State.GO;

            }
            //if we are stopped and have no input
            else if (state == State.STOP)
            {
                //stay with our current steering by signing
                inputAxis = Mathf.Sign(inputAxis);
            }
            //force mode
            if (steerMode == SteerMode.FORCE)
            {
                SteerAngle += inputAxis * spinSpeed / Time.deltaTime;
            }
            //angle mode
            else if (steerMode == SteerMode.ANGLE)
            {
                SteerAngle = inputAxis * maxSteerAngle;
            }
            //lerp angle
            else
            {
                float spin = inputAxis != 0 ? Time.deltaTime * spinSpeed * ANGLE_SPIN_MULTIPLIER : Time.deltaTime * spinSpeed * ANGLE_SPIN_RETURN_MULTIPLIER;
                SteerAngle = Mathf.Lerp(SteerAngle, inputAxis * maxSteerAngle, spin);
                if (maxSteerAngle - Mathf.Abs(SteerAngle) < 1)
                {
                    SteerAngle = Mathf.Sign(SteerAngle) * maxSteerAngle;
                }
            }
            //clamp the steering to our max angle range
            SteerAngle = Mathf.Clamp(SteerAngle, -maxSteerAngle, maxSteerAngle);
            //rotate our rigidbody
            Rigidbody.MoveRotation(Quaternion.AngleAxis(SteerAngle, transform.up));
        }

        /// <summary>
        /// Applies our reaction force effect to the velocity
        /// </summary>
        void ApplyReactionForce()
        {
            Vector3 direction = Vector2.zero;
            //the amount of force based on the relation between our steering and our velocity
            float relation = 1 - Mathf.Abs(90 - Vector3.Angle(Rigidbody.velocity, transform.forward)) / 90;

            float sign = Rigidbody.velocity.SignedAngle(transform.forward) > 0 ? 1 : -1;

            direction = Quaternion.AngleAxis(reactionAngle * sign, transform.up) * -transform.forward;

            reactionForce = REACTION_MULTIPLIER * ((Rigidbody.velocity.magnitude / HIGH_SPEED) * (fastReactionForce - slowReactionForce) + slowReactionForce);

            //add our reaction force
            Reaction = direction * -reactionForce * Mathf.Abs(relation);
            //and our friction
            Friction = -Rigidbody.velocity * frictionForce * relation;

            Rigidbody.AddForce(forceMultiplier * (Reaction + Friction));
        }
        /// <summary>
        /// Held here for future use
        /// </summary>
        void ClampRotation()
        {
            float rotation = Rigidbody.rotation.y;
            rotation = Mathf.Clamp(rotation, -maxSteerAngle, maxSteerAngle);
        }

        /// <summary>
        /// Sets the force multiplier that simulates a sliding directional change
        /// </summary>
        void SetForceMultiplier()
        {
            if (SteerAngle == maxSteerAngle || SteerAngle == -maxSteerAngle)
            {
                forceMultiplier -= Time.deltaTime;
                forceMultiplier = Mathf.Clamp01(forceMultiplier);
            }
            else
            {
                forceMultiplier = 1;
            }
        }
    }
}
