// A plain stand-in for the Unity engine's UnityEngine.UI.Text, written for this project.
namespace UnityEngine.UI
{
	/// <summary>A UI label.</summary>
	public class Text : Graphic
	{
		[SerializeField] private string m_Text = "";
		[SerializeField] private int m_FontSize = 14;
		private TextGenerator m_Generator;

		public string text { get { return m_Text; } set { m_Text = value ?? ""; } }

		public TextGenerator cachedTextGenerator
		{
			get
			{
				if (m_Generator == null)
					m_Generator = new TextGenerator();
				return m_Generator;
			}
		}

		/// <summary>Settings to lay this label's font out in a box of the given size.</summary>
		public TextGenerationSettings GetGenerationSettings(Vector2 extents)
		{
			TextGenerationSettings settings = new TextGenerationSettings();
			settings.generationExtents = extents;
			settings.fontSize = m_FontSize;
			return settings;
		}
	}
}
