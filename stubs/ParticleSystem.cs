// A plain stand-in for the Unity engine's ParticleSystem, written for this project.
namespace UnityEngine
{
	/// <summary>An effect; no particles are simulated or drawn here, so Play and Stop change nothing.</summary>
	public class ParticleSystem : Component
	{
		public void Play()
		{
		}

		public void Stop()
		{
		}
	}
}
