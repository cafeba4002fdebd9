// Stand-in for Unity 5 navigation (Unity engine): the whole world is walkable and agents walk straight to their destination.
namespace UnityEngine
{
    public enum NavMeshPathStatus { PathComplete = 0, PathPartial = 1, PathInvalid = 2 }

    public struct NavMeshHit
    {
        public Vector3 position;
        public Vector3 normal;
        public float distance;
        public int mask;
        public bool hit;
    }

    public sealed class NavMeshPath
    {
        Vector3[] m_Corners = new Vector3[0];

        public Vector3[] corners { get { return m_Corners; } internal set { m_Corners = value; } }
        public NavMeshPathStatus status { get; internal set; }
        public void ClearCorners() { m_Corners = new Vector3[0]; status = NavMeshPathStatus.PathInvalid; }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            // Always succeeds at the source point itself, whatever maxDistance and areaMask are;
            // Unity returns false when no nav mesh point lies within maxDistance.
            hit = new NavMeshHit { position = sourcePosition, normal = Vector3.up, distance = 0, mask = 1, hit = true };
            return true;
        }

        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            // Always a straight two-corner complete path; Unity searches the baked nav mesh and
            // can report a partial or invalid path.
            path.corners = new[] { sourcePosition, targetPosition };
            path.status = NavMeshPathStatus.PathComplete;
            return true;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float stoppingDistance;
        public bool updatePosition = true;
        public bool updateRotation = true;
        Vector3 m_Destination;
        Vector3 m_Velocity;
        bool m_HasPath;
        bool m_Stopped;

        public Vector3 destination { get { return m_HasPath ? m_Destination : transform.position; } set { SetDestination(value); } }
        public bool hasPath { get { return m_HasPath; } }
        /// <summary>
        /// Always false here; in Unity a path requested by SetDestination can stay pending for some
        /// frames.
        /// </summary>
        public bool pathPending { get { return false; } }
        public bool isOnNavMesh { get { return isActiveAndEnabled; } }
        public bool isStopped { get { return m_Stopped; } set { m_Stopped = value; } }
        public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
        public float remainingDistance { get { return m_HasPath ? Vector3.Distance(transform.position, m_Destination) : 0f; } }

        public bool SetDestination(Vector3 target)
        {
            if (!isActiveAndEnabled) return false;
            m_Destination = target;
            m_HasPath = true;
            return true;
        }

        public void Stop() { m_Stopped = true; m_Velocity = Vector3.zero; }
        public void Resume() { m_Stopped = false; }
        public void ResetPath() { m_HasPath = false; m_Velocity = Vector3.zero; }

        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            ResetPath();
            return true;
        }

        internal override void OnEngineDisable() { ResetPath(); }

        // Straight towards the destination at 'speed', halting at the stopping distance; turns to face the way it walks.
        internal override void EngineUpdate()
        {
            m_Velocity = Vector3.zero;
            if (!m_HasPath || m_Stopped) return;
            Vector3 to = m_Destination - transform.position;
            float dist = to.magnitude, left = dist - stoppingDistance;
            if (left <= 1e-4f) return;
            Vector3 dir = to / dist;
            m_Velocity = dir * speed;
            if (updatePosition) transform.position += dir * Mathf.Min(speed * Time.deltaTime, left);
            Vector3 flat = new Vector3(dir.x, 0, dir.z);
            if (updateRotation && flat.sqrMagnitude > 1e-8f) transform.rotation = Quaternion.LookRotation(flat);
        }
    }

    public class NavMeshObstacle : Behaviour
    {
        public bool carving;
    }
}
