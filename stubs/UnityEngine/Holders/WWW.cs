// Stand-in for Unity's WWW: "file:///" urls read the local file at once; nothing goes to the network (plain C#, written for this project).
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
			// As in Unity, a name right after "file://" is a host: only "file:///path" (no host) is a local file
			Uri uri;
			if (url != null && Uri.TryCreate(url, UriKind.Absolute, out uri) && uri.IsFile && uri.Host.Length == 0)
			{
				try
				{
					m_Bytes = File.ReadAllBytes(uri.LocalPath);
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

		// Lets the download go; a texture already taken stays
		public void Dispose()
		{
			m_Bytes = new byte[0];
		}
	}
}
