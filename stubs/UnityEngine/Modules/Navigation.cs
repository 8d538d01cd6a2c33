// Stand-in for UnityEngine.AI: there is no baked navigation mesh, so every path is the straight line to the
// destination and is always complete; an agent walks it at its speed, once a frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

    public sealed class NavMeshPath
    {
        public Vector3[] corners { get; internal set; } = new Vector3[0];
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
    }

    public struct OffMeshLinkData
    {
        public Vector3 startPos, endPos;
    }

    public static class NavMesh
    {
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.corners = new[] { sourcePosition, targetPosition };
            path.status = NavMeshPathStatus.PathComplete;
            return true;
        }
    }

    public sealed class NavMeshObstacle : Behaviour { }

    public sealed class NavMeshAgent : Behaviour
    {
        static readonly List<NavMeshAgent> s_All = new List<NavMeshAgent>();
        public float speed = 3.5f, stoppingDistance;
        /// <summary>Kept only: there are no areas to keep out of.</summary>
        public int areaMask = -1;
        Vector3 m_Destination, m_Velocity;
        bool m_VelocitySet;
        /// <summary>The agent's own position when it has no path, as in Unity.</summary>
        public Vector3 destination => hasPath ? m_Destination : transform.position;
        public bool hasPath { get; private set; }
        public bool pathPending => false;
        public bool isStopped { get; set; }
        public bool isOnOffMeshLink => false;
        public OffMeshLinkData currentOffMeshLinkData => default;
        public float remainingDistance => hasPath ? Vector3.Distance(transform.position, destination) : 0f;
        public NavMeshPath path => new NavMeshPath
        {
            corners = hasPath ? new[] { transform.position, destination } : new Vector3[0],
            status = NavMeshPathStatus.PathComplete,
        };
        /// <summary>Set by hand with no path, the agent moves by it in the next frame, along its floor (the mesh keeps its height).</summary>
        public Vector3 velocity { get => m_Velocity; set { m_Velocity = value; m_VelocitySet = true; } }

        NavMeshAgent() { s_All.Add(this); }
        internal override void OnComponentDestroy() { base.OnComponentDestroy(); s_All.Remove(this); }

        public bool SetDestination(Vector3 target)
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh.");
                return false;
            }
            m_Destination = target;
            hasPath = true;
            return true;
        }
        public void ResetPath() { hasPath = false; m_Velocity = Vector3.zero; }
        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            ResetPath();
            return true;
        }
        public void CompleteOffMeshLink() { }
        [Obsolete] public void Stop() => isStopped = true;
        [Obsolete] public void Resume() => isStopped = false;

        void OnDisable() => ResetPath();

        internal static void StepAll()
        {
            s_All.RemoveAll(a => a.m_Destroyed);
            foreach (var a in s_All.ToList()) if (a.isActiveAndEnabled && a.gameObject.InLoadedScene) a.Step(Time.deltaTime);
        }

        void Step(float dt)
        {
            if (isStopped) { m_Velocity = Vector3.zero; return; }
            if (!hasPath)
            {
                if (m_VelocitySet) transform.position += new Vector3(m_Velocity.x, 0, m_Velocity.z) * dt; else m_Velocity = Vector3.zero;
                m_VelocitySet = false;
                return;
            }
            var to = m_Destination - transform.position;
            float dist = to.magnitude;
            if (dist <= Mathf.Max(stoppingDistance, 1e-4f)) { m_Velocity = Vector3.zero; if (dist <= 1e-4f) hasPath = false; return; }
            m_Velocity = to / dist * speed;
            transform.position = dist <= speed * dt ? m_Destination : transform.position + m_Velocity * dt;
        }
    }
}
