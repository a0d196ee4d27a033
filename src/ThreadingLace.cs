using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One lace of a threading item (one skewer of the kebab). The lace is a curve through its points,
/// from its start (where the first piece rests) to its end; pieces are threaded one after the
/// other along it, a slot of the piece width each, so a lace holds length / width pieces.
/// </summary>
public class ThreadingLace : MonoBehaviour
{
    /// <summary>
    /// Points of the curve from start to end; this lace's children (pieces aside), in order, when
    /// not set.
    /// </summary>
    [SerializeField]
    protected List<Transform> m_Points = new List<Transform>();
    /// <summary>
    /// Pieces are drawn this far in front of the lace.
    /// </summary>
    [SerializeField]
    protected float m_DepthOffset = -1f;

    protected List<ThreadableObject> m_ThreadableObjects = new List<ThreadableObject>();

    protected List<Vector3> m_CurvePoints = new List<Vector3>();
    protected List<float> m_CurveDistances = new List<float>();
    protected float m_Length = 0f;
    protected float m_SlotWidth = 0f;

    /// <summary>
    /// Threaded pieces, from the start of the lace to its end.
    /// </summary>
    public List<ThreadableObject> ThreadableObjects
    {
        get { return m_ThreadableObjects; }
    }

    public float Length
    {
        get { return m_Length; }
    }

    public float SlotWidth
    {
        get { return m_SlotWidth; }
        set { m_SlotWidth = value; }
    }

    public int Capacity
    {
        get { return m_SlotWidth > 0f ? Mathf.FloorToInt(m_Length / m_SlotWidth + 0.0001f) : 0; }
    }

    public bool IsFull
    {
        get { return m_ThreadableObjects.Count >= Capacity; }
    }

    protected virtual void OnDestroy()
    {
        m_ThreadableObjects.Clear();
    }

    /// <summary>
    /// Measures the curve again from its points (world space), after the lace moved.
    /// </summary>
    public virtual void RebuildCurve()
    {
        m_CurvePoints.Clear();
        m_CurveDistances.Clear();
        m_Length = 0f;

        if (m_Points == null)
        {
            m_Points = new List<Transform>();
        }

        if (m_Points.Count == 0)
        {
            // The children are the points, apart from the pieces threaded on the lace.
            foreach (Transform child in transform)
            {
                if (child.GetComponent<ThreadableObject>() == null)
                {
                    m_Points.Add(child);
                }
            }
        }

        foreach (Transform point in m_Points)
        {
            if (point == null)
            {
                continue;
            }

            if (m_CurvePoints.Count > 0)
            {
                Vector3 previous = m_CurvePoints[m_CurvePoints.Count - 1];
                m_Length += Vector2.Distance(new Vector2(previous.x, previous.y), new Vector2(point.position.x, point.position.y));
            }

            m_CurvePoints.Add(point.position);
            m_CurveDistances.Add(m_Length);
        }
    }

    /// <summary>
    /// Point of the curve at a distance from its start (clamped to the curve).
    /// </summary>
    public Vector3 GetPointAt(float distance)
    {
        if (m_CurvePoints.Count == 0)
        {
            return transform.position;
        }

        if (m_CurvePoints.Count == 1 || distance <= 0f)
        {
            return m_CurvePoints[0];
        }

        for (int i = 1; i < m_CurvePoints.Count; i++)
        {
            if (distance <= m_CurveDistances[i] || i == m_CurvePoints.Count - 1)
            {
                float segmentLength = m_CurveDistances[i] - m_CurveDistances[i - 1];
                float ratio = segmentLength > 0f ? Mathf.Clamp01((distance - m_CurveDistances[i - 1]) / segmentLength) : 0f;
                return Vector3.Lerp(m_CurvePoints[i - 1], m_CurvePoints[i], ratio);
            }
        }

        return m_CurvePoints[m_CurvePoints.Count - 1];
    }

    /// <summary>
    /// Direction of the curve (start to end) at a distance from its start.
    /// </summary>
    public Vector3 GetTangentAt(float distance)
    {
        if (m_CurvePoints.Count < 2)
        {
            return Vector3.up;
        }

        for (int i = 1; i < m_CurvePoints.Count; i++)
        {
            if (distance <= m_CurveDistances[i] || i == m_CurvePoints.Count - 1)
            {
                return (m_CurvePoints[i] - m_CurvePoints[i - 1]).normalized;
            }
        }

        return Vector3.up;
    }

    /// <summary>
    /// Distance along the curve of the point of the curve closest to a position, and how far the
    /// position is from the curve (in x and y).
    /// </summary>
    public float Project(Vector3 position, out float distanceToCurve)
    {
        distanceToCurve = float.MaxValue;

        if (m_CurvePoints.Count == 0)
        {
            return 0f;
        }

        if (m_CurvePoints.Count == 1)
        {
            distanceToCurve = Vector2.Distance(new Vector2(position.x, position.y), new Vector2(m_CurvePoints[0].x, m_CurvePoints[0].y));
            return 0f;
        }

        Vector2 p = new Vector2(position.x, position.y);
        float bestAlong = 0f;

        for (int i = 1; i < m_CurvePoints.Count; i++)
        {
            Vector2 a = new Vector2(m_CurvePoints[i - 1].x, m_CurvePoints[i - 1].y);
            Vector2 b = new Vector2(m_CurvePoints[i].x, m_CurvePoints[i].y);
            Vector2 ab = b - a;
            float lengthSquared = ab.sqrMagnitude;
            float t = lengthSquared > 0f ? Mathf.Clamp01(Vector2.Dot(p - a, ab) / lengthSquared) : 0f;
            Vector2 closest = a + ab * t;
            float distance = Vector2.Distance(p, closest);

            if (distance < distanceToCurve)
            {
                distanceToCurve = distance;
                bestAlong = m_CurveDistances[i - 1] + t * Mathf.Sqrt(lengthSquared);
            }
        }

        return bestAlong;
    }

    /// <summary>
    /// Slot a piece dropped at a position would take: pieces stay packed from the start of the
    /// lace, so the slot is at most the number of pieces already threaded.
    /// </summary>
    public int GetInsertionIndex(Vector3 position)
    {
        float distanceToCurve;
        float along = Project(position, out distanceToCurve);
        int index = m_SlotWidth > 0f ? Mathf.RoundToInt(along / m_SlotWidth - 0.5f) : 0;
        return Mathf.Clamp(index, 0, m_ThreadableObjects.Count);
    }

    /// <summary>
    /// Puts every piece in its slot, across the lace, under this lace's transform.
    /// </summary>
    public virtual void PlaceThreadableObjects()
    {
        for (int i = 0; i < m_ThreadableObjects.Count; i++)
        {
            ThreadableObject threadableObject = m_ThreadableObjects[i];

            if (threadableObject == null)
            {
                continue;
            }

            float distance = (i + 0.5f) * m_SlotWidth;
            Vector3 point = GetPointAt(distance);

            threadableObject.transform.parent = transform;
            threadableObject.transform.position = new Vector3(point.x, point.y, point.z + m_DepthOffset);
            threadableObject.SetPerpendicularToTangent(GetTangentAt(distance));
        }
    }
}
