// A plain stand-in for the Unity engine's AudioClip, written for this project.
namespace UnityEngine
{
	/// <summary>A sound; there is no audio data, only a name and a length.</summary>
	public class AudioClip : Object
	{
		[SerializeField] private float m_Length;

		/// <summary>Length in seconds (0 for a blank placeholder clip).</summary>
		public float length { get { return m_Length; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.m_Length = frequency > 0 ? (float)lengthSamples / frequency : 0f;
			return clip;
		}
	}
}
