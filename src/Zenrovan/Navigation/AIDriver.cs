/*
 * Abstract base for AI-controlled movers that present themselves through the IInput interface. The
 * interface members throw here, and subclasses can override them to turn steering decisions into
 * input. It caches the RigidbodyExtension required on the same object and offers helpers that turn
 * a position in local space into a steering value between -1 and 1, a raw left or right choice, an
 * evasion direction away from a point, or a random direction. SteeringInput can optionally ease
 * toward each newly assigned value to mimic gradual pressure.
 */
using UnityEngine;
using Zenrovan.UserInput;
using System;

namespace Zenrovan.Navigation {
    [RequireComponent(typeof(RigidbodyExtension))]
    public abstract class AIDriver : MonoBehaviour, IInput {
        #region IInput Dummy Code
        public Vector3 mousePosition {
            get { throw new NotImplementedException(); }
        }

        public virtual float GetAxis(string axis) {
            throw new NotImplementedException();
        }

        public virtual float GetAxisRaw(string axis) {
            throw new NotImplementedException();
        }

        public virtual bool GetButton(string buttonName) {
            throw new NotImplementedException();
        }

        public virtual bool GetButtonDown(string buttonName) {
            throw new NotImplementedException();
        }

        public virtual bool GetButtonUp(string buttonName) {
            throw new NotImplementedException();
        }
        #endregion
        #region Fields and Properties

        [SerializeField, Tooltip("The target that we are moving towards"), Header("Steering")] protected Transform target;
        [SerializeField, Tooltip("If we should lerp input to simulate pressure")] protected bool simulateInputPressure;
        [SerializeField, Tooltip(" How sensitively the AI uses steering input to turn to the desired direction")] protected float steerSensitivity = 0.05f;
        [SerializeField, Tooltip("If we should implement speed checking methods"), Header("Speed")] protected bool checkSpeed;
        [SerializeField, Tooltip("The desired speed of the object")] protected float desiredSpeed = 10f;

        protected RigidbodyExtension rBodyExtension;
        float steering;

        public float DesiredDirection { get; protected set; }

        public float SteeringInput {
            get { return steering; }
            // With pressure simulation, each assignment moves steering a fraction of deltaTime
            // times 10 toward the value, about one sixth at 60 fps, so it only approaches the
            // value if it is set every frame.
            protected set {
                if(simulateInputPressure) {
                    steering = Mathf.Lerp(steering, value, Time.deltaTime * 10);
                } else {
                    steering = value;
                }
            }
        }
        #endregion

        protected virtual void Awake() {
            rBodyExtension = GetComponent<RigidbodyExtension>();
        }

        public void FindTargetWithTag(string tag) {
            target = GameObject.FindGameObjectWithTag(tag).transform;
        }

        /// <summary>
        /// Atan2(x, z) gives the signed angle from local forward to the target, positive to the
        /// right. Example: a target 45 degrees to the right with sensitivity 0.05 gives 2.25,
        /// clamped to 1. Multiplying by the sign of the speed flips the steering while reversing.
        /// </summary>
        protected float GetSteeringTowardsTarget() {
            Vector3 loc = transform.InverseTransformPoint(target.position);
            float angle = Mathf.Atan2(loc.x, loc.z) * Mathf.Rad2Deg;
            return Mathf.Clamp(angle * steerSensitivity, -1, 1) * Mathf.Sign(rBodyExtension.ForwardSpeed);
        }

        protected float GetSteeringTowardsTargetRaw() {
            Vector3 loc = transform.InverseTransformPoint(target.position);
            // A target exactly ahead, with x of 0, yields -1.
            return loc.x > 0 ? 1 : -1;
        }

        protected float GetEvasionSteeringFromPositionRaw(Vector3 position) {
            Vector3 loc = transform.InverseTransformPoint(position);
            return loc.x > 0 ? -1 : 1;
        }

        protected float CreateRandomEvasionDirection() {
            // Random.Range with int arguments excludes the upper bound, so this picks 0 or 1,
            // which maps to -1 or 1.
            return UnityEngine.Random.Range(0, 2) * 2 - 1;
        }
    }
}
