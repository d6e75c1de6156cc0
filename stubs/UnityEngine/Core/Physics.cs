// Stand-in for Unity's 2D physics: bodies moved by velocity and gravity each fixed step, colliders as
// axis-aligned boxes, overlap messages (collision/trigger), resting on static colliders, RaycastAll by bounds.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float mass = 1, gravityScale = 1;
        public bool isKinematic, simulated = true;
        [NonSerialized] internal Vector2 hitVelocity;   // velocity before this step's rest, for relativeVelocity

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            // Force mode changes velocity at once by force / mass * fixedDeltaTime, not at the
            // next step as Unity does; with mass 2 and fixedDeltaTime 0.02, a force of (10, 0)
            // adds (0.1, 0).
            velocity += mode == ForceMode2D.Impulse ? force / mass : force / mass * Time.fixedDeltaTime;
        }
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
                    var rb = t.gameObject.GetComponent<Rigidbody2D>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }
        protected virtual Vector2 Size => Vector2.zero;
        /// <summary>
        /// Bounds ignore rotation and the offset is not rotated either, unlike Unity, whose
        /// collider bounds enclose the rotated shape.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale, p = transform.position;
                Vector2 size = Size;
                return new Bounds(new Vector3(p.x + offset.x * s.x, p.y + offset.y * s.y, p.z), new Vector3(Math.Abs(size.x), Math.Abs(size.y), 0));
            }
        }
        /// <summary>
        /// The test uses the bounding box, so a point in a circle's corner region counts as inside,
        /// unlike Unity, which tests the real shape.
        /// </summary>
        public bool OverlapPoint(Vector2 point)
        {
            Bounds b = bounds;
            return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        protected override Vector2 Size => new Vector2(size.x * transform.lossyScale.x, size.y * transform.lossyScale.y);
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        protected override Vector2 Size
        {
            get { Vector3 s = transform.lossyScale; float d = 2 * radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); return new Vector2(d, d); }
        }
    }

    public class HingeJoint2D : Behaviour { }

    public struct ContactPoint2D
    {
        public Vector2 point;
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
        public ContactPoint2D[] contacts { get; internal set; }
        public Vector2 relativeVelocity { get; internal set; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public float distance;
        public Transform transform => collider?.transform;
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        public static bool queriesHitTriggers = true;   // the project's Physics 2D setting "Queries Hit Triggers"
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        internal static void Reset()
        {
            gravity = new Vector2(0, -9.81f);
            queriesHitTriggers = true;
            touching.Clear();
        }

        static Collider2D[] Colliders() => Engine.SceneObjects().Where(g => g.activeInHierarchy)
            .SelectMany(g => g.components).OfType<Collider2D>().Where(c => c.enabled && !c.destroyed).ToArray();

        static bool Overlap(Bounds a, Bounds b) =>
            a.min.x <= b.max.x && a.max.x >= b.min.x && a.min.y <= b.max.y && a.max.y >= b.min.y;

        /// <summary>
        /// Unlike Unity, bodies never push each other or stop against walls: only a falling,
        /// non-kinematic body is stopped, and only on top of a collider with no rigidbody.
        /// </summary>
        internal static void Step(float dt)
        {
            Collider2D[] all = Colliders();
            Rigidbody2D[] bodies = Engine.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components)
                .OfType<Rigidbody2D>().Where(b => b.simulated && !b.destroyed).ToArray();
            Collider2D[] ground = all.Where(c => !c.isTrigger && c.attachedRigidbody == null).ToArray();
            foreach (Rigidbody2D body in bodies)
            {
                // Kinematic bodies follow their velocity without gravity, as in Unity.
                if (!body.isKinematic) body.velocity += gravity * body.gravityScale * dt;
                body.hitVelocity = body.velocity;
                Collider2D[] own = all.Where(c => !c.isTrigger && c.attachedRigidbody == body).ToArray();
                float bottom = own.Length > 0 ? own.Min(c => c.bounds.min.y) : 0;
                body.position += body.velocity * dt;
                if (body.isKinematic || body.velocity.y >= 0 || own.Length == 0) continue;
                // A falling body whose bottom was at or above a static collider's top comes to rest on it.
                float rest = float.NegativeInfinity;
                foreach (Collider2D g in ground)
                {
                    Bounds gb = g.bounds;
                    if (bottom < gb.max.y - 1e-4f) continue;
                    if (own.Any(c => Overlap(c.bounds, gb))) rest = Math.Max(rest, gb.max.y);
                }
                if (float.IsNegativeInfinity(rest)) continue;
                float now = own.Min(c => c.bounds.min.y);
                body.position += new Vector2(0, rest - now);
                body.velocity = new Vector2(body.velocity.x, 0);
            }
            Contacts(Colliders());
        }

        static void Contacts(Collider2D[] all)
        {
            var now = new HashSet<(Collider2D, Collider2D)>();
            var boxes = all.ToDictionary(c => c, c => c.bounds);
            var rbs = all.ToDictionary(c => c, c => c.attachedRigidbody);
            for (int i = 0; i < all.Length; i++)
                for (int j = i + 1; j < all.Length; j++)
                {
                    Collider2D a = all[i], b = all[j];
                    Rigidbody2D ra = rbs[a], rb = rbs[b];
                    if (ra == null && rb == null || ra == rb) continue;
                    if (ra != null && !ra.simulated || rb != null && !rb.simulated) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    // Solid contacts need a dynamic body on one side.
                    if (!trigger && (ra == null || ra.isKinematic) && (rb == null || rb.isKinematic)) continue;
                    if (Overlap(boxes[a], boxes[b])) now.Add(a.id < b.id ? (a, b) : (b, a));
                }
            foreach (var p in now)
            {
                bool trigger = p.Item1.isTrigger || p.Item2.isTrigger;
                bool entered = !touching.Contains(p);
                if (trigger) Both(p.Item1, p.Item2, entered ? "OnTriggerEnter2D" : "OnTriggerStay2D", (x, y) => y);
                else if (entered)
                {
                    Bounds a = boxes[p.Item1], b = boxes[p.Item2];
                    var point = new Vector2((Math.Max(a.min.x, b.min.x) + Math.Min(a.max.x, b.max.x)) / 2, (Math.Max(a.min.y, b.min.y) + Math.Min(a.max.y, b.max.y)) / 2);
                    Both(p.Item1, p.Item2, "OnCollisionEnter2D", (x, y) => new Collision2D
                    {
                        collider = y, contacts = new[] { new ContactPoint2D { point = point } },
                        relativeVelocity = Vel(x) - Vel(y)
                    });
                }
            }
            foreach (var p in touching)
                if (!now.Contains(p) && (p.Item1.isTrigger || p.Item2.isTrigger) && p.Item1 && p.Item2)
                    Both(p.Item1, p.Item2, "OnTriggerExit2D", (x, y) => y);
            touching = now;
        }

        static Vector2 Vel(Collider2D c)
        {
            Rigidbody2D rb = c.attachedRigidbody;
            return rb == null ? Vector2.zero : rb.hitVelocity;
        }

        // Sends to the collider's object and, where it differs, to its rigidbody's object; disabled scripts too.
        static void Both(Collider2D a, Collider2D b, string message, Func<Collider2D, Collider2D, object> arg)
        {
            SendSide(a, b, message, arg(a, b));
            SendSide(b, a, message, arg(b, a));
        }

        static void SendSide(Collider2D self, Collider2D other, string message, object arg)
        {
            if (!self) return;
            var targets = new List<GameObject> { self.gameObject };
            Rigidbody2D rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject) targets.Add(rb.gameObject);
            foreach (GameObject g in targets)
                if (g.activeInHierarchy)
                    foreach (Behaviour b in g.components.OfType<Behaviour>().ToArray())
                        if (b.awoken && !b.destroyed) Engine.Send(b, message, arg);
        }

        /// <summary>
        /// Hits come from bounding boxes, so a ray passing a circle's corner region still hits it,
        /// unlike Unity, which casts against the real shapes.
        /// </summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity)
        {
            Vector2 d = direction.normalized;
            var hits = new List<RaycastHit2D>();
            foreach (Collider2D c in Colliders())
            {
                if (c.isTrigger && !queriesHitTriggers) continue;
                Bounds b = c.bounds;
                float enter = 0, exit = distance;
                if (!Slab(origin.x, d.x, b.min.x, b.max.x, ref enter, ref exit) || !Slab(origin.y, d.y, b.min.y, b.max.y, ref enter, ref exit)) continue;
                hits.Add(new RaycastHit2D { collider = c, point = origin + d * enter, distance = enter });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        static bool Slab(float o, float d, float min, float max, ref float enter, ref float exit)
        {
            if (Math.Abs(d) < 1e-8f) return o >= min && o <= max;
            float t1 = (min - o) / d, t2 = (max - o) / d;
            enter = Math.Max(enter, Math.Min(t1, t2));
            exit = Math.Min(exit, Math.Max(t1, t2));
            return enter <= exit;
        }
    }
}
