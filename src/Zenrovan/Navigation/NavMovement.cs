/*
 * Moves a character along a NavMeshAgent path while the script controls facing and animation. The
 * agent plans the path. When rootMotionMovement is on, the animator's root motion is fed back as
 * the agent's velocity, and the agent's desired velocity is fed to the animator as local X and Z
 * values. Move snaps free targets onto the nav mesh before passing them to the agent.
 * IntervalUpdate keeps re-aiming at moving targets and raises the reached event.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Networking;
using UnityEngine.Events;

namespace Zenrovan.Navigation
{
    [RequireComponent(typeof(NavMeshAgent))]
    [RequireComponent(typeof(Animator))]
    public class NavMovement : Movement
    {        
        /// <summary>
        /// The animator that moves the object!
        /// </summary>
        protected Animator animator;
        
        /// <summary>
        /// The hashed version of the x velocity
        /// </summary>
        protected int velocityXHash;

        /// <summary>
        /// The hashed version of the z velocity
        /// </summary>
        protected int velocityZHash;

        /// <summary>
        /// Farthest a free target may lie from the nav mesh and still be snapped onto it. Beyond
        /// this distance Move drops the request.
        /// </summary>
        private const float MAX_NAVMESH_SAMPLE_DISTANCE = 25f;

        /// <summary>
        /// The nav agent that moves the object
        /// </summary>
        private NavMeshAgent navAgent;

        [Tooltip("If the entity uses root motion to move or shoul rely entirely on the Nav Agent"), Header("Animation")]
        [SerializeField]
        private bool rootMotionMovement = true;

        /// <summary>
        /// The x velocity value in the animator
        /// </summary>
        [SerializeField]
        [Tooltip("The x velocity value in the animator")]
        protected string velocityX = "VelocityX";

        /// <summary>
        /// The z velocity value in the animator
        /// </summary>
        [SerializeField]
        [Tooltip("The z velocity value in the animator")]
        protected string velocityZ = "VelocityZ";        

        /// <summary>
        /// Permission to move is the agent's enabled state, so Pause and Move switch the agent
        /// itself off and on.
        /// </summary>
        public override bool CanMove
        {
            get
            {
                return navAgent.enabled;
            }
            set
            {
                navAgent.enabled = value;
            }
        }

        public override float RemainingDistance
        {
            get
            {
                return navAgent.remainingDistance;
            }
        }

        /// <summary>
        /// The current calculated speed
        /// </summary>
        public override float Speed
        {
            get
            {
                // The agent's configured maximum speed, not its current velocity.
                return navAgent.speed;
            }
        }

        /// <summary>
        /// Setup the necessary data
        /// </summary>
        protected virtual void Awake()
        {
            animator = GetComponent<Animator>();
            navAgent = GetComponent<NavMeshAgent>();
            velocityXHash = Animator.StringToHash(velocityX);
            velocityZHash = Animator.StringToHash(velocityZ);

            // We want to rotate manually
            navAgent.updateRotation = false;
        }

        protected override void IntervalUpdate()
        {
            UpdateNavigation();
        }

        protected override void NewUpdate()
        {
            UpdateRotation();
            UpdateAnimator();
        }

        /// <summary>
        /// Use root motion to move instead of the nav mesh agent directly
        /// </summary>
        private void OnAnimatorMove()
        {
            if (rootMotionMovement && Time.deltaTime > 0f)
            {
                // Converts this frame's root-motion displacement into a per-second velocity for
                // the agent. Because this callback exists, Unity leaves applying root motion to
                // the script.
                navAgent.velocity = animator.deltaPosition / Time.deltaTime;
            }
        }

        public override void Move(Target target)
        {
            NavMeshHit navMeshHit = new NavMeshHit();
            // Ensure that the target is on the actual nav mesh (we only want to do this if the target isn't following another object)
            if (!target.Transform)
            {
                if (!NavMesh.SamplePosition(target.Position, out navMeshHit, MAX_NAVMESH_SAMPLE_DISTANCE, NavMesh.AllAreas))
                {
                    // A target that cannot be placed within 25 units of the mesh is ignored.
                    // Target, permissions and events are all left untouched.
                    return;
                }

                target.Set(navMeshHit.position);
            }

            // base.Move runs first so that its CanMove = true enables the agent before
            // SetDestination is called on it.
            base.Move(target);
            navAgent.SetDestination(target.Position);
        }

        public void Avoid(Vector3 target, float avoidDistance = 2f)
        {
            Move(new Target(transform.position + (-(target - transform.position).normalized) * avoidDistance));
        }

        /// <summary>
        /// Update the animation values
        /// </summary>
        protected virtual void UpdateAnimator()
        {         
            if (rootMotionMovement)
            {
                // Desired velocity is converted into this object's local space, so X is sideways
                // and Z is forward for the blend parameters.
                animator.SetFloat(velocityXHash, transform.InverseTransformVector(navAgent.desiredVelocity).x);
                animator.SetFloat(velocityZHash, transform.InverseTransformVector(navAgent.desiredVelocity).z);
            }
        }

        /// <summary>
        /// Manually rotate towards the destination
        /// </summary>
        protected virtual void UpdateRotation()
        {
            if (CanRotate && navAgent.hasPath && navAgent.remainingDistance > navAgent.stoppingDistance)
            {
                // Rotation is handled here because Awake turns off the agent's own rotation. It
                // stops once the agent is inside its stopping distance.
                transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(navAgent.desiredVelocity), rotationSpeed * Time.deltaTime);
            }
        }

        /// <summary>
        /// Used to update the navigation
        /// </summary>
        protected virtual void UpdateNavigation()
        {
            if (CanMove)
            {
                // Set the destination of the nav agent as the transform that the component is following
                if (Target.Transform != null)
                {
                    // A followed transform can move, so the destination is refreshed on every
                    // interval tick. Fixed targets keep the destination set in Move.
                    navAgent.SetDestination(Target.Position);
                }

                // If we are within the stopping distance then invoke the target reached event!
                if (inStoppingDistance())
                {
                    ReachedTarget();
                }
            }
        }

        private bool inStoppingDistance()
        {
            // Both the path distance and the straight-line distance must be under this component's
            // stoppingDistance, which is separate from the agent's own. With stoppingDistance 2, a
            // target 1 unit away through a wall but 10 units away along the path does not count as
            // reached.
            return RemainingDistance < stoppingDistance && Vector3.Distance(transform.position, Target.Position) < stoppingDistance;
        }
    }
}
