// A plain stand-in for the Unity engine's inspector attributes (SerializeField, Tooltip, Range), written for this project.
using System;

namespace UnityEngine
{
	/// <summary>Serialize this private field (Instantiate copies it, prefab files may set it).</summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	/// <summary>Inspector tooltip; no effect here.</summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class TooltipAttribute : Attribute
	{
		public TooltipAttribute(string tooltip) { }
	}

	/// <summary>Inspector slider limits; no effect here.</summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : Attribute
	{
		public RangeAttribute(float min, float max) { }
	}
}
