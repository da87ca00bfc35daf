// Plain stand-in for the Unity engine's physics: gravity, rigidbodies moved by their velocity, box
// colliders, raycasts and the enter messages. Bodies pass through each other; nothing is resolved.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Behaviour
    {
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal void WorldBounds(out Vector3 min, out Vector3 max)
        {
            min = Vector3.one * float.PositiveInfinity;
            max = -min;
            for (int i = 0; i < 8; i++)
            {
                var corner = new Vector3((i & 1) - 0.5f, (i >> 1 & 1) - 0.5f, (i >> 2) - 0.5f);
                var p = transform.TransformPoint(center + Vector3.Scale(size, corner));
                for (int a = 0; a < 3; a++)
                {
                    min[a] = Mathf.Min(min[a], p[a]);
                    max[a] = Mathf.Max(max[a], p[a]);
                }
            }
        }
    }

    public enum RigidbodyConstraints { None = 0, FreezeRotation = 112 }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public bool isKinematic, useGravity = true;
        public RigidbodyConstraints constraints;
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
        public Transform transform => collider.transform;
    }

    public class Collision
    {
        public Collider collider;
        public GameObject gameObject => collider.gameObject;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        static readonly HashSet<(BoxCollider, BoxCollider)> touching = new HashSet<(BoxCollider, BoxCollider)>();

        static List<BoxCollider> Colliders() => Array.FindAll(Object.FindObjectsOfType<BoxCollider>(), c => c.enabled).ToList();

        /// <summary>
        /// The nearest box in the mask that the ray enters within maxDistance. As in the engine, a box
        /// that holds the origin is not hit.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            float best = maxDistance;
            // Only enabled BoxColliders take part, so other collider shapes, which Unity would
            // test, are never hit.
            foreach (var c in Colliders())
            {
                if ((layerMask & 1 << c.gameObject.layer) == 0) continue;
                var t = c.transform;
                Vector3 o = t.InverseTransformPoint(origin), d = t.InverseTransformPoint(origin + direction) - o;
                o -= c.center;
                float near = float.NegativeInfinity, far = float.PositiveInfinity;
                for (int a = 0; a < 3; a++)
                {
                    float h = c.size[a] * 0.5f;
                    if (d[a] == 0f)
                    {
                        if (Mathf.Abs(o[a]) > h) far = float.NegativeInfinity;
                        continue;
                    }
                    float t1 = (-h - o[a]) / d[a], t2 = (h - o[a]) / d[a];
                    near = Mathf.Max(near, Mathf.Min(t1, t2));
                    far = Mathf.Min(far, Mathf.Max(t1, t2));
                }
                float distance = near * direction.magnitude;
                if (near > far || near <= 0f || distance > best) continue;
                best = distance;
                hitInfo = new RaycastHit { collider = c, distance = distance };
            }
            return hitInfo.collider != null;
        }

        /// <summary>Moves the bodies, then sends the enter messages for boxes that began to overlap.</summary>
        internal static void Simulate()
        {
            // Bodies step by the frame's deltaTime on each call, not by a fixed timestep as
            // Unity's physics does.
            float dt = Time.deltaTime;
            foreach (var rb in Object.FindObjectsOfType<Rigidbody>())
            {
                if (rb.isKinematic) continue;
                if (rb.useGravity) rb.velocity += gravity * dt;
                rb.transform.position += rb.velocity * dt;
                if (rb.constraints == RigidbodyConstraints.None)
                    rb.transform.rotation = Quaternion.Euler(rb.angularVelocity * (Mathf.Rad2Deg * dt)) * rb.transform.rotation;
            }

            var colliders = Colliders();
            var now = new HashSet<(BoxCollider, BoxCollider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    BoxCollider a = colliders[i], b = colliders[j];
                    // As in the engine, only a pair with a body in it sends messages.
                    if (a.GetComponent<Rigidbody>() == null && b.GetComponent<Rigidbody>() == null) continue;
                    if (!Overlap(a, b)) continue;
                    now.Add((a, b));
                    if (touching.Contains((a, b))) continue;
                    // Only enter messages are sent; Unity also sends Stay and Exit messages, which
                    // this class never does.
                    if (a.isTrigger || b.isTrigger)
                    {
                        Engine.SendAll(a.gameObject, "OnTriggerEnter", b);
                        Engine.SendAll(b.gameObject, "OnTriggerEnter", a);
                    }
                    else
                    {
                        Engine.SendAll(a.gameObject, "OnCollisionEnter", new Collision { collider = b });
                        Engine.SendAll(b.gameObject, "OnCollisionEnter", new Collision { collider = a });
                    }
                }
            touching.Clear();
            touching.UnionWith(now);
        }

        static bool Overlap(BoxCollider a, BoxCollider b)
        {
            // Each box is widened to its world axis-aligned bounds, so a rotated box overlaps over
            // more space than its true shape, where Unity tests the actual shapes.
            a.WorldBounds(out var amin, out var amax);
            b.WorldBounds(out var bmin, out var bmax);
            for (int i = 0; i < 3; i++)
                if (amin[i] >= bmax[i] || bmin[i] >= amax[i]) return false;
            return true;
        }
    }
}
