// A plain stand-in for the Unity engine's Rect, written for this project.
using System;

namespace UnityEngine
{
	/// <summary>A 2D rectangle from (x, y) with width and height.</summary>
	[Serializable]
	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}
}
