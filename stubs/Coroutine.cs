// A plain stand-in for the Unity engine's YieldInstruction, Coroutine and WaitForSeconds, written for this project.
using System;
using System.Collections;

namespace UnityEngine
{
	/// <summary>Base of the objects a coroutine may yield.</summary>
	public class YieldInstruction
	{
	}

	/// <summary>Waits the given scaled seconds.</summary>
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_seconds;

		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}

	/// <summary>A running routine owned by a MonoBehaviour; `yield return` it to wait for its end.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_owner;
		private readonly IEnumerator m_routine;
		internal bool m_done;
		private Coroutine m_waitingFor;
		private Coroutine m_waiter;
		private int m_resumeFrame;
		private double m_resumeTime;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_owner = owner;
			m_routine = routine;
		}

		/// <summary>Whether the frame's coroutine pass should resume it now.</summary>
		internal bool Due
		{
			get { return !m_done && m_waitingFor == null && EngineHost.FrameCount >= m_resumeFrame && EngineHost.TimeNow + 1e-5 >= m_resumeTime; }
		}

		internal void Stop()
		{
			m_done = true;
		}

		/// <summary>Runs the routine to its next yield and records what it waits for.</summary>
		internal void Advance()
		{
			while (!m_done)
			{
				bool more;
				try
				{
					more = m_routine.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					more = false;
				}
				if (!more)
				{
					m_done = true;
					Coroutine waiter = m_waiter;
					m_waiter = null;
					if (waiter != null && !waiter.m_done)
					{
						waiter.m_waitingFor = null;
						waiter.Advance();
					}
					return;
				}
				object current = m_routine.Current;
				m_resumeFrame = EngineHost.FrameCount + 1;
				m_resumeTime = 0;
				Coroutine inner = current as Coroutine;
				if (inner != null)
				{
					if (inner.m_done)
						continue;
					inner.m_waiter = this;
					m_waitingFor = inner;
				}
				else if (current is WaitForSeconds)
				{
					m_resumeTime = EngineHost.TimeNow + ((WaitForSeconds)current).m_seconds;
				}
				return;
			}
		}
	}
}
