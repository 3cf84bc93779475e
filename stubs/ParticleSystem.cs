// A plain stand-in for the Unity engine's ParticleSystem, written for this project.
namespace UnityEngine
{
	/// <summary>An effect that is either playing or not; no particles are simulated.</summary>
	public class ParticleSystem : Component
	{
		private bool m_Playing;

		public bool isPlaying { get { return m_Playing; } }

		public void Play() { m_Playing = true; }

		public void Stop() { m_Playing = false; }
	}
}
