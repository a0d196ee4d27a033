// Stand-in for the studio framework's Line: a 2D segment from P1 to P2.
using UnityEngine;

public class Line
{
    public Vector2 P1;
    public Vector2 P2;

    public Line(Vector2 p1, Vector2 p2)
    {
        P1 = p1;
        P2 = p2;
    }

    /// <summary>The x where the line through P1 and P2 crosses height <paramref name="y"/> (P1.x for a horizontal line).</summary>
    public float GetX(float y)
    {
        float dy = P2.y - P1.y;
        if (Mathf.Approximately(dy, 0f))
        {
            return P1.x;
        }
        return P1.x + (y - P1.y) * (P2.x - P1.x) / dy;
    }

    /// <summary>Dot product of the two segments' directions (P2 - P1).</summary>
    public static float Dot(Line a, Line b)
    {
        return Vector2.Dot(a.P2 - a.P1, b.P2 - b.P1);
    }
}
