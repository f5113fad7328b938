// Stand-in for Unity's navigation (UnityEngine.AI): the whole world is nav mesh and every path is a straight line, walked by the agent with the frame loop.
namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public int mask { get; set; }
        public bool hit { get; set; }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        /// <summary>Every point is on the nav mesh: the hit is the point itself.</summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition, normal = Vector3.up, mask = 1, hit = true };
            return true;
        }
    }

    /// <summary>
    /// Walks a straight path to its destination at speed each frame, stopping within stoppingDistance; the transform
    /// follows when updatePosition (and faces the way when updateRotation). velocity may be set but is worked out again each frame.
    /// </summary>
    public sealed class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float stoppingDistance;
        public bool updatePosition = true;
        public bool updateRotation = true;
        private Vector3? simulated;

        public Vector3 destination { get; private set; }
        public bool hasPath { get; private set; }
        public bool pathPending { get { return false; } }
        public bool isStopped { get; set; }
        public bool isOnNavMesh { get { return isActiveAndEnabled; } }
        public Vector3 velocity { get; set; }
        public Vector3 desiredVelocity { get; private set; }
        public float remainingDistance { get { return hasPath ? Vector3.Distance(nextPosition, destination) : 0f; } }
        /// <summary>The agent's own position, which the transform follows when updatePosition.</summary>
        public Vector3 nextPosition
        {
            get { return updatePosition || simulated == null ? transform.position : simulated.Value; }
            set
            {
                simulated = value;
                if (updatePosition) transform.position = value;
            }
        }

        public bool SetDestination(Vector3 target)
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh.");
                return false;
            }
            destination = target;
            hasPath = true;
            return true;
        }
        public void ResetPath()
        {
            hasPath = false;
            velocity = desiredVelocity = Vector3.zero;
        }
        public bool Warp(Vector3 newPosition)
        {
            ResetPath();
            simulated = newPosition;
            transform.position = newPosition;
            return true;
        }
        public void Move(Vector3 offset)
        {
            nextPosition = nextPosition + offset;
        }

        private void Update()
        {
            Vector3 position = nextPosition;
            float distance = hasPath ? Vector3.Distance(position, destination) : 0f;
            desiredVelocity = distance > stoppingDistance ? (destination - position).normalized * speed : Vector3.zero;
            velocity = isStopped ? Vector3.zero : desiredVelocity;
            if (velocity == Vector3.zero) return;
            nextPosition = Vector3.MoveTowards(position, destination, speed * Time.deltaTime);
            var facing = new Vector3(velocity.x, 0f, velocity.z);
            if (updateRotation && facing != Vector3.zero) transform.rotation = Quaternion.LookRotation(facing);
        }
    }
}
