// Stand-in for the Unity engine: the plainest 2D physics. Bodies move by their velocity; box and
// circle colliders are tested for overlap, and a new contact sends OnCollisionEnter2D or
// OnTriggerEnter2D.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class PhysicsMaterial2D : Object
    {
        public float bounciness, friction = 0.4f;
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public PhysicsMaterial2D sharedMaterial;
        public Vector2 offset;
        internal Vector2 Center => (Vector2)transform.position + new Vector2(offset.x * transform.lossyScale.x, offset.y * transform.lossyScale.y);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal Vector2 Half => new Vector2(Math.Abs(size.x * transform.lossyScale.x), Math.Abs(size.y * transform.lossyScale.y)) * 0.5f;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal float Radius => radius * Math.Max(Math.Abs(transform.lossyScale.x), Math.Abs(transform.lossyScale.y));
    }

    public struct ContactPoint2D
    {
        public Vector2 point, normal;
    }

    public class Collision2D
    {
        public GameObject gameObject { get; internal set; }
        public Collider2D collider { get; internal set; }
        public ContactPoint2D[] contacts { get; internal set; }
    }

    public static class Physics2D
    {
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        /// <summary>
        /// Unlike Unity, this step applies no gravity, drag or collision response: bodies keep
        /// their velocity and pass through each other, and only a new contact sends a message,
        /// where Unity would also send the Stay and Exit messages.
        /// </summary>
        internal static void Step(float dt)
        {
            foreach (var b in Engine.behaviours.OfType<Rigidbody2D>().Where(b => !b.destroyed && b.gameObject.activeInHierarchy).ToList())
                b.transform.position += (Vector3)(b.velocity * dt);
            var all = Engine.behaviours.OfType<Collider2D>().Where(c => !c.destroyed && c.isActiveAndEnabled).ToList();
            var moving = all.Select(c => c.GetComponent<Rigidbody2D>() != null).ToArray();
            var now = new HashSet<(Collider2D, Collider2D)>();
            var fresh = new List<(Collider2D, Collider2D, Vector2)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider2D a = all[i], b = all[j];
                    if (a.gameObject == b.gameObject || !(moving[i] || moving[j])) continue;
                    if (!Overlap(a, b, out Vector2 normal)) continue;
                    now.Add((a, b));
                    if (!touching.Contains((a, b))) fresh.Add((a, b, normal));
                }
            touching = now;
            foreach (var (a, b, n) in fresh)
            {
                if (a.isTrigger || b.isTrigger)
                {
                    Engine.SendToObject(a.gameObject, "OnTriggerEnter2D", b);
                    Engine.SendToObject(b.gameObject, "OnTriggerEnter2D", a);
                }
                else
                {
                    Engine.SendToObject(a.gameObject, "OnCollisionEnter2D", Hit(b, n));
                    Engine.SendToObject(b.gameObject, "OnCollisionEnter2D", Hit(a, -n));
                }
            }
        }

        /// <summary>
        /// The contact point is the other collider's centre, where Unity reports a point on the
        /// touching surfaces.
        /// </summary>
        static Collision2D Hit(Collider2D other, Vector2 normal) => new Collision2D
        {
            gameObject = other.gameObject, collider = other, contacts = new[] { new ContactPoint2D { normal = normal, point = other.Center } }
        };

        /// <summary>True when a and b overlap; normal points from b toward a.</summary>
        static bool Overlap(Collider2D a, Collider2D b, out Vector2 normal)
        {
            normal = Vector2.zero;
            if (a is CircleCollider2D ca && b is CircleCollider2D cb)
            {
                Vector2 d = ca.Center - cb.Center;
                normal = d.normalized;
                return d.magnitude < ca.Radius + cb.Radius;
            }
            if (a is BoxCollider2D && b is CircleCollider2D)
            {
                bool hit = Overlap(b, a, out normal);
                normal = -normal;
                return hit;
            }
            var box = (BoxCollider2D)b;
            Vector2 bc = box.Center, h = box.Half;
            if (a is CircleCollider2D c)
            {
                Vector2 p = c.Center;
                var closest = new Vector2(Mathf.Clamp(p.x, bc.x - h.x, bc.x + h.x), Mathf.Clamp(p.y, bc.y - h.y, bc.y + h.y));
                Vector2 d = p - closest;
                if (d.magnitude >= c.Radius) return false;
                normal = d.magnitude > 1e-5f ? d.normalized : AxisNormal(p - bc, h);
                return true;
            }
            var ab = (BoxCollider2D)a;
            Vector2 diff = ab.Center - bc, sum = ab.Half + h;
            if (Math.Abs(diff.x) >= sum.x || Math.Abs(diff.y) >= sum.y) return false;
            normal = AxisNormal(diff, sum);
            return true;
        }

        static Vector2 AxisNormal(Vector2 d, Vector2 half) =>
            half.x - Math.Abs(d.x) < half.y - Math.Abs(d.y) ? new Vector2(Math.Sign(d.x), 0) : new Vector2(0, Math.Sign(d.y));
    }
}
