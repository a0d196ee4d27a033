// Stand-in for the TelraTia framework's PolygonCollider2D extensions: whether two polygon colliders overlap in the world.
using System.Collections.Generic;
using UnityEngine;

namespace TelraTia.Extensions
{
    public static class PolygonCollider2DExtensions
    {
        /// <summary>True when the two polygons overlap: their edges cross, or one lies inside the other.</summary>
        public static bool IsCollidingWithPolygon(this PolygonCollider2D polygon, PolygonCollider2D other)
        {
            if (other == null)
            {
                return false;
            }
            List<Vector2[]> a = WorldPaths(polygon);
            List<Vector2[]> b = WorldPaths(other);
            foreach (Vector2[] pathA in a)
            {
                foreach (Vector2[] pathB in b)
                {
                    for (int i = 0; i < pathA.Length; i++)
                    {
                        for (int j = 0; j < pathB.Length; j++)
                        {
                            if (SegmentsCross(pathA[i], pathA[(i + 1) % pathA.Length], pathB[j], pathB[(j + 1) % pathB.Length]))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return ContainsAnyPoint(a, b) || ContainsAnyPoint(b, a);
        }

        private static List<Vector2[]> WorldPaths(PolygonCollider2D polygon)
        {
            List<Vector2[]> paths = new List<Vector2[]>();
            Matrix4x4 toWorld = polygon.transform.localToWorldMatrix;
            for (int p = 0; p < polygon.pathCount; p++)
            {
                Vector2[] path = polygon.GetPath(p);
                for (int i = 0; i < path.Length; i++)
                {
                    path[i] = toWorld.MultiplyPoint3x4(path[i] + polygon.offset);
                }
                paths.Add(path);
            }
            return paths;
        }

        // Whether a point of the paths "points" lies inside the paths "area" (even-odd rule).
        private static bool ContainsAnyPoint(List<Vector2[]> area, List<Vector2[]> points)
        {
            foreach (Vector2[] path in points)
            {
                if (path.Length > 0 && Contains(area, path[0]))
                {
                    return true;
                }
            }
            return false;
        }

        private static bool Contains(List<Vector2[]> area, Vector2 point)
        {
            bool inside = false;
            foreach (Vector2[] path in area)
            {
                for (int i = 0, j = path.Length - 1; i < path.Length; j = i++)
                {
                    if ((path[i].y > point.y) != (path[j].y > point.y)
                        && point.x < (path[j].x - path[i].x) * (point.y - path[i].y) / (path[j].y - path[i].y) + path[i].x)
                    {
                        inside = !inside;
                    }
                }
            }
            return inside;
        }

        private static bool SegmentsCross(Vector2 a1, Vector2 a2, Vector2 b1, Vector2 b2)
        {
            float d1 = Cross(b2 - b1, a1 - b1);
            float d2 = Cross(b2 - b1, a2 - b1);
            float d3 = Cross(a2 - a1, b1 - a1);
            float d4 = Cross(a2 - a1, b2 - a1);
            return ((d1 > 0f && d2 < 0f) || (d1 < 0f && d2 > 0f)) && ((d3 > 0f && d4 < 0f) || (d3 < 0f && d4 > 0f));
        }

        private static float Cross(Vector2 u, Vector2 v)
        {
            return u.x * v.y - u.y * v.x;
        }
    }
}
