// Stand-in for UnityEngine's Texture, Texture2D and RenderTexture (not Unity): Texture2D keeps real pixels; PNG through StbImageSharp/StbImageWriteSharp.
using System;
using System.IO;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12,
        RGBA4444 = 13, BGRA32 = 14, RHalf = 15, RGHalf = 16, RGBAHalf = 17, RFloat = 18, RGFloat = 19, RGBAFloat = 20
    }

    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }

    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, ARGB4444 = 5, Default = 7, ARGBFloat = 11 }

    public class Texture : Object
    {
        private FilterMode m_FilterMode = FilterMode.Bilinear;
        private TextureWrapMode m_WrapMode = TextureWrapMode.Repeat;
        private int m_AnisoLevel = 1;

        protected Texture()
        {
            name = "";
        }

        public virtual int width { get { return 0; } set { throw new NotSupportedException("not settable on this texture"); } }
        public virtual int height { get { return 0; } set { throw new NotSupportedException("not settable on this texture"); } }
        public FilterMode filterMode { get { return m_FilterMode; } set { m_FilterMode = value; } }
        public TextureWrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }
        public int anisoLevel { get { return m_AnisoLevel; } set { m_AnisoLevel = value; } }
        public Vector2 texelSize { get { return new Vector2(width > 0 ? 1f / width : 0f, height > 0 ? 1f / height : 0f); } }
    }

    public class Texture2D : Texture
    {
        // Rows from the bottom up, as Unity numbers them: pixel (x, y) is at y * width + x.
        internal Color32[] StandInPixels;
        private int m_Width;
        private int m_Height;
        private TextureFormat m_Format;
        private bool m_MipChain;
        private bool m_Readable = true;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            if (width < 0 || height < 0)
                throw new ArgumentException("Texture2D size must not be negative");
            m_Width = width;
            m_Height = height;
            // The format is only recorded: pixels are always kept as 8-bit RGBA, so float and half
            // formats lose precision here, unlike in Unity.
            m_Format = textureFormat;
            m_MipChain = mipChain;
            StandInPixels = new Color32[width * height];
        }

        /// <summary>
        /// linear is ignored here; in Unity it marks the texture as holding linear rather than sRGB
        /// color.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
            : this(width, height, textureFormat, mipChain) { }

        public override int width { get { return m_Width; } }
        public override int height { get { return m_Height; } }

        // Instantiate gives the copy its own pixels.
        internal override Object StandInClone()
        {
            Texture2D copy = (Texture2D)base.StandInClone();
            copy.StandInPixels = (Color32[])StandInPixels.Clone();
            return copy;
        }

        public TextureFormat format { get { return m_Format; } }
        public int mipmapCount { get { return m_MipChain ? 1 + (int)Math.Floor(Math.Log(Math.Max(1, Math.Max(m_Width, m_Height)), 2)) : 1; } }
        public bool isReadable { get { return m_Readable; } }

        private void CheckReadable()
        {
            if (!m_Readable)
                throw new UnityException("Texture '" + name + "' is not readable");
        }

        private int Index(int x, int y)
        {
            if (wrapMode == TextureWrapMode.Clamp)
            {
                x = x < 0 ? 0 : (x >= m_Width ? m_Width - 1 : x);
                y = y < 0 ? 0 : (y >= m_Height ? m_Height - 1 : y);
            }
            else
            {
                x = ((x % m_Width) + m_Width) % m_Width;
                y = ((y % m_Height) + m_Height) % m_Height;
            }
            return y * m_Width + x;
        }

        public void SetPixel(int x, int y, Color color)
        {
            CheckReadable();
            // Coordinates outside the texture are dropped here; Unity clamps or repeats them by
            // wrapMode, as GetPixel does through Index.
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height)
                return;
            StandInPixels[y * m_Width + x] = color;
        }

        public Color GetPixel(int x, int y)
        {
            CheckReadable();
            if (m_Width == 0 || m_Height == 0)
                return new Color(0f, 0f, 0f, 0f);
            return StandInPixels[Index(x, y)];
        }

        // Bilinear sample at normalized coordinates.
        public Color GetPixelBilinear(float u, float v)
        {
            CheckReadable();
            if (m_Width == 0 || m_Height == 0)
                return new Color(0f, 0f, 0f, 0f);
            float fx = u * m_Width - 0.5f, fy = v * m_Height - 0.5f;
            int x0 = (int)Math.Floor(fx), y0 = (int)Math.Floor(fy);
            float tx = fx - x0, ty = fy - y0;
            Color a = GetPixel(x0, y0), b = GetPixel(x0 + 1, y0), c = GetPixel(x0, y0 + 1), d = GetPixel(x0 + 1, y0 + 1);
            return Mix(Mix(a, b, tx), Mix(c, d, tx), ty);
        }

        private static Color Mix(Color a, Color b, float t)
        {
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        public Color[] GetPixels()
        {
            return GetPixels(0, 0, m_Width, m_Height);
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            CheckReadable();
            CheckBlock(x, y, blockWidth, blockHeight);
            Color[] result = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    result[j * blockWidth + i] = StandInPixels[(y + j) * m_Width + x + i];
            return result;
        }

        public Color32[] GetPixels32()
        {
            CheckReadable();
            return (Color32[])StandInPixels.Clone();
        }

        public void SetPixels(Color[] colors)
        {
            SetPixels(0, 0, m_Width, m_Height, colors);
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            CheckReadable();
            CheckBlock(x, y, blockWidth, blockHeight);
            if (colors == null || colors.Length < blockWidth * blockHeight)
                throw new ArgumentException("Array size must be at least width*height");
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    StandInPixels[(y + j) * m_Width + x + i] = colors[j * blockWidth + i];
        }

        public void SetPixels32(Color32[] colors)
        {
            CheckReadable();
            if (colors == null || colors.Length < StandInPixels.Length)
                throw new ArgumentException("Array size must be at least width*height");
            Array.Copy(colors, StandInPixels, StandInPixels.Length);
        }

        private void CheckBlock(int x, int y, int w, int h)
        {
            if (x < 0 || y < 0 || w < 0 || h < 0 || x + w > m_Width || y + h > m_Height)
                throw new ArgumentException("Texture rectangle is out of bounds");
        }

        // Uploading to a GPU is nothing here; makeNoLongerReadable is kept.
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
        {
            if (makeNoLongerReadable)
                m_Readable = false;
        }

        // Compression is a GPU format matter; the pixels stay as they are.
        public void Compress(bool highQuality) { }

        public bool Resize(int width, int height)
        {
            m_Width = width;
            m_Height = height;
            StandInPixels = new Color32[width * height];
            return true;
        }

        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap)
        {
            m_Format = format;
            m_MipChain = hasMipMap;
            return Resize(width, height);
        }

        // Nothing is drawn, so the screen or render target reads back as clear pixels.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            ReadPixels(source, destX, destY, true);
        }

        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            CheckReadable();
            int w = (int)source.width, h = (int)source.height;
            for (int j = 0; j < h; j++)
                for (int i = 0; i < w; i++)
                {
                    int x = destX + i, y = destY + j;
                    if (x >= 0 && y >= 0 && x < m_Width && y < m_Height)
                        StandInPixels[y * m_Width + x] = new Color32(0, 0, 0, 0);
                }
        }

        public byte[] EncodeToPNG()
        {
            CheckReadable();
            if (m_Width == 0 || m_Height == 0)
                return null;
            // Always four channels, whatever the format; Unity writes an RGB24 texture without an
            // alpha channel.
            byte[] data = new byte[m_Width * m_Height * 4];
            for (int y = 0; y < m_Height; y++)
            {
                int row = (m_Height - 1 - y) * m_Width * 4; // PNG rows run from the top
                for (int x = 0; x < m_Width; x++)
                {
                    Color32 c = StandInPixels[y * m_Width + x];
                    int o = row + x * 4;
                    data[o] = c.r; data[o + 1] = c.g; data[o + 2] = c.b; data[o + 3] = c.a;
                }
            }
            using (MemoryStream ms = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WritePng(data, m_Width, m_Height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
                return ms.ToArray();
            }
        }

        // Replaces size and pixels with the decoded PNG or JPG; false if the bytes are no image.
        public bool LoadImage(byte[] data)
        {
            return LoadImage(data, false);
        }

        /// <summary>
        /// The recorded format and mip setting stay as they were here, while Unity sets the format
        /// from the decoded image.
        /// </summary>
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (data == null || data.Length == 0)
                return false;
            StbImageSharp.ImageResult img;
            try
            {
                img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            if (img == null || img.Data == null)
                return false;
            m_Width = img.Width;
            m_Height = img.Height;
            StandInPixels = new Color32[m_Width * m_Height];
            for (int y = 0; y < m_Height; y++)
            {
                int row = (m_Height - 1 - y) * m_Width * 4;
                for (int x = 0; x < m_Width; x++)
                {
                    int o = row + x * 4;
                    StandInPixels[y * m_Width + x] = new Color32(img.Data[o], img.Data[o + 1], img.Data[o + 2], img.Data[o + 3]);
                }
            }
            m_Readable = !markNonReadable;
            return true;
        }
    }

    public class RenderTexture : Texture
    {
        private int m_Width;
        private int m_Height;
        private int m_Depth;
        private RenderTextureFormat m_Format;
        private bool m_Created;

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            m_Width = width;
            m_Height = height;
            m_Depth = depth;
            m_Format = format;
        }

        // The render target that GL and ReadPixels would use.
        public static RenderTexture active { get; set; }

        public override int width { get { return m_Width; } set { m_Width = value; } }
        public override int height { get { return m_Height; } set { m_Height = value; } }
        public int depth { get { return m_Depth; } set { m_Depth = value; } }
        public RenderTextureFormat format { get { return m_Format; } set { m_Format = value; } }

        /// <summary>
        /// Create always succeeds here and allocates nothing; in Unity it can fail and return
        /// false.
        /// </summary>
        public bool Create() { m_Created = true; return true; }
        public void Release() { m_Created = false; }
        public bool IsCreated() { return m_Created; }
        public void DiscardContents() { }
    }
}
