// Stand-in for Unity's colliders, rigidbodies and ray hits: no simulation; ray tests are real geometry against the collider shapes.
using System;

namespace UnityEngine
{
    public struct RaycastHit
    {
        Collider m_Collider;
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get => m_Collider; internal set => m_Collider = value; }
    }

    public class Collider : Component
    {
        bool m_Enabled = true;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger { get; set; }

        // Like Unity's Collider.Raycast: only this collider, and a ray starting inside it does not hit.
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            if (!m_Enabled || !gameObject.activeInHierarchy || ray.direction == Vector3.zero) return false;
            if (!RayTest(ray, out float distance, out Vector3 normal) || distance < 0f || distance > maxDistance) return false;
            hitInfo = new RaycastHit { point = ray.GetPoint(distance), normal = normal, distance = distance, collider = this };
            return true;
        }
        /// <summary>
        /// Only BoxCollider overrides this test, so Raycast never hits any other collider type in
        /// this stub, while Unity tests every collider shape.
        /// </summary>
        internal virtual bool RayTest(Ray ray, out float distance, out Vector3 normal) { distance = 0f; normal = Vector3.zero; return false; }
    }

    public class BoxCollider : Collider
    {
        Vector3 m_Size = Vector3.one;
        public Vector3 size { get => m_Size; set => m_Size = value; }

        // The ray goes into box space; the line parameter is the same there, so the distance stays the world one.
        internal override bool RayTest(Ray ray, out float distance, out Vector3 normal)
        {
            Vector3 o = transform.InverseTransformPoint(ray.origin);
            Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
            // The box is always centred on the transform's origin, because this stub has no center
            // property, unlike Unity's BoxCollider, whose center offsets the box.
            var local = new Bounds(Vector3.zero, new Vector3(Math.Abs(m_Size.x), Math.Abs(m_Size.y), Math.Abs(m_Size.z)));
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
        public Vector2 offset { get; set; }

        public bool OverlapPoint(Vector2 point) => Live && Contains(point);
        internal virtual bool Contains(Vector2 point) => false;
        bool Live => gameObject.activeInHierarchy;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override bool Contains(Vector2 point)
        {
            Vector2 p = (Vector2)transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z)) - offset;
            return Math.Abs(p.x) <= Math.Abs(size.x) * 0.5f && Math.Abs(p.y) <= Math.Abs(size.y) * 0.5f;
        }
    }

    public class Rigidbody : Component
    {
        public float sleepThreshold { get; set; } = 0.005f;
    }
}
