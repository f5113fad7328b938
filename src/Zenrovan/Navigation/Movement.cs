/*
 * Base for the movement components. It holds the current Target, the move and rotate permissions,
 * the stopping distance and the speed. It raises OnNewTarget when Move hands it a target, and
 * OnTargetReached when a subclass calls ReachedTarget. Subclasses drive motion from NewUpdate and
 * IntervalUpdate. Pause only clears the permissions and Stop only replaces the target, so resuming
 * after Pause needs another Move call or setting CanMove and CanRotate directly.
 */
using UnityEngine;
using UnityEngine.AI;

namespace Zenrovan.Navigation
{
    /// <summary>
    /// The abstract movement class
    /// </summary>
    public abstract class Movement : FastBehaviour, IMovement
    {
        [Tooltip("If we should debug the movement")]
        [SerializeField]
        protected bool debug;

        /// <summary>
        /// The current target, if our enemy is alive then this should always be there
        /// </summary>
        public Target Target
        {
            get;
            set;
        }

        [SerializeField, Header("Movement")]
        [Tooltip("If the object can move")]
        private bool canMove;

        [Tooltip("If the object can rotate")]
        [SerializeField]
        private bool canRotate;

        /// <summary>
        /// If the component can be moving
        /// </summary>
        public virtual bool Moving
        {
            get
            {
                return !Target.IsEmpty && CanMove && RemainingDistance > StoppingDistance;
            }
        }

        /// <summary>
        /// If the movement type can rotate or not!
        /// </summary>
        public virtual bool CanRotate
        {
            get
            {
                return canRotate;
            }
            set
            {
                canRotate = value;
            }
        }

        /// <summary>
        /// If the component can be moving
        /// </summary>
        public virtual bool CanMove
        {
            get
            {
                return canMove;
            }
            set
            {
                canMove = value;
            }
        }

        /// <summary>
        /// The distance until we reach our destination
        /// </summary>
        public virtual float RemainingDistance
        {
            get
            {
                // Straight-line distance that ignores obstacles. NavMovement replaces it with the
                // agent's path distance.
                return Vector3.Distance(transform.position, Target.Position);
            }
        }

        /// <summary>
        /// The rotation speed of the object
        /// </summary>
        [SerializeField]
        [Tooltip("The speed that the AI rotates at")]
        protected float rotationSpeed = 10f;

        /// <summary>
        /// The stopping distance
        /// </summary>
        [SerializeField]
        [Tooltip("The distance to stop from the object")]
        protected float stoppingDistance = 2f;

        /// <summary>
        /// The stopping distance
        /// </summary>
        public float StoppingDistance
        {
            get
            {
                return stoppingDistance;
            }
        }

        /// <summary>
        /// The current calculated speed
        /// </summary>
        public virtual float Speed
        {
            get;
            protected set;
        }

        /// <summary>
        /// Both events use the StateChanged delegate and are raised with no arguments.
        /// </summary>
        public virtual event StateChanged OnNewTarget;
        public virtual event StateChanged OnTargetReached;

        /// <summary>
        /// Function that must be overriden in each movement component
        /// </summary>
        public virtual void Move(Target target)
        {
            // Re-enables both permissions, so calling Move also undoes Pause.
            CanMove = true;
            CanRotate = true;
            Target = target;
            if (OnNewTarget != null)
            {
                OnNewTarget();
            }
        }

        /// <summary>
        /// Function that must be overriden in each movement component
        /// </summary>
        public virtual void Pause()
        {
            CanMove = false;
            CanRotate = false;
        }

        /// <summary>
        /// Function used to empty out the movement component!
        /// </summary>
        public virtual void Stop()
        {
            // Replaces the target with a newly constructed Target. The permissions stay as they
            // are.
            Target = new Target();
        }

        protected void ReachedTarget()
        {
            // Handlers run synchronously. Subclasses call this on every check that finds them in
            // range, so handlers may run repeatedly.
            if (OnTargetReached != null)
            {
                OnTargetReached();
            }            
        }
    }
}
