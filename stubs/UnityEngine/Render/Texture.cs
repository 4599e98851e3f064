// Stand-in for UnityEngine.Texture and Texture2D (Unity 4): pixels in memory, real PNG encode/decode (8-bit, non-interlaced).
using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal int m_width, m_height;
        public virtual int width => m_width;
        public virtual int height => m_height;
    }

    public class Texture2D : Texture
    {
        static readonly byte[] s_signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        Color[] m_pixels;

        public Texture2D() : this(1, 1) { }
        public Texture2D(int width, int height) { resize(width, height); }

        void resize(int w, int h) { m_width = w; m_height = h; m_pixels = new Color[w * h]; }

        // (0,0) is the bottom-left pixel, as in Unity
        public Color GetPixel(int x, int y) => m_pixels[y * m_width + x];
        public void SetPixel(int x, int y, Color color) => m_pixels[y * m_width + x] = color;
        public void SetPixels(Color[] colors) => Array.Copy(colors, m_pixels, m_pixels.Length);
        /// <summary>
        /// Does nothing here, since GetPixel and EncodeToPNG read the same array; in Unity, Apply
        /// uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply() { }

        static byte b(float f) => (byte)Math.Clamp((int)Math.Round(f * 255), 0, 255);

        public byte[] EncodeToPNG()
        {
            int stride = m_width * 4 + 1;
            var raw = new byte[m_height * stride];
            for (int r = 0; r < m_height; r++)
                for (int x = 0; x < m_width; x++)
                {
                    Color c = m_pixels[(m_height - 1 - r) * m_width + x];
                    int i = r * stride + 1 + x * 4;
                    raw[i] = b(c.r); raw[i + 1] = b(c.g); raw[i + 2] = b(c.b); raw[i + 3] = b(c.a);
                }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal)) zs.Write(raw);
            var header = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(header, m_width);
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), m_height);
            header[8] = 8; header[9] = 6;
            var o = new MemoryStream();
            o.Write(s_signature);
            chunk(o, "IHDR", header);
            chunk(o, "IDAT", z.ToArray());
            chunk(o, "IEND", new byte[0]);
            return o.ToArray();
        }

        static void chunk(Stream o, string type, byte[] data)
        {
            var buf = new byte[data.Length + 12];
            BinaryPrimitives.WriteInt32BigEndian(buf, data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, buf, 4);
            data.CopyTo(buf, 8);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < data.Length + 8; i++)
            {
                crc ^= buf[i];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            BinaryPrimitives.WriteUInt32BigEndian(buf.AsSpan(data.Length + 8), ~crc);
            o.Write(buf);
        }

        // Like Unity, a failed load returns false and leaves an 8x8 red error image.
        public bool LoadImage(byte[] data)
        {
            try { if (decode(data)) return true; } catch (Exception) { }
            resize(8, 8);
            Array.Fill(m_pixels, Color.red);
            return false;
        }

        bool decode(byte[] data)
        {
            // Anything but a PNG signature fails here; Unity's LoadImage also reads JPG data.
            if (!data.AsSpan(0, 8).SequenceEqual(s_signature)) return false;
            int w = 0, h = 0, ch = 0, p = 8;
            var idat = new MemoryStream();
            while (p + 8 <= data.Length)
            {
                int len = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(p));
                string type = Encoding.ASCII.GetString(data, p + 4, 4);
                var body = data.AsSpan(p + 8, len);
                if (type == "IHDR")
                {
                    w = BinaryPrimitives.ReadInt32BigEndian(body);
                    h = BinaryPrimitives.ReadInt32BigEndian(body.Slice(4));
                    ch = body[9] switch { 0 => 1, 2 => 3, 4 => 2, 6 => 4, _ => 0 };
                    if (body[8] != 8 || body[12] != 0 || ch == 0) return false;
                }
                else if (type == "IDAT") idat.Write(body);
                else if (type == "IEND") break;
                p += len + 12;
            }
            int stride = w * ch + 1;
            var raw = new byte[h * stride];
            idat.Position = 0;
            using (var zs = new ZLibStream(idat, CompressionMode.Decompress)) zs.ReadExactly(raw);
            for (int r = 0; r < h; r++)
            {
                int f = raw[r * stride];
                for (int i = 1; i < stride; i++)
                {
                    int at = r * stride + i;
                    int a = i > ch ? raw[at - ch] : 0, up = r > 0 ? raw[at - stride] : 0, c = r > 0 && i > ch ? raw[at - stride - ch] : 0;
                    int pa = Math.Abs(up - c), pb = Math.Abs(a - c), pc = Math.Abs(a + up - 2 * c);
                    raw[at] += (byte)(f switch { 1 => a, 2 => up, 3 => (a + up) / 2, 4 => pa <= pb && pa <= pc ? a : pb <= pc ? up : c, _ => 0 });
                }
            }
            resize(w, h);
            for (int r = 0; r < h; r++)
                for (int x = 0; x < w; x++)
                {
                    int s = r * stride + 1 + x * ch;
                    float g(int k) => raw[s + k] / 255f;
                    m_pixels[(h - 1 - r) * w + x] = ch < 3 ? new Color(g(0), g(0), g(0), ch == 2 ? g(1) : 1) : new Color(g(0), g(1), g(2), ch == 4 ? g(3) : 1);
                }
            return true;
        }
    }
}
