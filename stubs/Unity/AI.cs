// Stand-in for Unity's navigation: an agent walks straight to its destination at its speed while
// enabled and not stopped; there is no navigation mesh to build.
using System;

namespace UnityEngine.AI
{
    public enum ObstacleAvoidanceType { NoObstacleAvoidance, LowQualityObstacleAvoidance, MedQualityObstacleAvoidance, GoodQualityObstacleAvoidance, HighQualityObstacleAvoidance }

    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float stoppingDistance;
        public float radius = 0.5f;
        public bool isStopped;
        public ObstacleAvoidanceType obstacleAvoidanceType = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
        [NonSerialized] Vector3? target;
        [NonSerialized] Vector3 currentVelocity;

        /// <summary>
        /// Always false in this stub, since no path is ever computed; Unity reports true while a
        /// path request is still being worked out.
        /// </summary>
        public bool pathPending => false;
        public bool hasPath => target.HasValue;
        public Vector3 velocity => currentVelocity;
        public Vector3 destination { get => target ?? transform.position; set => SetDestination(value); }
        public float remainingDistance => target.HasValue ? Vector3.Distance(transform.position, target.Value) : 0;

        /// <summary>
        /// Always stores the point and returns true here, while Unity's agent returns false when
        /// the request fails, as when it is not on a navigation mesh.
        /// </summary>
        public bool SetDestination(Vector3 target)
        {
            this.target = target;
            return true;
        }

        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            target = null;
            return true;
        }

        internal void Step(float deltaTime)
        {
            currentVelocity = Vector3.zero;
            if (!enabled || isStopped || !target.HasValue)
                return;
            Vector3 toTarget = target.Value - transform.position;
            if (toTarget.magnitude <= stoppingDistance)
            {
                target = null;
                return;
            }
            Vector3 step = Vector3.MoveTowards(transform.position, target.Value, speed * deltaTime) - transform.position;
            currentVelocity = step / deltaTime;
            transform.position += step;
            Vector3 flat = new Vector3(step.x, 0, step.z);
            if (flat.sqrMagnitude > 1e-8f)
                transform.rotation = Quaternion.LookRotation(flat);
        }
    }

    public class NavMeshSurface : Behaviour
    {
        public void BuildNavMesh() { }
    }
}
