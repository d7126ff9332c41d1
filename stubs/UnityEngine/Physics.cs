// Stand-in for Unity's engine (not Unity): rigid bodies, sphere colliders, contacts and ray casts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public class Rigidbody : Component
    {
        public Vector3 velocity = Vector3.zero;
        public float drag;
        public float mass = 1;
        public bool isKinematic;
        public bool useGravity = true;
        internal Vector3 pendingForce = Vector3.zero, pendingAcceleration = Vector3.zero, pendingVelocity = Vector3.zero;

        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
        public void AddForce(float x, float y, float z, ForceMode mode) { AddForce(new Vector3(x, y, z), mode); }
        public void AddForce(Vector3 force, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force: pendingForce += force / mass; break;
                case ForceMode.Acceleration: pendingAcceleration += force; break;
                case ForceMode.Impulse: pendingVelocity += force / mass; break;
                case ForceMode.VelocityChange: pendingVelocity += force; break;
            }
        }
        public void AddRelativeForce(Vector3 force, ForceMode mode) { AddForce(transform.TransformDirection(force), mode); }
        public void AddRelativeForce(float x, float y, float z, ForceMode mode) { AddRelativeForce(new Vector3(x, y, z), mode); }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        internal Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody r = t.gameObject.rigidbody;
                    if (r) return r;
                }
                return null;
            }
        }
        internal virtual Vector3 worldCenter { get { return transform.position; } }
        internal virtual float worldRadius { get { return 0; } }
    }

    /// <summary>The game's bodies are spheres; the radius scales with the object.</summary>
    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        public Vector3 center = Vector3.zero;
        internal override Vector3 worldCenter { get { return transform.TransformPoint(center); } }
        internal override float worldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            }
        }
    }

    public class Collision
    {
        public GameObject gameObject { get { return collider.gameObject; } }
        public Collider collider { get; internal set; }
        public Transform transform { get { return collider.transform; } }
        public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        public Transform transform { get { return collider.transform; } }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance)
        {
            return Raycast(origin, direction, out hit, distance, DefaultRaycastLayers);
        }
        public static bool Raycast(Ray ray, out RaycastHit hit, float distance) { return Raycast(ray.origin, ray.direction, out hit, distance, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int layerMask) { return Raycast(ray.origin, ray.direction, out hit, distance, layerMask); }

        /// <summary>The nearest collider hit within the distance on the layers in the mask; a ray starting inside a collider does not hit it.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance, int layerMask)
        {
            hit = new RaycastHit();
            Vector3 d = direction.normalized;
            if (d.sqrMagnitude == 0) return false;
            bool found = false;
            float best = distance;
            foreach (Collider c in Host.LiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Vector3 center = c.worldCenter;
                float r = c.worldRadius;
                Vector3 oc = origin - center;
                if (oc.sqrMagnitude <= r * r) continue;
                float b = Vector3.Dot(oc, d);
                float disc = b * b - (oc.sqrMagnitude - r * r);
                if (disc < 0) continue;
                float t = -b - (float)Math.Sqrt(disc);
                if (t < 0 || t > best) continue;
                best = t;
                found = true;
                hit.distance = t;
                hit.point = origin + d * t;
                hit.normal = (hit.point - center).normalized;
                hit.collider = c;
            }
            return found;
        }

        static Dictionary<long, Collider[]> contacts = new Dictionary<long, Collider[]>();
        static readonly Dictionary<Collider, long> ids = new Dictionary<Collider, long>();
        static long nextId;

        internal static void Reset() { contacts.Clear(); ids.Clear(); }

        static long Id(Collider c)
        {
            long id;
            if (!ids.TryGetValue(c, out id)) { id = ++nextId; ids[c] = id; }
            return id;
        }

        /// <summary>Moves the bodies, pushes solid contacts apart and sends contact messages.</summary>
        internal static void Step(float dt)
        {
            foreach (GameObject go in Host.objects.ToArray())
            {
                if (go.destroyed || go.prefab || !go.activeInHierarchy) continue;
                Rigidbody rb = go.rigidbody;
                if (rb == null) continue;
                if (rb.isKinematic)
                {
                    rb.pendingForce = rb.pendingAcceleration = rb.pendingVelocity = Vector3.zero;
                    continue;
                }
                Vector3 v = rb.velocity + rb.pendingVelocity + (rb.pendingForce + rb.pendingAcceleration) * dt;
                if (rb.useGravity) v += gravity * dt;
                v *= Math.Max(0f, 1f - rb.drag * dt);
                rb.velocity = v;
                rb.pendingForce = rb.pendingAcceleration = rb.pendingVelocity = Vector3.zero;
                go.transform.position += v * dt;
            }

            List<Collider> all = Host.LiveColliders();
            Dictionary<long, Collider[]> now = new Dictionary<long, Collider[]>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider a = all[i], b = all[j];
                    Rigidbody ra = a.attachedRigidbody, rbb = b.attachedRigidbody;
                    if (ra == null && rbb == null) continue;
                    if (ra != null && ReferenceEquals(ra, rbb)) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    bool dynA = ra != null && !ra.isKinematic, dynB = rbb != null && !rbb.isKinematic;
                    if (!trigger && !dynA && !dynB) continue;
                    Vector3 delta = b.worldCenter - a.worldCenter;
                    float dist = delta.magnitude, reach = a.worldRadius + b.worldRadius;
                    if (dist > reach + (trigger ? 0 : 0.01f)) continue;
                    if (!trigger) Separate(delta, dist, reach, dynA ? ra : null, dynB ? rbb : null);
                    long ia = Id(a), ib = Id(b);
                    now[ia < ib ? ia * 1000003 + ib : ib * 1000003 + ia] = new Collider[] { a, b };
                }

            Dictionary<long, Collider[]> before = contacts;
            contacts = now;
            foreach (KeyValuePair<long, Collider[]> pair in now)
                Notify(pair.Value, before.ContainsKey(pair.Key) ? "Stay" : "Enter");
            foreach (KeyValuePair<long, Collider[]> pair in before)
                if (!now.ContainsKey(pair.Key) && pair.Value[0] && pair.Value[1])
                    Notify(pair.Value, "Exit");
        }

        /// <summary>
        /// Contacts only stop motion along the normal here, with no friction or bounce applied,
        /// whereas Unity's default physics material has friction.
        /// </summary>
        static void Separate(Vector3 delta, float dist, float reach, Rigidbody a, Rigidbody b)
        {
            Vector3 n = dist > 1e-6f ? delta / dist : Vector3.up;
            float overlap = reach - dist;
            float shareA = a != null && b != null ? 0.5f : 1f;
            if (a != null)
            {
                a.transform.position -= n * (overlap * shareA);
                float into = Vector3.Dot(a.velocity, n);
                if (into > 0) a.velocity -= n * into;
            }
            if (b != null)
            {
                b.transform.position += n * (overlap * (1 - (a != null ? shareA : 0)));
                float into = Vector3.Dot(b.velocity, -n);
                if (into > 0) b.velocity += n * into;
            }
        }

        static void Notify(Collider[] pair, string phase)
        {
            Collider a = pair[0], b = pair[1];
            if (a.isTrigger || b.isTrigger)
            {
                Host.Message(a.gameObject, "OnTrigger" + phase, b);
                Host.Message(b.gameObject, "OnTrigger" + phase, a);
            }
            else
            {
                Host.Message(a.gameObject, "OnCollision" + phase, new Collision { collider = b });
                Host.Message(b.gameObject, "OnCollision" + phase, new Collision { collider = a });
            }
        }
    }
}
