// Stands in for the Cinemachine package: the camera's target group keeps its member list; no
// camera is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineTargetGroup : MonoBehaviour
    {
        public struct Target
        {
            public Transform target;
            public float weight;
            public float radius;
        }

        public List<Target> m_Targets = new List<Target>();

        public void AddMember(Transform t, float weight, float radius) =>
            m_Targets.Add(new Target { target = t, weight = weight, radius = radius });

        public void RemoveMember(Transform t) => m_Targets.RemoveAll(m => m.target == t);
    }
}
