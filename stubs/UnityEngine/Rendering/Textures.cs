// Stand-in for Unity's texture members (Texture2D pixels, ReadPixels, EncodeToPNG; RenderTexture; Sprite.bounds) (Unity's engine is not available here): textures hold real pixel buffers; the screen they read is blank.
using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, BGRA32 = 14, RGBAHalf = 17, RGBAFloat = 20 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

    public partial class Texture
    {
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
    }

    public partial class Texture2D
    {
        private TextureFormat m_Format = TextureFormat.RGBA32;
        private Color[] m_Pixels;

        /// <summary>
        /// mipChain is ignored, so the stub keeps one level of pixels where Unity would also
        /// allocate mipmaps.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { m_Format = textureFormat; }

        public TextureFormat format { get { return m_Format; } }

        private Color[] Pixels { get { return m_Pixels != null && m_Pixels.Length == width * height ? m_Pixels : (m_Pixels = new Color[width * height]); } }

        /// <summary>Out-of-range coordinates repeat or clamp by wrapMode; 8-bit formats give back 8-bit values (RGB24 has no alpha).</summary>
        public Color GetPixel(int x, int y)
        {
            if (width <= 0 || height <= 0) return Color.clear;
            x = wrapMode == TextureWrapMode.Clamp ? Mathf.Clamp(x, 0, width - 1) : (x % width + width) % width;
            y = wrapMode == TextureWrapMode.Clamp ? Mathf.Clamp(y, 0, height - 1) : (y % height + height) % height;
            Color c = Pixels[y * width + x];
            if (m_Format == TextureFormat.RGB24 || m_Format == TextureFormat.RGB565) c.a = 1f;
            return c;
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= width || y >= height) return;
            // Every non-float format is kept at 8 bits a channel with all four channels, unlike
            // Unity, which stores fewer bits for formats such as RGB565 or ARGB4444 and only alpha
            // for Alpha8; RGBAHalf keeps full float precision here.
            Pixels[y * width + x] = m_Format == TextureFormat.RGBAHalf || m_Format == TextureFormat.RGBAFloat ? color : (Color)(Color32)color;
        }

        /// <summary>
        /// Pixels are read straight from the buffer, so nothing needs uploading; in Unity, Apply
        /// sends the changes to the GPU.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { }

        /// <summary>Copies the screen's pixels in source to (destX, destY). Nothing is drawn, so the screen is as the main camera clears it
        /// (its background colour for a solid-colour clear, else black).</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            Camera main = Camera.main;
            Color screen = main != null && main.clearFlags == CameraClearFlags.SolidColor ? main.backgroundColor : Color.black;
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++)
                {
                    int sx = (int)source.x + i, sy = (int)source.y + j;
                    if (sx >= 0 && sy >= 0 && sx < Screen.width && sy < Screen.height) SetPixel(destX + i, destY + j, screen);
                }
        }

        /// <summary>A real PNG of the pixels (RGB for RGB24, else RGBA; 8 bits a channel).</summary>
        public byte[] EncodeToPNG()
        {
            bool rgb = m_Format == TextureFormat.RGB24 || m_Format == TextureFormat.RGB565;
            var raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                {
                    Color32 c = GetPixel(x, y);
                    raw.Write(rgb ? new[] { c.r, c.g, c.b } : new[] { c.r, c.g, c.b, c.a });
                }
            }
            var packed = new MemoryStream();
            using (var zlib = new ZLibStream(packed, CompressionLevel.Optimal, true)) raw.WriteTo(zlib);
            var header = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(header, width);
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
            header[8] = 8;
            header[9] = (byte)(rgb ? 2 : 6);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", packed.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void Chunk(Stream png, string type, byte[] data)
        {
            byte[] typed = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            var number = new byte[4];
            BinaryPrimitives.WriteInt32BigEndian(number, data.Length);
            png.Write(number);
            png.Write(typed);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in typed)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            BinaryPrimitives.WriteUInt32BigEndian(number, ~crc);
            png.Write(number);
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
        }

        public int depth { get; set; }
    }

    public sealed partial class Sprite
    {
        /// <summary>In local units: the rect's size over pixelsPerUnit, placed around the pivot.</summary>
        public Bounds bounds
        {
            get
            {
                return new Bounds(new Vector3((rect.width * 0.5f - pivot.x) / pixelsPerUnit, (rect.height * 0.5f - pivot.y) / pixelsPerUnit, 0f),
                    new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f));
            }
        }
    }
}
