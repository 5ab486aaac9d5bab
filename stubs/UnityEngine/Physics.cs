// A stand-in for the game engine's physics: sphere bodies against boxes and against each other,
// triggers, contact messages and raycasts onto boxes. Plain and small, for the scripts' needs only.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// The engine's ForceMode also has VelocityChange, which this enum lacks.
    /// </summary>
    public enum ForceMode { Force, Acceleration, Impulse }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1f;
        public bool isKinematic;
        [NonSerialized] internal Vector3 pendingVelocity;

        public void AddForce(Vector3 force) => AddForce(force, ForceMode.Force);

        // Taken into the velocity at the next physics step.
        public void AddForce(Vector3 force, ForceMode mode) =>
            pendingVelocity = pendingVelocity + (mode == ForceMode.Force ? force / mass * Time.deltaTime
                : mode == ForceMode.Acceleration ? force * Time.deltaTime : force / mass);
    }

    public abstract class Collider : Component
    {
        public bool isTrigger;
        public abstract Bounds bounds { get; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one, center;

        internal Vector3 WorldCenter => transform.TransformPoint(center);
        internal Vector3 HalfExtents => Vector3.Scale(size, transform.lossyScale) * 0.5f;

        // The axis-aligned box around the turned and scaled collider.
        public override Bounds bounds
        {
            get
            {
                var rot = transform.rotation;
                var h = HalfExtents;
                Vector3 ax = rot * new Vector3(h.x, 0, 0), ay = rot * new Vector3(0, h.y, 0), az = rot * new Vector3(0, 0, h.z);
                var ext = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                    Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
                return new Bounds(WorldCenter, ext * 2);
            }
        }

        // The nearest point of the box to p, and the outward normal there.
        internal Vector3 Closest(Vector3 p, out Vector3 normal)
        {
            var rot = transform.rotation;
            var h = HalfExtents;
            var centre = WorldCenter;
            var local = Quaternion.Inverse(rot) * (p - centre);
            var c = new Vector3(Math.Clamp(local.x, -h.x, h.x), Math.Clamp(local.y, -h.y, h.y), Math.Clamp(local.z, -h.z, h.z));
            Vector3 n;
            if ((local - c).magnitude > 1e-5f) n = (local - c).normalized;
            else
            {
                // Inside: out through the nearest face.
                float dx = h.x - Math.Abs(local.x), dy = h.y - Math.Abs(local.y), dz = h.z - Math.Abs(local.z);
                if (dy <= dx && dy <= dz) { n = new Vector3(0, Math.Sign(local.y) >= 0 ? 1 : -1, 0); c.y = h.y * n.y; }
                else if (dx <= dz) { n = new Vector3(Math.Sign(local.x) >= 0 ? 1 : -1, 0, 0); c.x = h.x * n.x; }
                else { n = new Vector3(0, 0, Math.Sign(local.z) >= 0 ? 1 : -1); c.z = h.z * n.z; }
            }
            normal = rot * n;
            return centre + rot * c;
        }

        internal bool Raycast(Ray ray, out float distance)
        {
            distance = 0;
            var inv = Quaternion.Inverse(transform.rotation);
            Vector3 o = inv * (ray.origin - WorldCenter), d = inv * ray.direction, h = HalfExtents;
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, hs = { h.x, h.y, h.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(ds[i]) < 1e-8f)
                {
                    if (Math.Abs(os[i]) > hs[i]) return false;
                    continue;
                }
                float t1 = (-hs[i] - os[i]) / ds[i], t2 = (hs[i] - os[i]) / ds[i];
                tMin = Math.Max(tMin, Math.Min(t1, t2));
                tMax = Math.Min(tMax, Math.Max(t1, t2));
            }
            distance = tMin;
            return tMin <= tMax && tMin >= 0;
        }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        public Vector3 center;

        internal Vector3 WorldCenter => transform.TransformPoint(center);
        internal float WorldRadius
        {
            get { var s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); }
        }

        public override Bounds bounds => new Bounds(WorldCenter, Vector3.one * (WorldRadius * 2));
    }

    // Nothing builds one here; it is only what the scripts compile against.
    public class MeshCollider : Collider
    {
        /// <summary>
        /// A zero-size box at the object's position, not the mesh's bounds that the engine gives.
        /// </summary>
        public override Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public struct ContactPoint
    {
        public Vector3 point;
    }

    public class Collision
    {
        public GameObject gameObject;
        public ContactPoint[] contacts;
    }

    public static class Physics
    {
        static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);
        const float contactSlop = 0.02f;
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>(), inTrigger = new HashSet<(Collider, Collider)>();

        internal static void Clear() { touching.Clear(); inTrigger.Clear(); }

        /// <summary>
        /// Only box colliders are hit, so spheres and mesh colliders are passed through, unlike the
        /// engine; trigger boxes are hit, as by the engine's default setting.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = default;
            float best = float.PositiveInfinity;
            foreach (var box in Engine.ActiveComponents<BoxCollider>())
                if (box.Raycast(ray, out var d) && d < best)
                {
                    best = d;
                    hit = new RaycastHit { collider = box, point = ray.origin + ray.direction * d };
                }
            return hit.collider != null;
        }

        internal static void Step(float dt)
        {
            var bodies = Engine.ActiveComponents<Rigidbody>().ToList();
            var colliders = Engine.ActiveComponents<Collider>().ToList();
            foreach (var body in bodies)
            {
                if (!body.isKinematic)
                {
                    body.velocity = body.velocity + gravity * dt + body.pendingVelocity;
                    body.transform.position = body.transform.position + body.velocity * dt;
                }
                body.pendingVelocity = Vector3.zero;
            }

            var nowTouching = new HashSet<(Collider, Collider)>();
            var nowInTrigger = new HashSet<(Collider, Collider)>();
            var messages = new List<(GameObject to, string message, object arg)>();

            for (int i = 0; i < bodies.Count; i++)
            {
                var body = bodies[i];
                var sphere = body.GetComponent<SphereCollider>();
                // A body whose collider is not a sphere only takes part as the other collider of a
                // sphere body, so box against box is never tested, unlike the engine.
                if (sphere == null) continue;
                foreach (var other in colliders)
                {
                    if (other.gameObject == body.gameObject) continue;
                    var otherBody = other.GetComponent<Rigidbody>();
                    Vector3 point;
                    bool touches;
                    if (other is BoxCollider box)
                    {
                        var c = sphere.WorldCenter;
                        point = box.Closest(c, out var normal);
                        var dist = Vector3.Dot(c - point, normal);
                        touches = dist < sphere.WorldRadius + (other.isTrigger ? 0 : contactSlop);
                        if (touches && !other.isTrigger && !body.isKinematic)
                        {
                            float depth = sphere.WorldRadius - dist;
                            if (depth > 0) body.transform.position = body.transform.position + normal * depth;
                            float into = Vector3.Dot(body.velocity, normal);
                            if (into < 0) body.velocity = body.velocity - normal * into;
                        }
                    }
                    else if (other is SphereCollider ball && (other.isTrigger || otherBody == null || bodies.IndexOf(otherBody) > i))
                    {
                        var otherCentre = ball.WorldCenter;
                        var delta = sphere.WorldCenter - otherCentre;
                        float dist = delta.magnitude, reach = sphere.WorldRadius + ball.WorldRadius;
                        var normal = dist > 1e-5f ? delta / dist : Vector3.up;
                        point = otherCentre + normal * ball.WorldRadius;
                        touches = dist < reach + (other.isTrigger ? 0 : contactSlop);
                        if (touches && !other.isTrigger && !body.isKinematic)
                            Separate(body, otherBody, normal, reach - dist);
                    }
                    else continue;

                    if (!touches) continue;
                    var key = (sphere, other);
                    bool trigger = other.isTrigger || sphere.isTrigger;
                    // Only Enter and OnCollisionStay are sent; the engine also sends
                    // OnTriggerStay, OnTriggerExit and OnCollisionExit, which never come here.
                    if (trigger)
                    {
                        nowInTrigger.Add(key);
                        if (inTrigger.Contains(key)) continue;
                        messages.Add((other.gameObject, "OnTriggerEnter", sphere));
                        messages.Add((body.gameObject, "OnTriggerEnter", other));
                    }
                    else
                    {
                        // Enter on the first step of a touch, then Stay on every step it lasts, the first included.
                        nowTouching.Add(key);
                        // These go out even when the body is kinematic and the other collider has
                        // no body, a pair the engine's collision matrix leaves without messages.
                        var contacts = new[] { new ContactPoint { point = point } };
                        foreach (var message in touching.Contains(key) ? new[] { "OnCollisionStay" } : new[] { "OnCollisionEnter", "OnCollisionStay" })
                        {
                            messages.Add((body.gameObject, message, new Collision { gameObject = other.gameObject, contacts = contacts }));
                            messages.Add((other.gameObject, message, new Collision { gameObject = body.gameObject, contacts = contacts }));
                        }
                    }
                }
            }

            touching = nowTouching;
            inTrigger = nowInTrigger;
            foreach (var (to, message, arg) in messages) Engine.Send(to, message, arg);
        }

        // Pushes two spheres apart and takes their closing speed, each by its share of the mass.
        static void Separate(Rigidbody a, Rigidbody b, Vector3 normal, float depth)
        {
            float wa = 1f / a.mass, wb = b == null || b.isKinematic ? 0 : 1f / b.mass;
            if (depth > 0)
            {
                a.transform.position = a.transform.position + normal * (depth * wa / (wa + wb));
                if (wb > 0) b.transform.position = b.transform.position - normal * (depth * wb / (wa + wb));
            }
            var closing = Vector3.Dot(a.velocity - (b == null ? Vector3.zero : b.velocity), normal);
            if (closing >= 0) return;
            float j = -closing / (wa + wb);
            a.velocity = a.velocity + normal * (j * wa);
            if (wb > 0) b.velocity = b.velocity - normal * (j * wb);
        }
    }
}
