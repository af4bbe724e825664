// Stand-in for UnityEngine's textures (Texture, Texture2D, RenderTexture, ImageConversion) and Sprite: nothing is
// drawn; a texture keeps its size and pixels, reads the size of the PNG or JPEG it is loaded from and writes its
// pixels out as a PNG.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    /// <summary>
    /// Texture2D keeps either its own pixels or the encoded bytes it was loaded from, and the
    /// encoders hand those bytes back when they are already in the requested format.
    /// </summary>
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, BGRA32 = 14 }
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7, DefaultHDR = 9 }
    public enum RenderTextureReadWrite { Default, Linear, sRGB }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public class Texture2D : Texture
    {
        private Color32[] m_Pixels;
        private byte[] m_Encoded;

        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            this.width = width;
            this.height = height;
            format = textureFormat;
            m_Pixels = new Color32[Math.Max(0, width * height)];
        }


        /// <summary>
        /// Coordinates outside the texture are always clamped here, whereas Unity clamps or repeats
        /// them according to wrapMode.
        /// </summary>
        public void SetPixel(int x, int y, Color color) { m_Pixels[Index(x, y)] = color; m_Encoded = null; }
        private int Index(int x, int y) => Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1);
        public void SetPixels(Color[] colors) { m_Pixels = Array.ConvertAll(colors, c => (Color32)c); m_Encoded = null; }
        public Color GetPixel(int x, int y) => m_Pixels[Index(x, y)];
        public Color[] GetPixels() => Array.ConvertAll(m_Pixels, c => (Color)c);
        /// <summary>
        /// In Unity, Apply uploads the pixels to the GPU; here both overloads do nothing.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { }
        public bool Reinitialize(int w, int h) { width = w; height = h; m_Pixels = new Color32[w * h]; m_Encoded = null; return true; }

        // Reads what a render target would have: the active RenderTexture's colour, if one is set.
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            var fill = RenderTexture.active != null ? RenderTexture.active.clearColor : Color.black;
            for (var y = 0; y < (int)source.height; y++)
                for (var x = 0; x < (int)source.width; x++)
                    if (destX + x < width && destY + y < height) m_Pixels[(destY + y) * width + destX + x] = fill;
            m_Encoded = null;
        }

        // Keeps the encoded image and takes its size from the PNG or JPEG header; the pixels are not decoded.
        public bool LoadImage(byte[] data, bool markNonReadable = false)
        {
            if (!TryReadSize(data, out var w, out var h)) return false;
            Reinitialize(w, h);
            m_Encoded = data;
            return true;
        }

        private static bool TryReadSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null || d.Length < 24) return false;
            if (d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
                h = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
                return true;
            }
            if (d[0] != 0xFF || d[1] != 0xD8) return false;
            for (var i = 2; i + 9 < d.Length;)
            {
                if (d[i] != 0xFF) return false;
                var marker = d[i + 1];
                var length = d[i + 2] << 8 | d[i + 3];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    h = d[i + 5] << 8 | d[i + 6];
                    w = d[i + 7] << 8 | d[i + 8];
                    return true;
                }
                i += 2 + length;
            }
            return false;
        }

        public byte[] EncodeToPNG() => m_Encoded != null && m_Encoded[0] == 0x89 ? m_Encoded : Png.Encode(m_Pixels, width, height);
        public byte[] EncodeToJPG() => EncodeToJPG(75);
        /// <summary>
        /// Unity encodes the pixels as a JPEG at the given quality. Here quality is ignored, and
        /// PNG bytes come back unless the texture was loaded from a JPEG.
        /// </summary>
        public byte[] EncodeToJPG(int quality) => m_Encoded != null && m_Encoded[0] == 0xFF ? m_Encoded : EncodeToPNG();

        private static class Png
        {
            public static byte[] Encode(Color32[] pixels, int w, int h)
            {
                var raw = new MemoryStream();
                using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
                    for (var y = h - 1; y >= 0; y--) // Unity's rows run bottom-up, PNG's top-down
                    {
                        z.WriteByte(0);
                        for (var x = 0; x < w; x++) { var c = pixels[y * w + x]; z.Write(new[] { c.r, c.g, c.b, c.a }); }
                    }
                var png = new MemoryStream();
                png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 });
                var header = new byte[13];
                WriteInt(header, 0, w); WriteInt(header, 4, h);
                header[8] = 8; header[9] = 6;
                Chunk(png, "IHDR", header);
                Chunk(png, "IDAT", raw.ToArray());
                Chunk(png, "IEND", Array.Empty<byte>());
                return png.ToArray();
            }

            private static void WriteInt(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

            private static void Chunk(Stream s, string type, byte[] data)
            {
                var b = new byte[12 + data.Length];
                WriteInt(b, 0, data.Length);
                for (var i = 0; i < 4; i++) b[4 + i] = (byte)type[i];
                data.CopyTo(b, 8);
                uint crc = 0xFFFFFFFF;
                for (var i = 4; i < 8 + data.Length; i++)
                {
                    crc ^= b[i];
                    for (var k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
                WriteInt(b, 8 + data.Length, (int)~crc);
                s.Write(b);
            }
        }
    }

    public static class ImageConversion
    {
        public static bool LoadImage(Texture2D tex, byte[] data, bool markNonReadable = false) => tex.LoadImage(data, markNonReadable);
        public static byte[] EncodeToPNG(Texture2D tex) => tex.EncodeToPNG();
        public static byte[] EncodeToJPG(Texture2D tex, int quality = 75) => tex.EncodeToJPG(quality);
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public RenderTextureFormat format { get; set; }
        public int depth { get; set; }
        public int antiAliasing { get; set; } = 1;
        internal Color clearColor = Color.black;

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { this.width = width; this.height = height; this.depth = depth; this.format = format; }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite) : this(width, height, depth, format) { }

        /// <summary>
        /// Unity hands out pooled textures from GetTemporary and returns them to the pool on
        /// release; here each call makes a new texture and ReleaseTemporary destroys it.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default, RenderTextureReadWrite readWrite = RenderTextureReadWrite.Default, int antiAliasing = 1)
            => new RenderTexture(width, height, depthBuffer, format) { antiAliasing = antiAliasing };
        public static void ReleaseTemporary(RenderTexture temp) => DestroyImmediate(temp);
        /// <summary>
        /// In Unity, Create and Release allocate and free GPU memory; here both are no-ops.
        /// </summary>
        public bool Create() => true;
        public void Release() { }
    }

    public enum SpriteMeshType { FullRect, Tight }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Vector4 border { get; private set; }
        public Bounds bounds => new Bounds((Vector3)((rect.size / 2f - pivot) / pixelsPerUnit), (Vector3)(rect.size / pixelsPerUnit));

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f, 0, SpriteMeshType.Tight, Vector4.zero);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => Create(texture, rect, pivot, pixelsPerUnit, 0, SpriteMeshType.Tight, Vector4.zero);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude) => Create(texture, rect, pivot, pixelsPerUnit, extrude, SpriteMeshType.Tight, Vector4.zero);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType) => Create(texture, rect, pivot, pixelsPerUnit, extrude, meshType, Vector4.zero);
        // The pivot is given as a fraction of the rect, and kept in pixels as Unity does.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
            => new Sprite { texture = texture, rect = rect, pivot = Vector2.Scale(pivot, rect.size), pixelsPerUnit = pixelsPerUnit, border = border, name = texture != null ? texture.name : "" };
    }
}
