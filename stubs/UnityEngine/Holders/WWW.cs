// Stand-in for Unity's WWW: "file://" urls read the local file at once; nothing goes to the network (plain C#, written for this project).
using System;
using System.IO;

namespace UnityEngine
{
	public class WWW
	{
		byte[] m_Bytes = new byte[0];
		Texture2D m_Texture;

		public WWW(string url)
		{
			if (url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				string path = Uri.UnescapeDataString(url.Substring("file://".Length));
				try
				{
					m_Bytes = File.ReadAllBytes(path);
				}
				catch (Exception)
				{
					// An unreadable file gives no bytes.
				}
			}
		}

		// The downloaded image, sized from its PNG header; data that is no image gives a small 8x8 texture as Unity's "?" image
		public Texture2D texture
		{
			get
			{
				if (m_Texture == null)
				{
					int w, h;
					if (Texture2D.ReadPngSize(m_Bytes, out w, out h))
					{
						m_Texture = new Texture2D(w, h);
					}
					else
					{
						m_Texture = new Texture2D(8, 8);
					}
				}
				return m_Texture;
			}
		}
	}
}
