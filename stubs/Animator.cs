// A plain stand-in for the Unity engine's Animator and AnimatorStateInfo, written for this project.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// A state machine without clips: each state lasts its length in seconds, then moves on to its
	/// next state if it has one. The first entry of states is where it starts; Play jumps to any state.
	/// </summary>
	public class Animator : Behaviour
	{
		/// <summary>One state of the stand-in's controller.</summary>
		[Serializable]
		public class State
		{
			public string name;
			public float length = 1f;
			/// <summary>The state entered when this one has run its length; empty to stay.</summary>
			public string next;
		}

		public List<State> states = new List<State>();

		private string m_State;
		private float m_StateStart = Time.time;

		/// <summary>Enters the state now (normalizedTime 0).</summary>
		public void Play(string stateName)
		{
			m_State = stateName;
			m_StateStart = Time.time;
		}

		/// <summary>The states here change on time alone, so a parameter changes nothing.</summary>
		public void SetBool(string name, bool value)
		{
		}

		/// <summary>The current state; normalizedTime is the time in it over its length.</summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			if (m_State == null && states.Count > 0)
				m_State = states[0].name;
			State s = Find(m_State);
			while (s != null && s.length > 0f && !string.IsNullOrEmpty(s.next) && Time.time - m_StateStart >= s.length)
			{
				m_StateStart += s.length;
				m_State = s.next;
				s = Find(m_State);
			}
			float length = s != null && s.length > 0f ? s.length : 1f;
			return new AnimatorStateInfo(m_State, m_State == null ? 0f : (Time.time - m_StateStart) / length);
		}

		private State Find(string stateName)
		{
			return stateName == null ? null : states.Find(st => st.name == stateName);
		}
	}

	/// <summary>Which state an Animator is in and how far through it.</summary>
	public struct AnimatorStateInfo
	{
		private readonly string m_Name;
		private readonly float m_NormalizedTime;

		internal AnimatorStateInfo(string name, float normalizedTime)
		{
			m_Name = name;
			m_NormalizedTime = normalizedTime;
		}

		/// <summary>Time in the state over its length (past 1 once it has run through).</summary>
		public float normalizedTime { get { return m_NormalizedTime; } }

		/// <summary>True for the state's name, or its "Base Layer." path.</summary>
		public bool IsName(string name)
		{
			return m_Name != null && (name == m_Name || name == "Base Layer." + m_Name);
		}
	}
}
