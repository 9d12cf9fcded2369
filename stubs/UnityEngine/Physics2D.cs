// Stand-in for Unity's 2D physics. Layers come from ProjectSettings/TagManager.asset. A dynamic
// body falls with gravity and moves by its velocity; a kinematic one moves by its velocity alone.
// Each step pushes a dynamic body's solid colliders out of the solid colliders that are static or
// kinematic, along the shallower axis, and takes away its speed into the surface. A
// PlatformEffector2D blocks only the layers in its mask, and only bodies that come down from above.
// Contacts and trigger overlaps that begin send OnCollisionEnter2D and OnTriggerEnter2D to both
// sides. Colliders are boxes: a circle counts as its bounding box. Queries hit triggers unless a
// ContactFilter2D says not.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        static string[] s_Layers;

        public int value;

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }

        static string[] Layers
        {
            get
            {
                if (s_Layers != null) return s_Layers;
                // Unity's format: the lines under "layers:" list the 32 layer names in order.
                string path = Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "TagManager.asset");
                return s_Layers = File.ReadAllLines(path).SkipWhile(l => l.Trim() != "layers:").Skip(1)
                    .TakeWhile(l => l.TrimStart().StartsWith("-")).Select(l => l.Trim().Substring(1).Trim()).ToArray();
            }
        }

        public static int NameToLayer(string layerName)
        {
            return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(Layers, layerName);
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string layerName in layerNames)
            {
                int layer = NameToLayer(layerName);
                if (layer >= 0) mask |= 1 << layer;
            }
            return mask;
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public bool isKinematic;
        public float gravityScale = 1f;

        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody2D body = t.GetComponent<Rigidbody2D>();
                    if (body != null) return body;
                }
                return null;
            }
        }

        internal Vector2 center { get { return (Vector2)transform.position + offset; } }
        internal abstract Vector2 extents { get; }
        internal Vector2 min { get { return center - extents; } }
        internal Vector2 max { get { return center + extents; } }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);
        internal override Vector2 extents { get { return size * 0.5f; } }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override Vector2 extents { get { return new Vector2(radius, radius); } }
    }

    public class PlatformEffector2D : Behaviour
    {
        public int colliderMask = -1;
        public bool useColliderMask = true;
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }

        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public struct ContactFilter2D
    {
        public bool useTriggers, useLayerMask, useDepth;
        public LayerMask layerMask;

        public void SetLayerMask(LayerMask mask)
        {
            layerMask = mask;
            useLayerMask = true;
        }
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0f, -9.81f);

        static HashSet<KeyValuePair<Collider2D, Collider2D>> s_Contacts = new HashSet<KeyValuePair<Collider2D, Collider2D>>();
        static HashSet<KeyValuePair<Collider2D, Collider2D>> s_Overlaps = new HashSet<KeyValuePair<Collider2D, Collider2D>>();

        internal static void Reset()
        {
            s_Contacts.Clear();
            s_Overlaps.Clear();
        }

        static bool Overlap(Collider2D a, Collider2D b)
        {
            return a.min.x < b.max.x && b.min.x < a.max.x && a.min.y < b.max.y && b.min.y < a.max.y;
        }

        internal static void Simulate(float dt)
        {
            List<Collider2D> colliders = Engine.Live<Collider2D>().ToList();
            var contacts = new HashSet<KeyValuePair<Collider2D, Collider2D>>();
            var overlaps = new HashSet<KeyValuePair<Collider2D, Collider2D>>();
            foreach (GameObject go in Engine.s_Objects.ToArray())
            {
                Rigidbody2D body = go.GetComponent<Rigidbody2D>();
                if (body == null || !go.activeInHierarchy) continue;
                Vector2 previous = body.position;
                if (!body.isKinematic) body.velocity += gravity * body.gravityScale * dt;
                body.position += body.velocity * dt;
                if (body.isKinematic) continue;
                foreach (Collider2D own in colliders.Where(c => !c.isTrigger && c.attachedRigidbody == body))
                {
                    foreach (Collider2D other in colliders)
                    {
                        Rigidbody2D otherBody = other.attachedRigidbody;
                        // Two dynamic bodies never push each other apart here, whereas Unity
                        // resolves collisions between them.
                        if (other.isTrigger || otherBody == body || (otherBody != null && !otherBody.isKinematic)) continue;
                        if (Overlap(own, other) && PushOut(body, own, other, previous)) contacts.Add(new KeyValuePair<Collider2D, Collider2D>(own, other));
                    }
                }
            }
            foreach (Collider2D a in colliders)
            {
                foreach (Collider2D b in colliders)
                {
                    if ((a.isTrigger || b.isTrigger) && a.attachedRigidbody != null && a.attachedRigidbody != b.attachedRigidbody
                        && (b.attachedRigidbody == null || a.GetHashCode() < b.GetHashCode()) && Overlap(a, b))
                    {
                        overlaps.Add(new KeyValuePair<Collider2D, Collider2D>(a, b));
                    }
                }
            }
            HashSet<KeyValuePair<Collider2D, Collider2D>> oldContacts = s_Contacts, oldOverlaps = s_Overlaps;
            s_Contacts = contacts;
            s_Overlaps = overlaps;
            // Only Enter messages exist: no Stay or Exit message for collisions or triggers is
            // ever sent, unlike Unity.
            foreach (var pair in contacts.Where(p => !oldContacts.Contains(p)))
            {
                Enter(pair.Key, pair.Value, "OnCollisionEnter2D", new Collision2D { collider = pair.Value });
                Enter(pair.Value, pair.Key, "OnCollisionEnter2D", new Collision2D { collider = pair.Key });
            }
            foreach (var pair in overlaps.Where(p => !oldOverlaps.Contains(p)))
            {
                Enter(pair.Key, pair.Value, "OnTriggerEnter2D", pair.Value);
                Enter(pair.Value, pair.Key, "OnTriggerEnter2D", pair.Key);
            }
        }

        static void Enter(Collider2D receiver, Collider2D other, string message, object argument)
        {
            if (receiver && other) receiver.gameObject.SendMessage(message, argument);
        }

        static bool PushOut(Rigidbody2D body, Collider2D own, Collider2D other, Vector2 previous)
        {
            float dx = Math.Min(own.max.x - other.min.x, other.max.x - own.min.x);
            float dy = Math.Min(own.max.y - other.min.y, other.max.y - own.min.y);
            bool up = own.center.y > other.center.y;
            // Unity applies an effector only to colliders with usedByEffector set, while this stub
            // uses any enabled effector on the other collider's object.
            PlatformEffector2D effector = other.GetComponent<PlatformEffector2D>();
            if (effector != null && effector.enabled)
            {
                float previousBottom = previous.y + own.offset.y - own.extents.y;
                if ((effector.useColliderMask && (effector.colliderMask & (1 << body.gameObject.layer)) == 0)
                    || body.velocity.y > 0f || previousBottom < other.max.y - 0.05f)
                {
                    return false;
                }
                dx = float.MaxValue;
                up = true;
            }
            Vector2 v = body.velocity;
            if (dy <= dx)
            {
                body.position += new Vector2(0f, up ? dy : -dy);
                if (up ? v.y < 0f : v.y > 0f) v.y = 0f;
            }
            else
            {
                bool right = own.center.x > other.center.x;
                body.position += new Vector2(right ? dx : -dx, 0f);
                if (right ? v.x < 0f : v.x > 0f) v.x = 0f;
            }
            body.velocity = v;
            return true;
        }

        static IEnumerable<RaycastHit2D> Cast(Vector2 origin, Vector2 direction, float distance, int layerMask, bool triggers)
        {
            direction = direction.normalized;
            foreach (Collider2D c in Engine.Live<Collider2D>())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0 || (c.isTrigger && !triggers)) continue;
                float near = 0f, far = distance;
                if (Slab(origin.x, direction.x, c.min.x, c.max.x, ref near, ref far)
                    && Slab(origin.y, direction.y, c.min.y, c.max.y, ref near, ref far))
                {
                    yield return new RaycastHit2D { collider = c, distance = near, point = origin + direction * near };
                }
            }
        }

        static bool Slab(float origin, float direction, float min, float max, ref float near, ref float far)
        {
            if (Math.Abs(direction) < 1e-6f) return origin >= min - 1e-4f && origin <= max + 1e-4f;
            float t1 = (min - origin) / direction, t2 = (max - origin) / direction;
            near = Math.Max(near, Math.Min(t1, t2));
            far = Math.Min(far, Math.Max(t1, t2));
            return near <= far;
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            return Cast(origin, direction, distance, layerMask, true).OrderBy(h => h.distance).FirstOrDefault();
        }

        public static int Raycast(Vector2 origin, Vector2 direction, ContactFilter2D contactFilter, RaycastHit2D[] results, float distance)
        {
            // useDepth is ignored here, while Unity's filter can limit hits to a range of z depth.
            int mask = contactFilter.useLayerMask ? contactFilter.layerMask.value : -1;
            RaycastHit2D[] hits = Cast(origin, direction, distance, mask, contactFilter.useTriggers).OrderBy(h => h.distance).ToArray();
            int count = Math.Min(hits.Length, results.Length);
            Array.Copy(hits, results, count);
            return count;
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask)
        {
            foreach (Collider2D c in Engine.Live<Collider2D>())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float dx = Math.Max(Math.Abs(point.x - c.center.x) - c.extents.x, 0f);
                float dy = Math.Max(Math.Abs(point.y - c.center.y) - c.extents.y, 0f);
                if (dx * dx + dy * dy <= radius * radius) return c;
            }
            return null;
        }
    }
}
