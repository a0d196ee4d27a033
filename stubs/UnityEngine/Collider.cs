// Stand-in for UnityEngine's colliders and Physics/Physics2D queries: bounds from the transform, hit tests on them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        bool m_Enabled = true;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger { get; set; }

        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.ClosestPoint(position); }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            float d;
            // Tests the ray against the axis-aligned bounds, not the collider's shape, unlike
            // Unity; for a rotated BoxCollider the bounds are larger than the box, so a ray
            // through an empty corner still hits.
            if (!Physics.IntersectRay(bounds, ray, out d) || d > maxDistance) return false;
            hitInfo = new RaycastHit(this, ray.GetPoint(d), d);
            return true;
        }

        // World axis-aligned box around a local box.
        internal static Bounds WorldBounds(Transform t, Vector3 center, Vector3 size)
        {
            Matrix4x4 m = t.localToWorldMatrix;
            Vector3 e = size * 0.5f;
            Bounds b = new Bounds(m.MultiplyPoint3x4(center), Vector3.zero);
            for (int i = 0; i < 8; i++)
                b.Encapsulate(m.MultiplyPoint3x4(center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
            return b;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        // As in Unity, a disabled collider (or one on an inactive object) has an empty box at the origin.
        public override Bounds bounds { get { return enabled && gameObject.activeInHierarchy ? WorldBounds(transform, center, size) : new Bounds(Vector3.zero, Vector3.zero); } }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset = Vector2.zero;
        public bool isTrigger { get; set; }

        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        // The point in the collider's local space (z ignored) inside its shape.
        public bool OverlapPoint(Vector2 point)
        {
            if (!isActiveAndEnabled) return false;
            Vector3 local = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
            return ContainsLocal(new Vector2(local.x, local.y));
        }

        internal virtual bool ContainsLocal(Vector2 p) { return false; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        public Vector2 center { get { return offset; } set { offset = value; } }

        public override Bounds bounds { get { return Collider.WorldBounds(transform, offset, new Vector3(size.x, size.y, 0f)); } }

        internal override bool ContainsLocal(Vector2 p)
        {
            return Mathf.Abs(p.x - offset.x) <= size.x * 0.5f && Mathf.Abs(p.y - offset.y) <= size.y * 0.5f;
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        List<Vector2[]> m_Paths = new List<Vector2[]> { new[] { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) } };

        public Vector2[] points { get { return (Vector2[])m_Paths[0].Clone(); } set { m_Paths[0] = (Vector2[])value.Clone(); } }
        public int pathCount { get { return m_Paths.Count; } set { while (m_Paths.Count < value) m_Paths.Add(new Vector2[0]); if (value >= 1 && m_Paths.Count > value) m_Paths.RemoveRange(value, m_Paths.Count - value); } }
        public int GetTotalPointCount() { int n = 0; foreach (Vector2[] p in m_Paths) n += p.Length; return n; }
        public Vector2[] GetPath(int index) { return (Vector2[])m_Paths[index].Clone(); }
        public void SetPath(int index, Vector2[] points) { if (index >= m_Paths.Count) pathCount = index + 1; m_Paths[index] = (Vector2[])points.Clone(); }

        public override Bounds bounds
        {
            get
            {
                Matrix4x4 m = transform.localToWorldMatrix;
                bool first = true;
                Bounds b = new Bounds(transform.position, Vector3.zero);
                foreach (Vector2[] path in m_Paths)
                    foreach (Vector2 p in path)
                    {
                        Vector3 w = m.MultiplyPoint3x4(p + offset);
                        if (first) { b = new Bounds(w, Vector3.zero); first = false; } else b.Encapsulate(w);
                    }
                return b;
            }
        }

        internal override bool ContainsLocal(Vector2 p)
        {
            // Even-odd rule over all paths.
            bool inside = false;
            foreach (Vector2[] path in m_Paths)
                for (int i = 0, j = path.Length - 1; i < path.Length; j = i++)
                {
                    Vector2 a = path[i] + offset, b = path[j] + offset;
                    if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x) inside = !inside;
                }
            return inside;
        }
    }

    public class EdgeCollider2D : Collider2D
    {
        Vector2[] m_Points = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };

        public Vector2[] points { get { return (Vector2[])m_Points.Clone(); } set { m_Points = (Vector2[])value.Clone(); } }
        public int pointCount { get { return m_Points.Length; } }
        public int edgeCount { get { return Math.Max(0, m_Points.Length - 1); } }
        public float edgeRadius { get; set; }

        public override Bounds bounds
        {
            get
            {
                Matrix4x4 m = transform.localToWorldMatrix;
                Bounds b = new Bounds(m.MultiplyPoint3x4(m_Points.Length > 0 ? m_Points[0] + offset : offset), Vector3.zero);
                foreach (Vector2 p in m_Points) b.Encapsulate(m.MultiplyPoint3x4(p + offset));
                return b;
            }
        }

        internal override bool ContainsLocal(Vector2 p)
        {
            float r = Math.Max(edgeRadius, 1e-4f);
            for (int i = 0; i + 1 < m_Points.Length; i++)
            {
                Vector2 a = m_Points[i] + offset, b = m_Points[i + 1] + offset, ab = b - a;
                float t = ab.sqrMagnitude > 0f ? Mathf.Clamp01(Vector2.Dot(p - a, ab) / ab.sqrMagnitude) : 0f;
                if ((a + ab * t - p).magnitude <= r) return true;
            }
            return false;
        }
    }

    public struct RaycastHit
    {
        Collider m_Collider;
        Vector3 m_Point;
        float m_Distance;

        internal RaycastHit(Collider c, Vector3 point, float distance) { m_Collider = c; m_Point = point; m_Distance = distance; }

        public Collider collider { get { return m_Collider; } }
        public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
        public Vector3 point { get { return m_Point; } }
        public float distance { get { return m_Distance; } }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            RaycastHit[] all = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = all.Length > 0 ? all[0] : new RaycastHit();
            return all.Length > 0;
        }

        public static RaycastHit[] RaycastAll(Ray ray) { return RaycastAll(ray, float.PositiveInfinity, DefaultRaycastLayers); }
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) { return RaycastAll(ray, maxDistance, DefaultRaycastLayers); }

        // Hits on the bounds of every enabled 3D collider of an active object, nearest first.
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Object o in Scene.FindObjects(typeof(Collider)))
            {
                Collider c = (Collider)o;
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float d;
                // A ray whose origin lies inside the bounds hits here at distance 0, whereas Unity
                // does not report colliders that contain the ray origin.
                if (IntersectRay(c.bounds, ray, out d) && d <= maxDistance) hits.Add(new RaycastHit(c, ray.GetPoint(d), d));
            }
            // Unity does not promise any order for RaycastAll results, so code that relies on this
            // sort can see a different order there.
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        // Slab test; a ray starting inside hits at distance 0.
        internal static bool IntersectRay(Bounds b, Ray r, out float distance)
        {
            float tmin = 0f, tmax = float.PositiveInfinity;
            Vector3 lo = b.min, hi = b.max, o = r.origin, d = r.direction;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-8f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) { distance = 0f; return false; }
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                tmin = Math.Max(tmin, t1);
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax) { distance = 0f; return false; }
            }
            distance = tmin;
            return true;
        }
    }

    public static class Physics2D
    {
        public static Collider2D OverlapPoint(Vector2 point)
        {
            Collider2D[] all = OverlapPointAll(point);
            return all.Length > 0 ? all[0] : null;
        }

        public static Collider2D[] OverlapPointAll(Vector2 point)
        {
            List<Collider2D> l = new List<Collider2D>();
            foreach (Object o in Scene.FindObjects(typeof(Collider2D)))
                if (((Collider2D)o).OverlapPoint(point)) l.Add((Collider2D)o);
            return l.ToArray();
        }
    }
}
