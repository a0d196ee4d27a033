// Stand-in for UnityEngine.Texture, Texture2D and RenderTexture: real pixels (origin bottom-left), PNG via StbImage.
using System;
using System.IO;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; }
        public int anisoLevel { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        int m_Width, m_Height;
        Color32[] m_Pixels;
        TextureFormat m_Format;
        static Texture2D s_White;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height, format, mipmap, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear)
        {
            m_Format = format;
            Allocate(width, height);
        }

        void Allocate(int w, int h)
        {
            if (w < 0 || h < 0) throw new UnityException("Failed to create texture because of invalid parameters.");
            m_Width = w;
            m_Height = h;
            m_Pixels = new Color32[w * h];
        }

        public override int width { get { return m_Width; } set { throw new UnityException("Can't set width of a Texture2D"); } }
        public override int height { get { return m_Height; } set { throw new UnityException("Can't set height of a Texture2D"); } }
        public TextureFormat format { get { return m_Format; } }
        /// <summary>
        /// Fixed at 1 even when the mipmap argument was true, unlike Unity, where a mipmapped
        /// texture reports its full chain of levels.
        /// </summary>
        public int mipmapCount { get { return 1; } }

        public static Texture2D whiteTexture
        {
            get
            {
                if (s_White == null)
                {
                    s_White = new Texture2D(4, 4, TextureFormat.RGBA32, false);
                    s_White.SetPixels32(Fill(16, new Color32(255, 255, 255, 255)));
                    s_White.name = "UnityWhite";
                }
                return s_White;
            }
        }

        public static Texture2D blackTexture
        {
            get { Texture2D t = new Texture2D(4, 4, TextureFormat.RGBA32, false); t.SetPixels32(Fill(16, new Color32(0, 0, 0, 255))); return t; }
        }

        static Color32[] Fill(int n, Color32 c) { Color32[] a = new Color32[n]; for (int i = 0; i < n; i++) a[i] = c; return a; }

        Color32 Store(Color c)
        {
            Color32 v = c;
            if (m_Format == TextureFormat.RGB24 || m_Format == TextureFormat.RGB565) v.a = 255;
            else if (m_Format == TextureFormat.Alpha8) { v.r = v.g = v.b = 255; }
            return v;
        }

        int Index(int x, int y)
        {
            if (wrapMode == TextureWrapMode.Clamp)
            {
                x = Mathf.Clamp(x, 0, m_Width - 1);
                y = Mathf.Clamp(y, 0, m_Height - 1);
            }
            else
            {
                x = ((x % m_Width) + m_Width) % m_Width;
                y = ((y % m_Height) + m_Height) % m_Height;
            }
            return y * m_Width + x;
        }

        public Color GetPixel(int x, int y) { return m_Width == 0 || m_Height == 0 ? Color.clear : (Color)m_Pixels[Index(x, y)]; }

        public Color GetPixelBilinear(float u, float v)
        {
            float fx = u * m_Width - 0.5f, fy = v * m_Height - 0.5f;
            int x0 = Mathf.FloorToInt(fx), y0 = Mathf.FloorToInt(fy);
            float tx = fx - x0, ty = fy - y0;
            Color a = Color.LerpUnclamped(GetPixel(x0, y0), GetPixel(x0 + 1, y0), tx);
            Color b = Color.LerpUnclamped(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), tx);
            return Color.LerpUnclamped(a, b, ty);
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
            m_Pixels[y * m_Width + x] = Store(color);
        }

        public Color[] GetPixels() { return GetPixels(0, 0, m_Width, m_Height); }
        /// <summary>
        /// The mip level argument is ignored and the full image is returned, unlike Unity, which
        /// returns the pixels of that level.
        /// </summary>
        public Color[] GetPixels(int miplevel) { return GetPixels(); }
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            Color[] r = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) r[j * blockWidth + i] = m_Pixels[(y + j) * m_Width + x + i];
            return r;
        }

        public void SetPixels(Color[] colors) { SetPixels(0, 0, m_Width, m_Height, colors); }
        public void SetPixels(Color[] colors, int miplevel) { SetPixels(colors); }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            if (colors == null || colors.Length < blockWidth * blockHeight) throw new ArgumentException("SetPixels: array size does not match the block size");
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) m_Pixels[(y + j) * m_Width + x + i] = Store(colors[j * blockWidth + i]);
        }

        public Color32[] GetPixels32() { return (Color32[])m_Pixels.Clone(); }
        public Color32[] GetPixels32(int miplevel) { return GetPixels32(); }

        public void SetPixels32(Color32[] colors) { SetPixels32(0, 0, m_Width, m_Height, colors); }
        public void SetPixels32(Color32[] colors, int miplevel) { SetPixels32(colors); }
        public void SetPixels32(int x, int y, int blockWidth, int blockHeight, Color32[] colors)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            if (colors == null || colors.Length < blockWidth * blockHeight) throw new ArgumentException("SetPixels32: array size does not match the block size");
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) m_Pixels[(y + j) * m_Width + x + i] = Store(colors[j * blockWidth + i]);
        }

        void CheckBlock(int x, int y, int w, int h)
        {
            if (x < 0 || y < 0 || w < 0 || h < 0 || x + w > m_Width || y + h > m_Height)
                throw new ArgumentException("Texture rectangle is out of bounds (" + x + "," + y + "," + w + "," + h + " on " + m_Width + "x" + m_Height + ")");
        }

        /// <summary>
        /// Apply does nothing in this stub, whereas Unity uploads pixel changes to the GPU here;
        /// reads in this stub see writes at once.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

        public bool Resize(int width, int height) { Allocate(width, height); return true; }
        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap) { m_Format = format; Allocate(width, height); return true; }

        // Copies from RenderTexture.active (blank unless something wrote it) into this texture at (destX, destY).
        public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }
        /// <summary>
        /// With no active RenderTexture this stub fills black, unlike Unity, which then reads from
        /// the screen.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            RenderTexture rt = RenderTexture.active;
            int sx = (int)source.x, sy = (int)source.y, w = (int)source.width, h = (int)source.height;
            for (int j = 0; j < h; j++)
                for (int i = 0; i < w; i++)
                {
                    Color c = rt != null ? rt.Read(sx + i, sy + j) : Color.black;
                    SetPixel(destX + i, destY + j, c);
                }
        }

        /// <summary>
        /// Always writes four channels, whereas Unity writes no alpha channel for RGB24 textures.
        /// </summary>
        public byte[] EncodeToPNG()
        {
            byte[] data = new byte[m_Width * m_Height * 4];
            for (int y = 0; y < m_Height; y++)
            {
                int row = m_Height - 1 - y; // PNG rows go top to bottom
                for (int x = 0; x < m_Width; x++)
                {
                    Color32 c = m_Pixels[y * m_Width + x];
                    int o = (row * m_Width + x) * 4;
                    data[o] = c.r; data[o + 1] = c.g; data[o + 2] = c.b; data[o + 3] = c.a;
                }
            }
            using (MemoryStream ms = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WritePng(data, m_Width, m_Height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
                return ms.ToArray();
            }
        }

        // Replaces size and pixels with the decoded image (PNG or JPG); false if the data is not an image.
        public bool LoadImage(byte[] data) { return LoadImage(data, false); }
        /// <summary>
        /// markNonReadable is ignored here; in Unity true makes the texture non-readable after
        /// loading.
        /// </summary>
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (data == null || data.Length == 0) return false;
            StbImageSharp.ImageResult img;
            try { img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            if (img == null) return false;
            if (m_Format != TextureFormat.RGB24 && m_Format != TextureFormat.ARGB32 && m_Format != TextureFormat.RGBA32) m_Format = TextureFormat.RGBA32;
            Allocate(img.Width, img.Height);
            for (int y = 0; y < m_Height; y++)
            {
                int row = m_Height - 1 - y;
                for (int x = 0; x < m_Width; x++)
                {
                    int o = (row * m_Width + x) * 4;
                    m_Pixels[y * m_Width + x] = new Color32(img.Data[o], img.Data[o + 1], img.Data[o + 2], img.Data[o + 3]);
                }
            }
            return true;
        }

        internal override Object CloneAsset()
        {
            Texture2D copy = (Texture2D)base.CloneAsset();
            copy.m_Pixels = (Color32[])m_Pixels.Clone();
            return copy;
        }
    }

    public class RenderTexture : Texture
    {
        static RenderTexture s_Active;
        Color[] m_Pixels;

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            base.width = width;
            base.height = height;
            this.depth = depth;
            this.format = format;
            m_Pixels = new Color[width * height];
        }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }

        public static RenderTexture active { get { return s_Active; } set { s_Active = value; } }

        /// <summary>
        /// GetTemporary always allocates a new texture and ReleaseTemporary only marks it
        /// destroyed, unlike Unity, which pools temporary textures for reuse.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height) { return new RenderTexture(width, height, 0); }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) { return new RenderTexture(width, height, depthBuffer); }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) { return new RenderTexture(width, height, depthBuffer, format); }
        public static void ReleaseTemporary(RenderTexture temp) { if (temp != null) temp.m_Destroyed = true; }

        /// <summary>
        /// Create, Release and IsCreated do nothing but report success, whereas Unity's IsCreated
        /// is false until the texture exists on the GPU and again after Release.
        /// </summary>
        public bool Create() { return true; }
        public void Release() { }
        public void DiscardContents() { }
        public bool IsCreated() { return true; }

        internal Color Read(int x, int y)
        {
            if (x < 0 || y < 0 || x >= width || y >= height) return Color.black;
            return m_Pixels[y * width + x];
        }

        // Nothing is drawn: a render clears to the camera's background colour.
        internal void Clear(Color c)
        {
            for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = c;
        }
    }

    public enum TextureFormat
    {
        Alpha8 = 1,
        ARGB4444 = 2,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        RGB565 = 7
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1
    }

    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Depth = 1,
        ARGBHalf = 2,
        Default = 7
    }
}
