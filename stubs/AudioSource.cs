// A plain stand-in for the Unity engine's AudioSource, written for this project.
namespace UnityEngine
{
	/// <summary>Plays a clip (silently): isPlaying stays true for the clip's length, or until Stop when looping.</summary>
	public class AudioSource : Behaviour
	{
		[SerializeField] private AudioClip m_Clip;
		[SerializeField] private float m_Volume = 1f;
		[SerializeField] private bool m_Loop;
		private bool m_Playing;
		private float m_StartTime;

		public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
		/// <summary>Volume in [0, 1].</summary>
		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }

		public bool isPlaying
		{
			get { return m_Playing && m_Clip != null && (m_Loop || Time.time - m_StartTime < m_Clip.length); }
		}

		/// <summary>Starts the clip from its beginning; nothing plays without a clip.</summary>
		public void Play()
		{
			m_Playing = m_Clip != null;
			m_StartTime = Time.time;
		}

		public void Stop()
		{
			m_Playing = false;
		}
	}
}
