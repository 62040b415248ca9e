// Stand-in for UnityEngine.Texture2D: a CPU-side pixel buffer; LoadImage reads PNG sizes (and pixels of plain 8-bit PNGs), EncodeToPNG (ImageConversion) writes one.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        ARGB4444 = 2,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        RGB565 = 7,
        R16 = 9,
        DXT1 = 10,
        DXT5 = 12,
        RGBA4444 = 13,
        BGRA32 = 14,
        ETC2_RGBA8 = 47,
        ASTC_6x6 = 50,
    }

    public class Texture2D : Texture
    {
        Color32[] pixels = Array.Empty<Color32>();

        /// <summary>Stand-in: an empty 0 x 0 texture, for the asset loaders that make textures by name.</summary>
        public Texture2D() : this(0, 0)
        {
        }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            // mipChain is ignored, so no mip levels are kept, unlike in Unity.
            format = textureFormat;
            Resize(width, height);
        }

        public TextureFormat format { get; private set; }

        void Resize(int w, int h)
        {
            base.width = Math.Max(0, w);
            base.height = Math.Max(0, h);
            pixels = new Color32[base.width * base.height];
        }

        /// <summary>Reads a PNG: its size always; its pixels when it is 8-bit RGB/RGBA, not interlaced.</summary>
        public bool LoadImage(byte[] data) => LoadImage(data, false);

        /// <summary>
        /// markNonReadable is ignored and the pixels stay in memory, whereas Unity drops the CPU
        /// copy and makes the texture non-readable.
        /// </summary>
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            // Only PNG data is recognized here. Unity's LoadImage also reads JPG data, which gives
            // false in this stub.
            if (data == null || data.Length < 33 || data[0] != 0x89 || data[1] != 0x50 || data[2] != 0x4E || data[3] != 0x47)
                return false;
            int w = (int)ReadBigEndian(data, 16);
            int h = (int)ReadBigEndian(data, 20);
            byte depth = data[24], colorType = data[25], interlace = data[28];
            // format keeps its constructed value, whereas Unity changes it to suit the loaded
            // image.
            Resize(w, h);
            // Grayscale, palette, 16-bit and interlaced PNGs get their size but blank pixels,
            // whereas Unity decodes their pixels too.
            if (depth != 8 || (colorType != 6 && colorType != 2) || interlace != 0)
                return true;
            try
            {
                DecodePixels(data, colorType == 6 ? 4 : 3);
            }
            catch (Exception)
            {
                // Keep the size; the pixels stay blank.
            }
            return true;
        }

        void DecodePixels(byte[] data, int bpp)
        {
            using var idat = new MemoryStream();
            int pos = 8;
            while (pos + 8 <= data.Length)
            {
                int len = (int)ReadBigEndian(data, pos);
                string type = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
                if (type == "IDAT") idat.Write(data, pos + 8, len);
                if (type == "IEND") break;
                pos += 12 + len;
            }
            idat.Position = 0;
            using var z = new ZLibStream(idat, CompressionMode.Decompress);
            int stride = width * bpp;
            var prev = new byte[stride];
            var row = new byte[stride];
            for (int r = 0; r < height; r++)
            {
                int filter = z.ReadByte();
                z.ReadExactly(row, 0, stride);
                for (int i = 0; i < stride; i++)
                {
                    int a = i >= bpp ? row[i - bpp] : 0;
                    int b = prev[i];
                    int c = i >= bpp ? prev[i - bpp] : 0;
                    int add = filter switch
                    {
                        1 => a,
                        2 => b,
                        3 => (a + b) / 2,
                        4 => Paeth(a, b, c),
                        _ => 0,
                    };
                    row[i] = (byte)(row[i] + add);
                }
                int y = height - 1 - r;
                for (int x = 0; x < width; x++)
                {
                    int o = x * bpp;
                    pixels[y * width + x] = new Color32(row[o], row[o + 1], row[o + 2], bpp == 4 ? row[o + 3] : (byte)255);
                }
                (prev, row) = (row, prev);
            }
        }

        /// <summary>The pixels as an 8-bit RGBA PNG (ImageConversion.EncodeToPNG).</summary>
        public byte[] EncodeToPNG()
        {
            using var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
            {
                for (int y = height - 1; y >= 0; y--)
                {
                    z.WriteByte(0);
                    for (int x = 0; x < width; x++)
                    {
                        Color32 c = pixels[y * width + x];
                        z.Write(new[] { c.r, c.g, c.b, c.a });
                    }
                }
            }
            using var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            var header = new byte[13];
            WriteBigEndian(header, 0, (uint)width);
            WriteBigEndian(header, 4, (uint)height);
            header[8] = 8;
            header[9] = 6;
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", raw.ToArray());
            WriteChunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        static void WriteChunk(Stream png, string type, byte[] data)
        {
            var head = new byte[8];
            WriteBigEndian(head, 0, (uint)data.Length);
            System.Text.Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in head[4..].Concat(data))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            var tail = new byte[4];
            WriteBigEndian(tail, 0, ~crc);
            png.Write(head);
            png.Write(data);
            png.Write(tail);
        }

        static void WriteBigEndian(byte[] buffer, int offset, uint value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        static int Paeth(int a, int b, int c)
        {
            int p = a + b - c;
            int pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
            return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
        }

        static uint ReadBigEndian(byte[] buffer, int offset) =>
            (uint)(buffer[offset] << 24 | buffer[offset + 1] << 16 | buffer[offset + 2] << 8 | buffer[offset + 3]);
    }
}
