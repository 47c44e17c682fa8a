// Stand-in for Unity's script attributes (Unity engine, not available here): markers the editor reads;
// here they only let the scripts compile. Also the UnityEngine.UI namespace, imported but unused.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class HeaderAttribute : Attribute
	{
		public readonly string header;
		public HeaderAttribute(string header) { this.header = header; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}
}

namespace UnityEngine.UI
{
	// Placeholder so `using UnityEngine.UI;` compiles; nothing from Unity's UI is used.
	internal static class Placeholder
	{
	}
}
