// Stand-in for Unity's TextAsset: a text file of the Resources folder (plain C#, not Unity's code).
namespace UnityEngine
{
	public class TextAsset : Object
	{
		string m_text;
		byte[] m_bytes;

		public TextAsset() : this("", new byte[0])
		{
		}

		internal TextAsset(string text, byte[] bytes)
		{
			m_text = text;
			m_bytes = bytes;
		}

		public string text
		{
			get { return m_text; }
		}

		public byte[] bytes
		{
			get { return m_bytes; }
		}

		public override string ToString()
		{
			return m_text;
		}
	}
}
