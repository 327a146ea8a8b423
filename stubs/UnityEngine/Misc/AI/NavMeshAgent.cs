// Stand-in for the Unity engine's NavMeshAgent (UnityEngine.AI): an agent's destination, speed and settings. There is no
// navigation mesh: each frame, after Update, an enabled agent on an active object that is not stopped walks its object
// straight toward its destination at its speed, on the horizontal plane (Unity keeps an agent on the mesh's surface), and
// stops there; velocity and nextPosition follow it.
using System.Collections.Generic;

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        private Vector3 m_Destination;
        private static readonly List<NavMeshAgent> s_Walking = new List<NavMeshAgent>();

        // Setting it sets the agent walking, as SetDestination does.
        public Vector3 destination
        {
            get { return m_Destination; }
            set
            {
                m_Destination = value;
                if (!s_Walking.Contains(this))
                {
                    s_Walking.Add(this);
                }
            }
        }

        [field: SerializeField]
        public float speed { get; set; } = 3.5f;

        public bool isStopped { get; set; }

        public Vector3 velocity { get; set; }

        // Where the simulation puts the agent next: the position it has walked its object to.
        public Vector3 nextPosition
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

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

        // The frame's navigation step, after Update: the walking agents move on by deltaTime.
        internal static void Tick(float deltaTime)
        {
            foreach (NavMeshAgent agent in s_Walking.ToArray())
            {
                if (agent.m_Destroyed)
                {
                    s_Walking.Remove(agent);
                }
                else if (agent.enabled && agent.gameObject.activeInHierarchy && !agent.isStopped)
                {
                    agent.Walk(deltaTime);
                }
                else
                {
                    agent.velocity = Vector3.zero;
                }
            }
        }

        private void Walk(float deltaTime)
        {
            Vector3 position = transform.position;
            Vector3 to = new Vector3(m_Destination.x, position.y, m_Destination.z) - position;
            if (to.magnitude <= speed * deltaTime)
            {
                transform.position = position + to;
                velocity = Vector3.zero;
                s_Walking.Remove(this);
                return;
            }
            velocity = to.normalized * speed;
            transform.position = position + velocity * deltaTime;
        }
    }
}
