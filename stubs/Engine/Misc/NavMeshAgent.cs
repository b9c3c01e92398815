// Stand-in for Unity's UnityEngine.AI.NavMeshAgent and ObstacleAvoidanceType (plain: the whole world is walkable, so the agent
// heads straight for its destination at its speed each frame; with updatePosition it carries its transform along).
using System.Collections.Generic;

namespace UnityEngine.AI
{
    public enum ObstacleAvoidanceType
    {
        NoObstacleAvoidance = 0,
        LowQualityObstacleAvoidance = 1,
        MedQualityObstacleAvoidance = 2,
        GoodQualityObstacleAvoidance = 3,
        HighQualityObstacleAvoidance = 4
    }

    public class NavMeshAgent : Behaviour
    {
        private static readonly List<NavMeshAgent> all = new List<NavMeshAgent>();
        private static bool ticking;

        private bool placed;
        private Vector3 m_NextPosition;
        private Vector3 m_Destination;
        private bool hasPath;

        public NavMeshAgent()
        {
            all.Add(this);
            if (!ticking)
            {
                ticking = true;
                MiscRegistry.AddTicker(Step);
            }
        }

        public float speed { get; set; } = 3.5f;
        public float angularSpeed { get; set; } = 120f;
        public float radius { get; set; } = 0.5f;
        public bool isStopped { get; set; }
        public bool updatePosition { get; set; } = true;
        public bool updateRotation { get; set; } = true;
        public ObstacleAvoidanceType obstacleAvoidanceType { get; set; } = ObstacleAvoidanceType.HighQualityObstacleAvoidance;

        public Vector3 destination
        {
            get => hasPath ? m_Destination : nextPosition;
            set
            {
                m_Destination = value;
                hasPath = true;
            }
        }

        /// <summary>Where the simulated agent is; it starts at the transform's position.</summary>
        public Vector3 nextPosition
        {
            get
            {
                Place();
                return m_NextPosition;
            }
            set
            {
                placed = true;
                m_NextPosition = value;
            }
        }

        public float remainingDistance => hasPath ? Vector3.Distance(nextPosition, m_Destination) : 0f;

        private void Place()
        {
            if (placed || attachedTo == null) return;
            placed = true;
            m_NextPosition = transform.position;
        }

        private static void Step(float dt)
        {
            foreach (var agent in MiscRegistry.Live(all))
            {
                if (!agent.enabled) continue;
                agent.Place();
                var before = agent.m_NextPosition;
                if (agent.hasPath && !agent.isStopped && dt > 0f)
                {
                    var to = agent.m_Destination - before;
                    float left = to.magnitude;
                    if (left > 0f)
                    {
                        // Unity's agent speeds up at its acceleration and halts at
                        // stoppingDistance, while this stub moves at full speed at once and stops
                        // exactly on the destination.
                        agent.m_NextPosition = before + to.normalized * System.Math.Min(left, agent.speed * dt);
                        if (agent.updateRotation && agent.angularSpeed > 0f)
                        {
                            var flat = new Vector3(to.x, 0f, to.z);
                            // Unity turns the agent toward its heading at angularSpeed degrees per
                            // second, while this stub snaps the facing in a single frame.
                            if (flat.sqrMagnitude > 1e-6f) agent.transform.rotation = Quaternion.LookRotation(flat);
                        }
                    }
                }
                if (agent.updatePosition) agent.transform.position = agent.m_NextPosition;
            }
        }
    }
}
