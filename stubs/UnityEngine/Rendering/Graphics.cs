// Stand-in for UnityEngine's GL, Gizmos and Graphics (not Unity): nothing is drawn; they keep state, CopyTexture copies Texture2D pixels.
namespace UnityEngine
{
    public sealed class GL
    {
        public const int LINES = 1;
        public const int LINE_STRIP = 2;
        public const int TRIANGLES = 4;
        public const int TRIANGLE_STRIP = 5;
        public const int QUADS = 7;

        private static int s_MatrixDepth;
        private static int s_Mode = -1;
        private static Color s_Color = new Color(1f, 1f, 1f, 1f);

        // The current primitive (-1 outside Begin/End), the pushed-matrix depth and the vertex color, as state.
        internal static int StandInMode { get { return s_Mode; } }
        internal static int StandInMatrixDepth { get { return s_MatrixDepth; } }
        internal static Color StandInColor { get { return s_Color; } }

        public static void Begin(int mode) { s_Mode = mode; }
        public static void End() { s_Mode = -1; }
        public static void PushMatrix() { s_MatrixDepth++; }
        public static void PopMatrix() { if (s_MatrixDepth > 0) s_MatrixDepth--; }
        public static void LoadOrtho() { }
        public static void LoadIdentity() { }
        public static void Color(Color c) { s_Color = c; }
        public static void Vertex3(float x, float y, float z) { }
        public static void Vertex(Vector3 v) { }
        public static void TexCoord2(float x, float y) { }
        public static void TexCoord(Vector3 v) { }
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor, float depth) { }
        public static void Flush() { }

        internal static void StandInReset()
        {
            s_MatrixDepth = 0;
            s_Mode = -1;
            s_Color = new Color(1f, 1f, 1f, 1f);
        }
    }

    public sealed class Gizmos
    {
        private static Color s_Color = new Color(1f, 1f, 1f, 1f);

        public static Color color { get { return s_Color; } set { s_Color = value; } }

        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawIcon(Vector3 center, string name) { }
    }

    public sealed class Graphics
    {
        /// <summary>
        /// Blit leaves dest unchanged in this stub, unlike Unity, which renders source into dest,
        /// through mat when one is given.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { }

        public static void SetRenderTarget(RenderTexture rt) { RenderTexture.active = rt; }

        public static void CopyTexture(Texture src, Texture dst)
        {
            Texture2D s = src as Texture2D, d = dst as Texture2D;
            // When either texture is not a Texture2D, this stub returns without copying anything,
            // unlike Unity, which also copies between RenderTextures and other texture types.
            if (s == null || d == null)
                return;
            if (s.width != d.width || s.height != d.height)
                throw new System.ArgumentException("Graphics.CopyTexture: the textures differ in size");
            System.Array.Copy(s.StandInPixels, d.StandInPixels, s.StandInPixels.Length);
        }

        // Copies a block of pixels from src to dst when both are Texture2D; elements and mips are ignored.
        public static void CopyTexture(Texture src, int srcElement, int srcMip, int srcX, int srcY, int srcWidth, int srcHeight,
            Texture dst, int dstElement, int dstMip, int dstX, int dstY)
        {
            Texture2D s = src as Texture2D, d = dst as Texture2D;
            if (s == null || d == null)
                return;
            if (srcX < 0 || srcY < 0 || srcX + srcWidth > s.width || srcY + srcHeight > s.height
                || dstX < 0 || dstY < 0 || dstX + srcWidth > d.width || dstY + srcHeight > d.height)
                throw new System.ArgumentException("Graphics.CopyTexture: the region is out of bounds");
            for (int y = 0; y < srcHeight; y++)
                System.Array.Copy(s.StandInPixels, (srcY + y) * s.width + srcX, d.StandInPixels, (dstY + y) * d.width + dstX, srcWidth);
        }
    }
}
