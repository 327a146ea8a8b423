// Stand-in for the Unity engine's NavMeshAgent (UnityEngine.AI): an agent's destination, speed and settings, as plain
// state. There is no navigation mesh: nothing steers the agent; SetDestination sets where it would go.
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public Vector3 destination { get; set; }

        [field: SerializeField]
        public float speed { get; set; } = 3.5f;

        public bool isStopped { get; set; }

        public Vector3 velocity { get; set; }

        // Where the simulation puts the agent next; the agent's position until something moves it.
        public Vector3 nextPosition
        {
            get { return m_NextPosition ?? transform.position; }
            set { m_NextPosition = value; }
        }

        private Vector3? m_NextPosition;

        [field: SerializeField]
        public float baseOffset { get; set; }

        [field: SerializeField]
        public int avoidancePriority { get; set; } = 50;

        // Taken only by an enabled agent on an active object.
        public bool SetDestination(Vector3 target)
        {
            if (!enabled || !gameObject.activeInHierarchy)
            {
                return false;
            }
            destination = target;
            return true;
        }
    }
}
