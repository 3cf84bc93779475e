// A plain stand-in for the Unity engine's TextGenerator and TextGenerationSettings, written for this project.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>How to lay text out: the box and the font size.</summary>
	public struct TextGenerationSettings
	{
		public Vector2 generationExtents;
		public int fontSize;
	}

	/// <summary>
	/// Lays text out with a plain fixed character width of half the font size: lines break at '\n'
	/// and wrap at the last space that fits the box's width (a word longer than a line is cut).
	/// </summary>
	public class TextGenerator
	{
		private readonly List<string> m_Lines = new List<string>();

		public int lineCount { get { return m_Lines.Count; } }

		public bool Populate(string str, TextGenerationSettings settings)
		{
			m_Lines.Clear();
			float charWidth = Mathf.Max(1, settings.fontSize) * 0.5f;
			int perLine = Mathf.Max(1, Mathf.FloorToInt(settings.generationExtents.x / charWidth));
			foreach (string paragraph in (str ?? "").Split('\n'))
			{
				string rest = paragraph;
				while (rest.Length > perLine)
				{
					int cut = rest.LastIndexOf(' ', perLine);
					if (cut <= 0)
					{
						m_Lines.Add(rest.Substring(0, perLine));
						rest = rest.Substring(perLine);
					}
					else
					{
						m_Lines.Add(rest.Substring(0, cut));
						rest = rest.Substring(cut + 1);
					}
				}
				m_Lines.Add(rest);
			}
			return true;
		}
	}
}
