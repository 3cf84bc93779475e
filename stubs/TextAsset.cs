// A plain stand-in for the Unity engine's TextAsset, written for this project.

namespace UnityEngine
{
	/// <summary>A text file loaded by Resources.Load.</summary>
	public class TextAsset : Object
	{
		private readonly string m_text;

		public TextAsset(string text)
		{
			m_text = text ?? "";
		}

		public string text { get { return m_text; } }
	}
}
