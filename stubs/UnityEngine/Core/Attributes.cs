// Stand-in for Unity's script attributes the game uses, and SendMessageOptions (plain C#, not Unity's code).
using System;

namespace UnityEngine
{
	// Hides a serialized field in the inspector; it is still serialized.
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class HeaderAttribute : Attribute
	{
		public readonly string header;

		public HeaderAttribute(string header)
		{
			this.header = header;
		}
	}

	// Serializes a private field (Instantiate copies it, a prefab file may set it).
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}
}
