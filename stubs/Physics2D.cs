// Plain stand-in for the engine's 2D physics (UnityEngine): circle and edge trigger colliders,
// trigger enter/exit messages and the circle cast that the scripts use as an overlap test.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public Vector2 offset;
        internal Vector3 Center => transform.TransformPoint(offset);
        internal bool Active => !destroyed && enabled && !gameObject.destroyed && !gameObject.prefab && gameObject.activeInHierarchy;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }
    }

    public class EdgeCollider2D : Collider2D
    {
        public Vector2[] points = { new Vector2(-0.5f, 0), new Vector2(0.5f, 0) };
        internal Vector2[] WorldPoints => points.Select(p => (Vector2)transform.TransformPoint(p + offset)).ToArray();
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public static class Physics2D
    {
        internal static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        static IEnumerable<Collider2D> All() => Host.objects.ToList().Where(o => !o.destroyed && o.activeInHierarchy)
            .SelectMany(o => o.components.OfType<Collider2D>()).Where(c => c.Active).ToList();

        /// <summary>
        /// Unlike Unity, which sweeps the circle from origin along direction for up to distance and
        /// reports the nearest hit, this stub ignores direction and distance. It returns the first
        /// active collider in the mask that overlaps the circle at origin, or a hit with a null
        /// collider when none does.
        /// </summary>
        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance = Mathf.Infinity, int layerMask = -1)
        {
            foreach (Collider2D c in All())
                if (((1 << c.gameObject.layer) & layerMask) != 0 && Overlap(c, origin, radius))
                    return new RaycastHit2D { collider = c };
            return new RaycastHit2D();
        }

        // Sends OnTriggerEnter2D for pairs that began to overlap and OnTriggerExit2D for pairs
        // that parted, or whose collider was disabled, deactivated or destroyed.
        internal static void Step()
        {
            // Every overlapping pair of active colliders counts here, with no trigger flag or
            // Rigidbody2D required, whereas Unity sends OnTriggerEnter2D and OnTriggerExit2D only
            // for pairs involving a trigger and a rigidbody.
            List<Collider2D> all = All().ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                    if (Overlap(all[i], all[j])) now.Add((all[i], all[j]));
            foreach (var pair in touching.Where(p => !now.Contains(p)).ToList())
            {
                touching.Remove(pair);
                Tell(pair.Item1, "OnTriggerExit2D", pair.Item2);
                Tell(pair.Item2, "OnTriggerExit2D", pair.Item1);
            }
            foreach (var pair in now.Where(p => !touching.Contains(p)).ToList())
            {
                touching.Add(pair);
                Tell(pair.Item1, "OnTriggerEnter2D", pair.Item2);
                Tell(pair.Item2, "OnTriggerEnter2D", pair.Item1);
            }
        }

        static void Tell(Collider2D self, string message, Collider2D other)
        {
            if (self.gameObject.destroyed) return;
            foreach (Behaviour b in self.gameObject.components.OfType<MonoBehaviour>().ToList())
                if (!b.destroyed && b.awoken) Host.Send(b, message, other);
        }

        static bool Overlap(Collider2D c, Vector2 center, float radius)
        {
            if (c is CircleCollider2D circle)
                return ((Vector2)circle.Center - center).magnitude <= circle.WorldRadius + radius;
            Vector2[] p = ((EdgeCollider2D)c).WorldPoints;
            for (int i = 0; i + 1 < p.Length; i++)
                if ((p[i + 1] - p[i]).magnitude > 1e-6f && SegmentDistance(center, p[i], p[i + 1]) <= radius) return true;
            return false;
        }

        static bool Overlap(Collider2D a, Collider2D b)
        {
            if (a is CircleCollider2D ca) return Overlap(b, ca.Center, ca.WorldRadius);
            if (b is CircleCollider2D cb) return Overlap(a, cb.Center, cb.WorldRadius);
            Vector2[] p = ((EdgeCollider2D)a).WorldPoints, q = ((EdgeCollider2D)b).WorldPoints;
            for (int i = 0; i + 1 < p.Length; i++)
                for (int j = 0; j + 1 < q.Length; j++)
                    if (SegmentsCross(p[i], p[i + 1], q[j], q[j + 1])) return true;
            return false;
        }

        static float SegmentDistance(Vector2 p, Vector2 a, Vector2 b)
        {
            Vector2 ab = b - a;
            float t = Mathf.Clamp01(((p.x - a.x) * ab.x + (p.y - a.y) * ab.y) / (ab.x * ab.x + ab.y * ab.y));
            return (p - (a + ab * t)).magnitude;
        }

        static bool SegmentsCross(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
        {
            if ((b - a).magnitude < 1e-6f || (d - c).magnitude < 1e-6f) return false;
            float Cross(Vector2 o, Vector2 u, Vector2 v) => (u.x - o.x) * (v.y - o.y) - (u.y - o.y) * (v.x - o.x);
            return Cross(a, b, c) * Cross(a, b, d) <= 0 && Cross(c, d, a) * Cross(c, d, b) <= 0;
        }
    }
}
