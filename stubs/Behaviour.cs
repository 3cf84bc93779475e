// A plain stand-in for the Unity engine's Behaviour, written for this project.

namespace UnityEngine
{
	/// <summary>A component that can be enabled; runs Awake/OnEnable/OnDisable as its object's state changes.</summary>
	public class Behaviour : Component
	{
		internal bool m_enabled = true;
		internal bool m_awoken;
		internal bool m_started;
		/// <summary>OnEnable has run and OnDisable has not run since.</summary>
		internal bool m_onEnabled;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value)
					return;
				m_enabled = value;
				if (m_awoken && !m_destroyed && m_gameObject.activeInHierarchy && !m_gameObject.m_isAsset)
				{
					if (value)
						Activate();
					else
						SetDisabled();
				}
			}
		}

		/// <summary>The object became active (or the component was added to an active object).</summary>
		internal void Activate()
		{
			if (m_destroyed)
				return;
			if (!m_awoken)
			{
				m_awoken = true;
				EngineHost.CallMagic(this, "Awake");
			}
			if (m_enabled && !m_onEnabled && !m_destroyed && m_gameObject.activeInHierarchy)
			{
				m_onEnabled = true;
				EngineHost.CallMagic(this, "OnEnable");
			}
		}

		/// <summary>The object became inactive: OnDisable, and its coroutines stop.</summary>
		internal void Deactivate()
		{
			SetDisabled();
			EngineHost.StopCoroutines(this);
		}

		private void SetDisabled()
		{
			if (!m_onEnabled)
				return;
			m_onEnabled = false;
			EngineHost.CallMagic(this, "OnDisable");
		}
	}
}
