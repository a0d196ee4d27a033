// Stand-in for the studio framework's CanvasEvaluation: measures how much of a canvas has been brushed, as the share of its checkpoints (a grid over the canvas, or over the opaque part of its image) that strokes passed over (TestHits, with a stroke id) or whose canvas texel has changed since the checkpoints were laid; tells its observers as the share grows, up to completion.
using System.Collections.Generic;
using UnityEngine;

public class CanvasEvaluation : Subject
{
    // Share of the checkpoints (0 to 1) at which the canvas counts as completed.
    public float m_CompleteRatio = 0.9f;

    // Checkpoints along each side of the grid.
    public int m_CheckpointsPerSide = 20;

    // World distance from a stroke within which a checkpoint is hit; when 0, half the width of the
    // canvas's brush stamp.
    public float m_HitRadius = 0f;

    // The canvas measured (its renderer's bounds are the area; its brush gives the hit radius); this
    // object's Canvas when unset.
    public Canvas m_Canvas;

    private readonly List<Vector2> m_Checkpoints = new List<Vector2>();
    private readonly List<object> m_HitIds = new List<object>();
    private readonly List<bool> m_IsHit = new List<bool>();
    // Each checkpoint's canvas alpha when laid or reset (-1: off the canvas texture).
    private readonly List<float> m_Baseline = new List<float>();
    private int m_HitCount;
    private bool m_ObserversFound;

    // Share of the checkpoints hit, 0 to 1.
    public float Percentage
    {
        get { return m_Checkpoints.Count > 0 ? (float)m_HitCount / m_Checkpoints.Count : 0f; }
    }

    public float CompleteRatio
    {
        get { return m_CompleteRatio; }
    }

    public bool IsCompleted
    {
        get { return m_Checkpoints.Count > 0 && Percentage >= m_CompleteRatio; }
    }

    // Lays the checkpoints over the whole canvas; no checkpoint is hit.
    public void GenerateCheckpoints()
    {
        Generate(null);
    }

    // Lays the checkpoints over the opaque part (alpha over one half) of the image the canvas's
    // renderer shows (its _SrcTex, else its main texture); the whole canvas when it shows no image.
    public void GenerateReadableTextureCheckpoints()
    {
        Renderer area = AreaRenderer;
        Texture2D image = null;
        if (area != null)
        {
            image = area.material.GetTexture("_SrcTex") as Texture2D;
            if (image == null)
            {
                image = area.material.mainTexture as Texture2D;
            }
        }
        Generate(image);
    }

    // Forgets every hit; the canvas as it is now is the new start.
    public void Reset()
    {
        m_HitCount = 0;
        for (int i = 0; i < m_IsHit.Count; i++)
        {
            m_IsHit[i] = false;
            m_HitIds[i] = null;
        }
        CaptureBaseline();
    }

    // A checkpoint whose canvas texel's alpha moved by more than a half (painted, or erased) is hit.
    protected void LateUpdate()
    {
        Canvas canvas = MeasuredCanvas;
        if (canvas == null || canvas.m_CanvasTexture == null || m_Checkpoints.Count == 0)
        {
            return;
        }
        bool wasCompleted = IsCompleted;
        int hits = 0;
        for (int i = 0; i < m_Checkpoints.Count; i++)
        {
            int x;
            int y;
            if (m_IsHit[i] || m_Baseline[i] < 0f || !canvas.WorldToTexel(m_Checkpoints[i], out x, out y))
            {
                continue;
            }
            if (Mathf.Abs(canvas.m_CanvasTexture.GetPixel(x, y).a - m_Baseline[i]) > 0.5f)
            {
                m_IsHit[i] = true;
                hits++;
            }
        }
        m_HitCount += hits;
        if (hits > 0 && !wasCompleted)
        {
            Notify();
        }
    }

    // Hits the checkpoints within the hit radius of the stroke from lastPosition to position (world
    // points; only x and y count), recording checkpointId for them. Observers are told (args: this
    // evaluation) when the share grows, until the canvas is completed.
    public void TestHits(Vector3 position, Vector3 lastPosition, object checkpointId)
    {
        if (m_Checkpoints.Count == 0)
        {
            GenerateCheckpoints();
        }
        bool wasCompleted = IsCompleted;
        float radius = HitRadius;
        Vector2 a = new Vector2(lastPosition.x, lastPosition.y);
        Vector2 b = new Vector2(position.x, position.y);
        int hits = 0;
        for (int i = 0; i < m_Checkpoints.Count; i++)
        {
            if (m_IsHit[i] || DistanceToSegment(m_Checkpoints[i], a, b) > radius)
            {
                continue;
            }
            m_IsHit[i] = true;
            m_HitIds[i] = checkpointId;
            hits++;
        }
        m_HitCount += hits;
        if (hits > 0 && !wasCompleted)
        {
            Notify();
        }
    }

    // For each stroke id, the share of all the checkpoints it hit.
    public Dictionary<object, float> GetPointValues()
    {
        Dictionary<object, float> values = new Dictionary<object, float>();
        if (m_Checkpoints.Count == 0)
        {
            return values;
        }
        for (int i = 0; i < m_Checkpoints.Count; i++)
        {
            object id = m_HitIds[i];
            if (!m_IsHit[i] || id == null)
            {
                continue;
            }
            float value;
            values.TryGetValue(id, out value);
            values[id] = value + 1f / m_Checkpoints.Count;
        }
        return values;
    }

    // The stroke id that hit the most checkpoints, or null.
    public object GetHighestPointValue()
    {
        object highest = null;
        float highestValue = 0f;
        foreach (KeyValuePair<object, float> value in GetPointValues())
        {
            if (value.Value > highestValue)
            {
                highest = value.Key;
                highestValue = value.Value;
            }
        }
        return highest;
    }

    // The observers are the scripts that registered and, found at the first notification, the
    // observer scripts on this object and its ancestors (the screen that shows the canvas).
    private void Notify()
    {
        if (!m_ObserversFound)
        {
            m_ObserversFound = true;
            AncestorObservers.Register(this);
        }
        NotifyObservers(this);
    }

    private void CaptureBaseline()
    {
        m_Baseline.Clear();
        Canvas canvas = MeasuredCanvas;
        foreach (Vector2 checkpoint in m_Checkpoints)
        {
            int x;
            int y;
            if (canvas != null && canvas.WorldToTexel(checkpoint, out x, out y))
            {
                m_Baseline.Add(canvas.m_CanvasTexture.GetPixel(x, y).a);
            }
            else
            {
                m_Baseline.Add(-1f);
            }
        }
    }

    private Canvas MeasuredCanvas
    {
        get { return m_Canvas != null ? m_Canvas : GetComponent<Canvas>(); }
    }

    private Renderer AreaRenderer
    {
        get
        {
            Canvas canvas = MeasuredCanvas;
            if (canvas != null && canvas.m_Renderer != null)
            {
                return canvas.m_Renderer;
            }
            return GetComponent<Renderer>();
        }
    }

    private float HitRadius
    {
        get
        {
            if (m_HitRadius > 0f)
            {
                return m_HitRadius;
            }
            Canvas canvas = MeasuredCanvas;
            if (canvas != null && canvas.m_Renderer != null && canvas.m_CanvasTexture != null)
            {
                Vector2 tiling = canvas.m_Renderer.material.mainTextureScale;
                float texels = canvas.m_CanvasTexture.width * (tiling.x > 0f ? tiling.x : 1f);
                return canvas.BrushSize * 0.5f * canvas.m_Renderer.bounds.size.x / texels;
            }
            Bounds bounds;
            return AreaBounds(out bounds) ? Mathf.Min(bounds.size.x, bounds.size.y) * 0.1f : 0f;
        }
    }

    private bool AreaBounds(out Bounds bounds)
    {
        Renderer area = AreaRenderer;
        if (area != null)
        {
            bounds = area.bounds;
            return true;
        }
        Collider areaCollider = GetComponent<Collider>();
        if (areaCollider != null)
        {
            bounds = areaCollider.bounds;
            return true;
        }
        bounds = new Bounds();
        return false;
    }

    // A grid of checkpoints at cell centres over the area; with an image, only where it is opaque.
    private void Generate(Texture2D image)
    {
        m_Checkpoints.Clear();
        m_HitIds.Clear();
        m_IsHit.Clear();
        m_HitCount = 0;
        Bounds bounds;
        if (!AreaBounds(out bounds))
        {
            return;
        }
        int side = Mathf.Max(1, m_CheckpointsPerSide);
        for (int y = 0; y < side; y++)
        {
            for (int x = 0; x < side; x++)
            {
                float u = (x + 0.5f) / side;
                float v = (y + 0.5f) / side;
                if (image != null && image.GetPixelBilinear(u, v).a <= 0.5f)
                {
                    continue;
                }
                m_Checkpoints.Add(new Vector2(bounds.min.x + u * bounds.size.x, bounds.min.y + v * bounds.size.y));
                m_HitIds.Add(null);
                m_IsHit.Add(false);
            }
        }
        CaptureBaseline();
    }

    private static float DistanceToSegment(Vector2 point, Vector2 a, Vector2 b)
    {
        Vector2 ab = b - a;
        float lengthSquared = ab.sqrMagnitude;
        if (lengthSquared <= 0f)
        {
            return Vector2.Distance(point, a);
        }
        float t = Mathf.Clamp01(Vector2.Dot(point - a, ab) / lengthSquared);
        return Vector2.Distance(point, a + ab * t);
    }
}
