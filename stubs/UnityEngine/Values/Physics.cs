// Stand-in for Unity's colliders, rigidbodies and ray hits: no simulation; ray tests are real geometry against the collider shapes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit
    {
        Collider m_Collider;
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get => m_Collider; internal set => m_Collider = value; }
        public Transform transform => m_Collider != null ? m_Collider.transform : null;
    }

    public struct RaycastHit2D
    {
        Collider2D m_Collider;
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public float distance { get; set; }
        public float fraction { get; set; }
        public Collider2D collider { get => m_Collider; internal set => m_Collider = value; }
        public Transform transform => m_Collider != null ? m_Collider.transform : null;
        public static implicit operator bool(RaycastHit2D hit) => hit.m_Collider != null;
    }

    public class Collider : Component
    {
        bool m_Enabled = true;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger { get; set; }
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        // Like Unity's Collider.Raycast: only this collider, and a ray starting inside it does not hit.
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            if (!m_Enabled || !gameObject.activeInHierarchy || ray.direction == Vector3.zero) return false;
            if (!RayTest(ray, out float distance, out Vector3 normal) || distance < 0f || distance > maxDistance) return false;
            hitInfo = new RaycastHit { point = ray.GetPoint(distance), normal = normal, distance = distance, collider = this };
            return true;
        }
        internal virtual bool RayTest(Ray ray, out float distance, out Vector3 normal) { distance = 0f; normal = Vector3.zero; return false; }
    }

    public class BoxCollider : Collider
    {
        Vector3 m_Center;
        Vector3 m_Size = Vector3.one;
        public Vector3 center { get => m_Center; set => m_Center = value; }
        public Vector3 size { get => m_Size; set => m_Size = value; }

        public override Bounds bounds
        {
            get
            {
                Vector3 e = m_Size * 0.5f;
                var b = new Bounds(transform.TransformPoint(m_Center - e), Vector3.zero);
                for (int i = 1; i < 8; i++)
                    b.Encapsulate(transform.TransformPoint(m_Center + new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z)));
                return b;
            }
        }

        // The ray goes into box space; the line parameter is the same there, so the distance stays the world one.
        internal override bool RayTest(Ray ray, out float distance, out Vector3 normal)
        {
            Vector3 o = transform.InverseTransformPoint(ray.origin);
            Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
            var local = new Bounds(m_Center, new Vector3(Math.Abs(m_Size.x), Math.Abs(m_Size.y), Math.Abs(m_Size.z)));
            normal = Vector3.zero;
            if (!SlabTest(local.min, local.max, o, d, out distance, out int axis)) return false;
            if (axis >= 0)
            {
                Vector3 n = Vector3.zero;
                n[axis] = d[axis] > 0f ? -1f : 1f;
                Vector3 s = transform.lossyScale;
                n = new Vector3(n.x / (s.x == 0f ? 1f : s.x), n.y / (s.y == 0f ? 1f : s.y), n.z / (s.z == 0f ? 1f : s.z));
                normal = (transform.rotation * n).normalized;
            }
            return true;
        }

        internal static bool SlabTest(Vector3 min, Vector3 max, Vector3 o, Vector3 d, out float tEnter, out int axis)
        {
            tEnter = float.NegativeInfinity; axis = -1;
            float tExit = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1E-12f)
                {
                    if (o[i] < min[i] || o[i] > max[i]) return false;
                    continue;
                }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                if (t1 > tEnter) { tEnter = t1; axis = i; }
                if (t2 < tExit) tExit = t2;
                if (tEnter > tExit || tExit < 0f) return false;
            }
            return true;
        }
    }

    public class Collider2D : Component
    {
        bool m_Enabled = true;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        public virtual Bounds bounds => new Bounds(transform.TransformPoint(offset), Vector3.zero);

        public bool OverlapPoint(Vector2 point) => Live && Contains(point);
        internal virtual bool Contains(Vector2 point) => false;
        internal virtual bool RayTest(Vector2 origin, Vector2 direction, out float distance, out Vector2 normal) { distance = 0f; normal = Vector2.zero; return false; }
        bool Live => m_Enabled && gameObject.activeInHierarchy;

        // As Unity's Collider2D.Raycast: the ray starts at this collider's position, ignores this collider and
        // fills results with the nearest hits on the other enabled 2D colliders; a collider holding the start is hit at distance 0.
        public int Raycast(Vector2 direction, RaycastHit2D[] results, float distance = Mathf.Infinity)
        {
            if (results == null || results.Length == 0) return 0;
            Vector2 origin = transform.TransformPoint(offset);
            Vector2 dir = direction.normalized;
            var hits = new List<RaycastHit2D>();
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
            {
                if (c == this || !c.Live) continue;
                if (c.Contains(origin))
                    hits.Add(new RaycastHit2D { point = origin, normal = -dir, distance = 0f, fraction = 0f, collider = c });
                else if (dir != Vector2.zero && c.RayTest(origin, dir, out float d, out Vector2 n) && d >= 0f && d <= distance)
                    hits.Add(new RaycastHit2D { point = origin + dir * d, normal = n, distance = d, fraction = float.IsInfinity(distance) ? 0f : d / distance, collider = c });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            int count = Math.Min(hits.Count, results.Length);
            for (int i = 0; i < count; i++) results[i] = hits[i];
            return count;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        public override Bounds bounds
        {
            get
            {
                Vector2 e = size * 0.5f;
                var b = new Bounds(transform.TransformPoint(offset - e), Vector3.zero);
                b.Encapsulate(transform.TransformPoint(offset + new Vector2(e.x, -e.y)));
                b.Encapsulate(transform.TransformPoint(offset + new Vector2(-e.x, e.y)));
                b.Encapsulate(transform.TransformPoint(offset + e));
                return b;
            }
        }

        internal override bool Contains(Vector2 point)
        {
            Vector2 p = (Vector2)transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z)) - offset;
            return Math.Abs(p.x) <= Math.Abs(size.x) * 0.5f && Math.Abs(p.y) <= Math.Abs(size.y) * 0.5f;
        }

        internal override bool RayTest(Vector2 origin, Vector2 direction, out float distance, out Vector2 normal)
        {
            float z = transform.position.z;
            Vector3 o = transform.InverseTransformPoint(new Vector3(origin.x, origin.y, z));
            Vector3 d = transform.InverseTransformPoint(new Vector3(origin.x + direction.x, origin.y + direction.y, z)) - o;
            o.z = 0f; d.z = 0f;
            Vector3 e = new Vector3(Math.Abs(size.x) * 0.5f, Math.Abs(size.y) * 0.5f, 1f);
            Vector3 c = new Vector3(offset.x, offset.y, 0f);
            normal = Vector2.zero;
            if (!BoxCollider.SlabTest(c - e, c + e, o, d, out distance, out int axis) || axis < 0) return false;
            Vector3 n = Vector3.zero;
            n[axis] = d[axis] > 0f ? -1f : 1f;
            Vector3 s = transform.lossyScale;
            n = new Vector3(n.x / (s.x == 0f ? 1f : s.x), n.y / (s.y == 0f ? 1f : s.y), 0f);
            normal = (Vector2)(transform.rotation * n).normalized;
            return true;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public float sleepThreshold { get; set; } = 0.005f;
        public Vector3 position { get => transform.position; set => transform.position = value; }
    }
}
