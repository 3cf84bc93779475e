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
		public readonly string tooltip;

		public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
	}

	/// <summary>Inspector slider limits; no effect here.</summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : Attribute
	{
		public readonly float min;
		public readonly float max;

		public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
	}
}
