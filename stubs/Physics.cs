// Stand-in for the Unity engine's physics: sphere colliders only, a sphere cast, and trigger enters.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Behaviour
    {
        public bool isTrigger;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        public Vector3 center;

        internal Vector3 WorldCenter => transform.position + transform.rotation * center;
    }

    public enum QueryTriggerInteraction
    {
        UseGlobal,
        Ignore,
        Collide
    }

    /// <summary>
    /// Its one field is an inaccessible reference, so the compiler treats an unassigned
    /// RaycastHit local as assigned, as the scripts expect of Unity's.
    /// </summary>
    public struct RaycastHit
    {
        internal Hit Data;

        public float distance => Data.Distance;
        public Vector3 point => Data.Point;
        public Vector3 normal => Data.Normal;
        public Collider collider => Data.Collider;
        public Transform transform => Data.Collider.transform;
    }

    internal sealed class Hit
    {
        internal float Distance = float.PositiveInfinity;
        internal Vector3 Point;
        internal Vector3 Normal;
        internal Collider Collider;
    }

    public static class Physics
    {
        private static HashSet<(SphereCollider, SphereCollider)> Touching = new HashSet<(SphereCollider, SphereCollider)>();

        private static List<SphereCollider> Colliders()
        {
            return Object.FindObjectsOfType<SphereCollider>().Where(c => c.enabled).ToList();
        }

        /// <summary>
        /// The nearest collider in the mask that the sphere swept from origin meets within
        /// maxDistance; colliders that already overlap the start are skipped.
        /// </summary>
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            hitInfo = new RaycastHit { Data = new Hit() };
            direction = direction.normalized;
            foreach (SphereCollider collider in Colliders())
            {
                if ((layerMask & (1 << collider.gameObject.layer)) == 0 || (collider.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore))
                {
                    continue;
                }
                // Where the ray from origin meets the collider's sphere grown by the cast's radius.
                float reach = radius + collider.radius;
                Vector3 offset = origin - collider.WorldCenter;
                float along = Vector3.Dot(offset, direction);
                float outside = offset.sqrMagnitude - reach * reach;
                float discriminant = along * along - outside;
                if (outside <= 0 || discriminant < 0)
                {
                    continue;
                }
                float distance = -along - Mathf.Sqrt(discriminant);
                if (distance >= 0 && distance <= maxDistance && distance < hitInfo.distance)
                {
                    Vector3 normal = (offset + direction * distance) / reach;
                    hitInfo.Data = new Hit { Distance = distance, Normal = normal, Point = collider.WorldCenter + normal * collider.radius, Collider = collider };
                }
            }
            return hitInfo.collider != null;
        }

        /// <summary>Sends OnTriggerEnter to both objects of each pair that begins to overlap.</summary>
        internal static void Simulate()
        {
            List<SphereCollider> colliders = Colliders();
            HashSet<(SphereCollider, SphereCollider)> touching = new HashSet<(SphereCollider, SphereCollider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    SphereCollider a = colliders[i];
                    SphereCollider b = colliders[j];
                    float reach = a.radius + b.radius;
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && (a.WorldCenter - b.WorldCenter).sqrMagnitude < reach * reach)
                    {
                        touching.Add((a, b));
                    }
                }
            }
            foreach ((SphereCollider a, SphereCollider b) in touching.Where(pair => !Touching.Contains(pair)).ToList())
            {
                a.gameObject.SendMessage("OnTriggerEnter", b, SendMessageOptions.DontRequireReceiver);
                b.gameObject.SendMessage("OnTriggerEnter", a, SendMessageOptions.DontRequireReceiver);
            }
            Touching = touching;
        }
    }
}
