// A stand-in for Unity's engine: box colliders, bodies with gravity, contact messages and raycasts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D
    {
        Force,
        Impulse
    }

    /// <summary>
    /// A body of mass 1.
    /// </summary>
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1;
        internal Vector2 force;

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (mode == ForceMode2D.Impulse)
            {
                velocity += force;
            }
            else
            {
                this.force += force;
            }
        }
    }

    /// <summary>
    /// Every collider is an unrotated box.
    /// </summary>
    public class Collider2D : Component
    {
        public bool isTrigger;
        public Vector2 offset;
        public Vector2 size = new Vector2(1, 1);

        internal Vector2 center => transform.position + Transform.Scale(transform.lossyScale, offset);
        internal Vector2 extent => new Vector2(Math.Abs(size.x * transform.lossyScale.x) / 2, Math.Abs(size.y * transform.lossyScale.y) / 2);

        public bool IsTouching(Collider2D collider) => Physics2D.Overlap(this, collider, out _, out _);
    }

    public class BoxCollider2D : Collider2D
    {
    }

    public struct ContactPoint2D
    {
        public Vector2 normal;
    }

    public class Collision2D
    {
        public GameObject gameObject;
        public ContactPoint2D[] contacts;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public static class Physics2D
    {
        const float Tolerance = 0.01f;
        static List<(Collider2D, Collider2D)> pairs = new List<(Collider2D, Collider2D)>();

        // Boxes that overlap or touch; the normal points from b to a along the shallower axis.
        internal static bool Overlap(Collider2D a, Collider2D b, out Vector2 normal, out float depth)
        {
            Vector2 d = a.center - b.center, e = a.extent + b.extent;
            float ox = e.x - Math.Abs(d.x), oy = e.y - Math.Abs(d.y);
            normal = ox < oy ? new Vector2(d.x < 0 ? -1 : 1, 0) : new Vector2(0, d.y < 0 ? -1 : 1);
            depth = Math.Min(ox, oy);
            return ox > -Tolerance && oy > -Tolerance;
        }

        static Rigidbody2D Body(Collider2D c)
        {
            for (var t = c.transform; t != null; t = t.parent)
            {
                var body = t.GetComponent<Rigidbody2D>();
                if (body != null)
                {
                    return body;
                }
            }
            return null;
        }

        internal static void Step()
        {
            foreach (var body in Engine.Live<Rigidbody2D>())
            {
                // Mass is 1 and gravity a fixed -9.81 times gravityScale; Unity divides force by
                // mass and takes gravity from Physics2D.gravity.
                body.velocity += (new Vector2(0, -9.81f * body.gravityScale) + body.force) * Time.deltaTime;
                body.force = Vector2.zero;
                body.transform.position += (Vector3)(body.velocity * Time.deltaTime);
            }
            var colliders = Engine.Live<Collider2D>();
            var now = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    Rigidbody2D ra = Body(a), rb = Body(b);
                    if ((object)ra == rb || !Overlap(a, b, out var normal, out var depth))
                    {
                        continue;
                    }
                    // A body is pushed out of a solid without one and loses its speed into it.
                    if (!a.isTrigger && !b.isTrigger && (ra == null || rb == null))
                    {
                        // Only a body against a solid without one is resolved; two bodies pass
                        // through each other and just get messages, unlike Unity, which keeps
                        // dynamic bodies apart.
                        var body = ra ?? rb;
                        var push = ra != null ? normal : -normal;
                        body.transform.position += (Vector3)(push * Math.Max(depth, 0));
                        float into = body.velocity.x * push.x + body.velocity.y * push.y;
                        if (into < 0)
                        {
                            body.velocity -= push * into;
                        }
                    }
                    now.Add((a, b));
                }
            }
            // Pairs that ended get Exit, unless a side was destroyed.
            var before = pairs;
            pairs = now;
            foreach (var (a, b) in before.Where(p => !now.Contains(p) && p.Item1 != null && p.Item2 != null))
            {
                Message(a, b, "Exit");
            }
            foreach (var (a, b) in now)
            {
                Message(a, b, before.Contains((a, b)) ? "Stay" : "Enter");
            }
        }

        static void Message(Collider2D a, Collider2D b, string phase)
        {
            Overlap(a, b, out var normal, out _);
            Tell(a, b, normal, phase);
            Tell(b, a, -normal, phase);
        }

        // To the collider's object, and to its body's object when that is a parent.
        static void Tell(Collider2D self, Collider2D other, Vector2 normal, string phase)
        {
            bool trigger = self.isTrigger || other.isTrigger;
            object arg = trigger ? other : new Collision2D { gameObject = other.gameObject, contacts = new[] { new ContactPoint2D { normal = normal } } };
            var body = Body(self);
            var targets = new[] { self.gameObject, body == null ? null : body.gameObject }.Distinct().Where(o => o != null);
            foreach (var b in targets.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList())
            {
                Engine.Send(b, (trigger ? "OnTrigger" : "OnCollision") + phase + "2D", arg);
            }
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            // Only collider is filled in; Unity's RaycastHit2D also gives point, normal and
            // distance.
            var hit = new RaycastHit2D();
            var d = direction * (1 / direction.magnitude);
            foreach (var c in Engine.Live<Collider2D>().Where(c => (layerMask & 1 << c.gameObject.layer) != 0))
            {
                Vector2 low = c.center - c.extent, high = c.center + c.extent;
                float enter = 0, exit = distance;
                if (Slab(origin.x, d.x, low.x, high.x, ref enter, ref exit) && Slab(origin.y, d.y, low.y, high.y, ref enter, ref exit))
                {
                    distance = enter;
                    hit.collider = c;
                }
            }
            return hit;
        }

        // Narrows the segment [enter, exit] to where it lies between low and high on one axis.
        static bool Slab(float origin, float direction, float low, float high, ref float enter, ref float exit)
        {
            if (Math.Abs(direction) < 1e-6f)
            {
                return origin >= low && origin <= high;
            }
            float a = (low - origin) / direction, b = (high - origin) / direction;
            enter = Math.Max(enter, Math.Min(a, b));
            exit = Math.Min(exit, Math.Max(a, b));
            return enter <= exit;
        }
    }
}
