// A plain stand-in for the Unity engine's RectTransform, written for this project.

namespace UnityEngine
{
	/// <summary>A UI transform with a size. There is no layout: anchors are taken as collapsed and the pivot
	/// centred, so the size is sizeDelta. A GameObject gets one by AddComponent&lt;RectTransform&gt;() (it
	/// replaces the plain Transform) or from a prefab listing "RectTransform" among its components.</summary>
	public sealed class RectTransform : Transform
	{
		public enum Axis
		{
			Horizontal = 0,
			Vertical = 1
		}

		public Vector2 sizeDelta = new Vector2(100f, 100f);

		/// <summary>The rectangle in local space, centred on the pivot.</summary>
		public Rect rect
		{
			get { return new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y); }
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			if (axis == Axis.Horizontal)
				sizeDelta = new Vector2(size, sizeDelta.y);
			else
				sizeDelta = new Vector2(sizeDelta.x, size);
		}

		internal override void CopyFrom(Transform other)
		{
			base.CopyFrom(other);
			RectTransform rt = other as RectTransform;
			if (rt != null)
				sizeDelta = rt.sizeDelta;
		}
	}
}
