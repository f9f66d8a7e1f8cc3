// Stand-in for the engine's 2D physics, kept plain: bodies fall and move by their velocity, colliders
// are boxes or circles around their transforms, overlaps raise the trigger and collision callbacks,
// and line, ray and circle casts test the same shapes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D
    {
        Dynamic,
        Kinematic,
        Static
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public float mass = 1;
        public float gravityScale = 1;
        public bool simulated = true;
        public bool freezeRotation;
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;

        public bool isKinematic
        {
            get { return bodyType == RigidbodyType2D.Kinematic; }
            set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        }

        // Degrees about z, as the engine's 2D bodies keep it.
        public float rotation
        {
            get
            {
                float z = transform.eulerAngles.z;
                return z > 180 ? z - 360 : z;
            }
            set { transform.rotation = Quaternion.Euler(0, 0, value); }
        }

        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        public void AddForce(Vector2 force)
        {
            // Velocity changes at once here, whereas Unity applies an added force during the next
            // physics step.
            velocity += force / mass * Time.fixedDeltaTime;
        }

        public void AddTorque(float torque)
        {
            // Torque is divided by mass here, while Unity divides it by the body's rotational
            // inertia.
            if (!freezeRotation)
                angularVelocity += torque / mass * Time.fixedDeltaTime;
        }

        public void MoveRotation(float angle)
        {
            // The angle is set at once here, whereas Unity turns the body to it during the next
            // physics step.
            rotation = angle;
        }

        // A body held by an enabled hinge stays where its joint holds it.
        internal bool Moves
        {
            get
            {
                if (!simulated || bodyType != RigidbodyType2D.Dynamic || !gameObject.activeInHierarchy)
                    return false;
                HingeJoint2D hinge = GetComponent<HingeJoint2D>();
                return hinge == null || !hinge.enabled;
            }
        }
    }

    public class Joint2D : Behaviour
    {
    }

    public class HingeJoint2D : Joint2D
    {
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody2D r = t.GetComponent<Rigidbody2D>();
                    if (r != null)
                        return r;
                }
                return null;
            }
        }

        // Local half size of the box the collider stands for, or its radius when it is a circle.
        internal virtual Vector2 LocalHalfSize { get { return new Vector2(0.5f, 0.5f); } }
        internal virtual bool IsCircle { get { return false; } }

        internal Vector2 Center { get { return transform.TransformPoint(offset); } }

        internal float Radius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return LocalHalfSize.x * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            }
        }

        // The world box around the turned and scaled shape.
        internal void Bounds(out Vector2 min, out Vector2 max)
        {
            if (IsCircle)
            {
                float r = Radius;
                min = Center - new Vector2(r, r);
                max = Center + new Vector2(r, r);
                return;
            }
            Vector2 h = LocalHalfSize;
            min = new Vector2(float.MaxValue, float.MaxValue);
            max = new Vector2(float.MinValue, float.MinValue);
            for (int i = 0; i < 4; i++)
            {
                Vector2 p = transform.TransformPoint(offset + new Vector2(i % 2 == 0 ? -h.x : h.x, i < 2 ? -h.y : h.y));
                min = new Vector2(Math.Min(min.x, p.x), Math.Min(min.y, p.y));
                max = new Vector2(Math.Max(max.x, p.x), Math.Max(max.y, p.y));
            }
        }

        /// <summary>
        /// A turned box is tested through its world-aligned bounding box, so it can report overlaps
        /// that Unity's exact shape test would not.
        /// </summary>
        internal bool Overlaps(Collider2D other)
        {
            if (IsCircle && other.IsCircle)
                return Vector2.Distance(Center, other.Center) <= Radius + other.Radius;
            if (IsCircle || other.IsCircle)
            {
                Collider2D circle = IsCircle ? this : other;
                Collider2D box = IsCircle ? other : this;
                box.Bounds(out Vector2 bmin, out Vector2 bmax);
                Vector2 c = circle.Center;
                Vector2 nearest = new Vector2(Mathf.Clamp(c.x, bmin.x, bmax.x), Mathf.Clamp(c.y, bmin.y, bmax.y));
                return Vector2.Distance(c, nearest) <= circle.Radius;
            }
            Bounds(out Vector2 amin, out Vector2 amax);
            other.Bounds(out Vector2 omin, out Vector2 omax);
            return amin.x <= omax.x && omin.x <= amax.x && amin.y <= omax.y && omin.y <= amax.y;
        }

        // Where the segment from a to b first enters the shape grown by pad, as a fraction of it.
        internal bool Intersect(Vector2 a, Vector2 b, float pad, out float fraction)
        {
            fraction = 0;
            Vector2 d = b - a;
            if (IsCircle)
            {
                Vector2 f = a - Center;
                float r = Radius + pad;
                float qa = Vector2.Dot(d, d), qb = 2 * Vector2.Dot(f, d), qc = Vector2.Dot(f, f) - r * r;
                if (qc <= 0)
                    return true;
                if (qa < 1e-12f)
                    return false;
                float disc = qb * qb - 4 * qa * qc;
                if (disc < 0)
                    return false;
                fraction = (-qb - (float)Math.Sqrt(disc)) / (2 * qa);
                return fraction >= 0 && fraction <= 1;
            }
            Bounds(out Vector2 min, out Vector2 max);
            min -= new Vector2(pad, pad);
            max += new Vector2(pad, pad);
            float t0 = 0, t1 = 1;
            if (!Slab(a.x, d.x, min.x, max.x, ref t0, ref t1) || !Slab(a.y, d.y, min.y, max.y, ref t0, ref t1))
                return false;
            fraction = t0;
            return true;
        }

        static bool Slab(float start, float dir, float min, float max, ref float t0, ref float t1)
        {
            if (Math.Abs(dir) < 1e-9f)
                return start >= min && start <= max;
            float ta = (min - start) / dir, tb = (max - start) / dir;
            if (ta > tb)
            {
                float s = ta;
                ta = tb;
                tb = s;
            }
            t0 = Math.Max(t0, ta);
            t1 = Math.Min(t1, tb);
            return t0 <= t1;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Vector2 LocalHalfSize { get { return size / 2; } }
    }

    /// <summary>
    /// Tested as a plain box of this size, unlike Unity's capsule with its rounded ends.
    /// </summary>
    public class CapsuleCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Vector2 LocalHalfSize { get { return size / 2; } }
    }

    /// <summary>
    /// Tested as a box of this size here, while Unity's polygon collider has no size and follows
    /// its points.
    /// </summary>
    public class PolygonCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Vector2 LocalHalfSize { get { return size / 2; } }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override Vector2 LocalHalfSize { get { return new Vector2(radius, radius); } }
        internal override bool IsCircle { get { return true; } }
    }

    public struct RaycastHit2D
    {
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public float fraction { get; internal set; }
        public Collider2D collider { get; internal set; }
        public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }

        public Transform transform
        {
            get
            {
                if (collider == null)
                    return null;
                Rigidbody2D r = collider.attachedRigidbody;
                return r != null ? r.transform : collider.transform;
            }
        }

        public static implicit operator bool(RaycastHit2D hit)
        {
            return hit.collider != null;
        }
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
        public Rigidbody2D rigidbody { get { return collider.attachedRigidbody; } }
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end)
        {
            return LinecastAll(start, end, DefaultRaycastLayers);
        }

        public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end, int layer_mask)
        {
            return Cast(start, end, 0, layer_mask);
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            return Raycast(origin, direction, float.PositiveInfinity);
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance)
        {
            // An infinite distance is cut to 1e5 here, so colliders farther away are never hit,
            // unlike Unity.
            return Cast(origin, origin + direction.normalized * Math.Min(distance, 1e5f), 0, DefaultRaycastLayers).FirstOrDefault();
        }

        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction)
        {
            return CircleCast(origin, radius, direction, float.PositiveInfinity);
        }

        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance)
        {
            return Cast(origin, origin + direction.normalized * Math.Min(distance, 1e5f), radius, DefaultRaycastLayers).FirstOrDefault();
        }

        static RaycastHit2D[] Cast(Vector2 a, Vector2 b, float pad, int layer_mask)
        {
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            foreach (Collider2D c in World.LiveColliders())
            {
                if ((layer_mask & (1 << c.gameObject.layer)) == 0)
                    continue;
                if (c.Intersect(a, b, pad, out float f))
                {
                    Vector2 p = a + (b - a) * f;
                    // The normal is always the reversed cast direction here, whereas Unity gives
                    // the surface normal at the hit point.
                    hits.Add(new RaycastHit2D { collider = c, fraction = f, point = p, normal = (a - b).normalized });
                }
            }
            return hits.OrderBy(h => h.fraction).ToArray();
        }

        // One fixed step: bodies move, then new overlaps raise their callbacks.
        internal static void Step(float dt)
        {
            foreach (Rigidbody2D body in World.SceneObjects().SelectMany(g => g.components).OfType<Rigidbody2D>().ToList())
            {
                if (body.destroyed || !body.Moves)
                    continue;
                body.velocity += gravity * body.gravityScale * dt;
                body.transform.position += (Vector3)(body.velocity * dt);
                if (!body.freezeRotation && body.angularVelocity != 0)
                    body.rotation = body.rotation + body.angularVelocity * dt;
            }

            // Bodies pass through one another here: unlike Unity, nothing pushes overlapping
            // colliders apart.
            List<Collider2D> colliders = World.LiveColliders();
            HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if ((ra == null && rb == null) || ra == rb || !a.Overlaps(b))
                        continue;
                    now.Add((a, b));
                    // Only enter messages are raised; Unity also sends stay and exit messages,
                    // which this stub never sends.
                    if (touching.Contains((a, b)))
                        continue;
                    if (a.isTrigger || b.isTrigger)
                    {
                        Notify(a, ra, "OnTriggerEnter2D", b);
                        Notify(b, rb, "OnTriggerEnter2D", a);
                    }
                    else
                    {
                        Notify(a, ra, "OnCollisionEnter2D", new Collision2D { collider = b });
                        Notify(b, rb, "OnCollisionEnter2D", new Collision2D { collider = a });
                    }
                }
            }
            touching = now;
        }

        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        internal static void Reset()
        {
            touching.Clear();
            gravity = new Vector2(0, -9.81f);
        }

        static void Notify(Collider2D self, Rigidbody2D body, string message, object arg)
        {
            if (self.destroyed)
                return;
            World.SendMessage(self.gameObject, message, arg, true);
            if (body != null && body.gameObject != self.gameObject)
                World.SendMessage(body.gameObject, message, arg, true);
        }
    }
}
