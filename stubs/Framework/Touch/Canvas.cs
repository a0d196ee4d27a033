// Stand-in for the studio framework's Canvas (the game's painting surface, not UnityEngine.Canvas): a Texture2D shown on its renderer, painted with brush stamps along lines (blended in the brush colour, or erased).
using UnityEngine;

public class Canvas : SubjectObserver
{
    public enum eBrushMode
    {
        // The brush colour is laid over the canvas, through the brush's alpha.
        BLEND,
        // The brush's alpha is taken away from the canvas's.
        ERASE
    }

    // Diameter, in texels at scale 1, of the round brush used when none is set.
    public const int DEFAULT_BRUSH_SIZE = 32;

    private static Texture2D s_DefaultBrush;

    // Shows the canvas texture (as its main texture); its bounds are the canvas's place in the world.
    public Renderer m_Renderer;

    // Side of the square texture the canvas makes for itself.
    public int m_CanvasSize = 512;

    // Whether the canvas makes its own (clear) texture on Awake.
    public bool m_CreateCanvasTexture = true;

    public eBrushMode m_BrushMode = eBrushMode.BLEND;

    public Texture2D m_CanvasTexture;

    // Drawn brushTexture.width * BrushScale texels wide.
    public Texture2D m_BrushTexture;
    public Color m_BrushColor = Color.white;
    public float m_BrushScale = 1f;

    public Texture2D CanvasTexture
    {
        get { return m_CanvasTexture; }
        set
        {
            m_CanvasTexture = value;
            ShowCanvasTexture();
        }
    }

    public Texture2D BrushTexture
    {
        get { return m_BrushTexture; }
        set { m_BrushTexture = value; }
    }

    public Color BrushColor
    {
        get { return m_BrushColor; }
        set { m_BrushColor = value; }
    }

    public float BrushScale
    {
        get { return m_BrushScale; }
        set { m_BrushScale = value; }
    }

    // The width of a brush stamp, in texels.
    public float BrushSize
    {
        get { return (m_BrushTexture != null ? m_BrushTexture.width : DEFAULT_BRUSH_SIZE) * m_BrushScale; }
    }

    protected virtual void Awake()
    {
        if (m_CreateCanvasTexture)
        {
            CanvasTexture = CreateCanvasTexture(m_CanvasSize, m_CanvasSize, true);
        }
        InitializeOpenGL();
        if (m_CreateCanvasTexture)
        {
            Clear();
        }
    }

    // A canvas texture (RGBA, clamped); cleared to transparent when clear is true.
    public static Texture2D CreateCanvasTexture(int width, int height, bool clear)
    {
        Texture2D texture = new Texture2D(width, height, TextureFormat.ARGB32, false);
        texture.wrapMode = TextureWrapMode.Clamp;
        if (clear)
        {
            Color[] pixels = new Color[width * height];
            texture.SetPixels(pixels);
        }
        texture.Apply(false, false);
        return texture;
    }

    // Readies the canvas for drawing: finds its renderer and shows the canvas texture on it.
    protected void InitializeOpenGL()
    {
        if (m_Renderer == null)
        {
            m_Renderer = GetComponent<Renderer>();
        }
        ShowCanvasTexture();
    }

    public void Clear()
    {
        Clear(Color.clear);
    }

    public void Clear(Color color)
    {
        if (m_CanvasTexture == null)
        {
            return;
        }
        Color[] pixels = new Color[m_CanvasTexture.width * m_CanvasTexture.height];
        for (int i = 0; i < pixels.Length; i++)
        {
            pixels[i] = color;
        }
        m_CanvasTexture.SetPixels(pixels);
        UpdateCanvasTexture();
    }

    // Paints brush stamps from start to end (texel coordinates, y up), close enough to make a stroke.
    public virtual void RenderLine(Vector2 start, Vector2 end)
    {
        if (m_CanvasTexture == null)
        {
            return;
        }
        float size = BrushSize;
        if (size <= 0f)
        {
            return;
        }
        float half = size * 0.5f;
        int width = m_CanvasTexture.width;
        int height = m_CanvasTexture.height;
        int xMin = Mathf.Max(0, Mathf.FloorToInt(Mathf.Min(start.x, end.x) - half));
        int yMin = Mathf.Max(0, Mathf.FloorToInt(Mathf.Min(start.y, end.y) - half));
        int xMax = Mathf.Min(width, Mathf.CeilToInt(Mathf.Max(start.x, end.x) + half));
        int yMax = Mathf.Min(height, Mathf.CeilToInt(Mathf.Max(start.y, end.y) + half));
        if (xMin >= xMax || yMin >= yMax)
        {
            return;
        }

        int blockWidth = xMax - xMin;
        int blockHeight = yMax - yMin;
        Color[] block = m_CanvasTexture.GetPixels(xMin, yMin, blockWidth, blockHeight);
        Texture2D brush = m_BrushTexture != null ? m_BrushTexture : DefaultBrush;
        Color32[] brushPixels = brush.GetPixels32();

        float step = Mathf.Max(1f, size * 0.25f);
        int stamps = Mathf.Max(1, Mathf.CeilToInt(Vector2.Distance(start, end) / step));
        for (int s = 0; s <= stamps; s++)
        {
            Vector2 center = Vector2.Lerp(start, end, (float)s / stamps);
            Stamp(block, xMin, yMin, blockWidth, blockHeight, center, size, brush.width, brush.height, brushPixels);
        }

        m_CanvasTexture.SetPixels(xMin, yMin, blockWidth, blockHeight, block);
        UpdateCanvasTexture();
    }

    // Hands the painted pixels to the renderer.
    protected virtual void UpdateCanvasTexture()
    {
        if (m_CanvasTexture != null)
        {
            m_CanvasTexture.Apply();
        }
    }

    private void Stamp(Color[] block, int xMin, int yMin, int blockWidth, int blockHeight, Vector2 center, float size, int brushWidth, int brushHeight, Color32[] brushPixels)
    {
        float left = center.x - size * 0.5f;
        float bottom = center.y - size * 0.5f;
        int x0 = Mathf.Max(xMin, Mathf.FloorToInt(left));
        int y0 = Mathf.Max(yMin, Mathf.FloorToInt(bottom));
        int x1 = Mathf.Min(xMin + blockWidth, Mathf.CeilToInt(left + size));
        int y1 = Mathf.Min(yMin + blockHeight, Mathf.CeilToInt(bottom + size));
        for (int y = y0; y < y1; y++)
        {
            float v = (y + 0.5f - bottom) / size;
            if (v < 0f || v >= 1f)
            {
                continue;
            }
            int by = Mathf.Min(brushHeight - 1, (int)(v * brushHeight));
            for (int x = x0; x < x1; x++)
            {
                float u = (x + 0.5f - left) / size;
                if (u < 0f || u >= 1f)
                {
                    continue;
                }
                int bx = Mathf.Min(brushWidth - 1, (int)(u * brushWidth));
                Color brushPixel = brushPixels[by * brushWidth + bx];
                float alpha = brushPixel.a * m_BrushColor.a;
                if (alpha <= 0f)
                {
                    continue;
                }
                int index = (y - yMin) * blockWidth + (x - xMin);
                Color pixel = block[index];
                if (m_BrushMode == eBrushMode.ERASE)
                {
                    pixel.a *= 1f - alpha;
                }
                else
                {
                    pixel.r = Mathf.Lerp(pixel.r, m_BrushColor.r * brushPixel.r, alpha);
                    pixel.g = Mathf.Lerp(pixel.g, m_BrushColor.g * brushPixel.g, alpha);
                    pixel.b = Mathf.Lerp(pixel.b, m_BrushColor.b * brushPixel.b, alpha);
                    pixel.a = alpha + pixel.a * (1f - alpha);
                }
                block[index] = pixel;
            }
        }
    }

    // The texel under a world point (x, y), through the renderer's bounds and the material's tiling;
    // false when it is off the texture.
    internal bool WorldToTexel(Vector3 world, out int x, out int y)
    {
        x = 0;
        y = 0;
        if (m_Renderer == null || m_CanvasTexture == null)
        {
            return false;
        }
        Bounds bounds = m_Renderer.bounds;
        if (bounds.size.x <= 0f || bounds.size.y <= 0f)
        {
            return false;
        }
        Vector2 tiling = m_Renderer.material.mainTextureScale;
        x = Mathf.FloorToInt((world.x - bounds.min.x) / bounds.size.x * m_CanvasTexture.width * tiling.x);
        y = Mathf.FloorToInt((world.y - bounds.min.y) / bounds.size.y * m_CanvasTexture.height * tiling.y);
        return x >= 0 && y >= 0 && x < m_CanvasTexture.width && y < m_CanvasTexture.height;
    }

    private void ShowCanvasTexture()
    {
        if (m_Renderer != null && m_CanvasTexture != null)
        {
            m_Renderer.material.mainTexture = m_CanvasTexture;
        }
    }

    // A white disc with a soft edge.
    private static Texture2D DefaultBrush
    {
        get
        {
            if (s_DefaultBrush == null)
            {
                int size = DEFAULT_BRUSH_SIZE;
                s_DefaultBrush = new Texture2D(size, size, TextureFormat.ARGB32, false);
                float radius = size * 0.5f;
                for (int y = 0; y < size; y++)
                {
                    for (int x = 0; x < size; x++)
                    {
                        float distance = Vector2.Distance(new Vector2(x + 0.5f, y + 0.5f), new Vector2(radius, radius));
                        float alpha = Mathf.Clamp01(radius - distance);
                        s_DefaultBrush.SetPixel(x, y, new Color(1f, 1f, 1f, alpha));
                    }
                }
                s_DefaultBrush.Apply();
            }
            return s_DefaultBrush;
        }
    }
}
