// Stand-in for Unity's Texture, Texture2D, TextureFormat and RenderTexture: sizes and pixels kept in memory, EncodeToPNG writes a real PNG (plain C#, written for this project).
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum TextureFormat
	{
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5
	}

	public class Texture : Object
	{
		internal int m_Width;
		internal int m_Height;

		public virtual int width
		{
			get { return m_Width; }
		}

		public virtual int height
		{
			get { return m_Height; }
		}
	}

	public class Texture2D : Texture
	{
		// Row y = 0 is the bottom row, as in Unity; allocated on first pixel access
		Color[] m_Pixels;

		public Texture2D(int width, int height)
		{
			m_Width = Math.Max(1, width);
			m_Height = Math.Max(1, height);
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height)
		{
		}

		Color[] Pixels
		{
			get
			{
				if (m_Pixels == null)
				{
					m_Pixels = new Color[m_Width * m_Height];
				}
				return m_Pixels;
			}
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= m_Width || y >= m_Height)
			{
				return;
			}
			Pixels[y * m_Width + x] = color;
		}

		// Reads a screen rect into the texture at (destX, destY); nothing is rendered here, so the screen reads as opaque black
		public void ReadPixels(Rect source, int destX, int destY)
		{
			// as Unity, only what lies on the screen (the render target) is read
			int w = Math.Min((int)source.width, Screen.width);
			int h = Math.Min((int)source.height, Screen.height);
			Color black = new Color(0f, 0f, 0f, 1f);
			for (int y = 0; y < h; y++)
			{
				for (int x = 0; x < w; x++)
				{
					SetPixel(destX + x, destY + y, black);
				}
			}
		}

		public void Apply()
		{
		}

		// A PNG file of the pixels: 8-bit RGBA, top row first, zlib-compressed scanlines
		public byte[] EncodeToPNG()
		{
			Color[] px = Pixels;
			int w = m_Width;
			int h = m_Height;
			byte[] raw = new byte[h * (1 + w * 4)];
			int o = 0;
			for (int row = 0; row < h; row++)
			{
				raw[o++] = 0;
				int y = h - 1 - row;
				for (int x = 0; x < w; x++)
				{
					Color c = px[y * w + x];
					raw[o++] = ToByte(c.r);
					raw[o++] = ToByte(c.g);
					raw[o++] = ToByte(c.b);
					raw[o++] = ToByte(c.a);
				}
			}
			byte[] idat;
			using (MemoryStream z = new MemoryStream())
			{
				using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Fastest, true))
				{
					zs.Write(raw, 0, raw.Length);
				}
				idat = z.ToArray();
			}
			using (MemoryStream png = new MemoryStream())
			{
				png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
				byte[] ihdr = new byte[13];
				PutBE(ihdr, 0, (uint)w);
				PutBE(ihdr, 4, (uint)h);
				ihdr[8] = 8;	// bit depth
				ihdr[9] = 6;	// colour type RGBA
				ihdr[10] = 0;	// deflate
				ihdr[11] = 0;	// adaptive filtering
				ihdr[12] = 0;	// no interlace
				WriteChunk(png, "IHDR", ihdr);
				WriteChunk(png, "IDAT", idat);
				WriteChunk(png, "IEND", new byte[0]);
				return png.ToArray();
			}
		}

		// A texture for an image file's bytes: its size from the PNG header, 1x1 when there is none (an empty placeholder)
		internal static Texture2D FromFile(byte[] bytes)
		{
			int w, h;
			if (!ReadPngSize(bytes, out w, out h))
			{
				w = 1;
				h = 1;
			}
			return new Texture2D(w, h);
		}

		internal static bool ReadPngSize(byte[] b, out int width, out int height)
		{
			width = 0;
			height = 0;
			if (b == null || b.Length < 24 || b[0] != 0x89 || b[1] != 0x50 || b[2] != 0x4E || b[3] != 0x47
				|| b[12] != (byte)'I' || b[13] != (byte)'H' || b[14] != (byte)'D' || b[15] != (byte)'R')
			{
				return false;
			}
			width = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
			height = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
			return width > 0 && height > 0;
		}

		static byte ToByte(float f)
		{
			if (f <= 0f)
			{
				return 0;
			}
			if (f >= 1f)
			{
				return 255;
			}
			return (byte)(f * 255f + 0.5f);
		}

		static void PutBE(byte[] b, int at, uint v)
		{
			b[at] = (byte)(v >> 24);
			b[at + 1] = (byte)(v >> 16);
			b[at + 2] = (byte)(v >> 8);
			b[at + 3] = (byte)v;
		}

		static void WriteChunk(Stream s, string type, byte[] data)
		{
			byte[] head = new byte[8];
			PutBE(head, 0, (uint)data.Length);
			for (int i = 0; i < 4; i++)
			{
				head[4 + i] = (byte)type[i];
			}
			s.Write(head, 0, 8);
			s.Write(data, 0, data.Length);
			uint crc = Crc32(head, 4, 4, 0xFFFFFFFFu);
			crc = Crc32(data, 0, data.Length, crc) ^ 0xFFFFFFFFu;
			byte[] tail = new byte[4];
			PutBE(tail, 0, crc);
			s.Write(tail, 0, 4);
		}

		static uint[] s_CrcTable;

		// CRC-32 (polynomial 0xEDB88320) as PNG chunks use it; pass 0xFFFFFFFF to start, xor the result with it to finish
		static uint Crc32(byte[] b, int start, int count, uint crc)
		{
			if (s_CrcTable == null)
			{
				uint[] t = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++)
					{
						c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					}
					t[n] = c;
				}
				s_CrcTable = t;
			}
			for (int i = start; i < start + count; i++)
			{
				crc = s_CrcTable[(crc ^ b[i]) & 0xFF] ^ (crc >> 8);
			}
			return crc;
		}
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth)
		{
			m_Width = width;
			m_Height = height;
		}
	}
}
