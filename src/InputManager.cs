/*
 * Gates Unity input by context so only the most recently entered context receives keys, axes and
 * clicks. Scenes push a context on open and remove it on close. The list keeps the order of entry,
 * so removing the active context falls back to the previous one. Query methods return neutral
 * values whenever the asked-for context is not current.
 */
using UnityEngine;
using System.Collections.Generic;

public class InputManager : Singleton<InputManager> {

	/// <summary>
	/// Used only when the last listed context is removed; RemoveAllContexts sets its own value
	/// instead.
	/// </summary>
	private static InputContext m_defaultContext = InputContext.GAME;
	private static InputContext m_currentContext = InputContext.GAME;

	private static List<InputContext> m_contexts = new List<InputContext>();

	enum GestureState {
		
		SWIPE_RIGHT,
		SWIPE_LEFT,
		SWIPE_DOWN,
		SWIPE_UP,
		NONE
		
	}
	
	public static void AddInputContext(InputContext context)
	{
		// Duplicates are allowed; a context added twice needs two removals.
		m_currentContext = context;
		m_contexts.Add (context);
	}
	
	public static void RemoveInputContext(InputContext context)
	{

		// Only the first matching entry is removed; breaking right after Remove keeps the foreach
		// from continuing over the modified list.
		foreach (InputContext cont in m_contexts) {
			if(cont == context)
			{
				m_contexts.Remove (cont);
				break;
			}
		}
		
		if(m_currentContext == context)
		{
			if(m_contexts.Count > 0)
			{
				// Falls back to the context added most recently of those that remain.
				m_currentContext = m_contexts[m_contexts.Count - 1];
			}
			else 
			{
				Debug.LogWarning("WARNING: removed only context, reverting back to default");
				m_currentContext = m_defaultContext;
			}
		}
	}

	/// <summary>
	/// The new current context is not added to the list, so HasContext reports false for it until
	/// it is added.
	/// </summary>
	public static void RemoveAllContexts(InputContext context = InputContext.MENU)
	{
		m_contexts.Clear ();
		
		m_currentContext = context;
	}

	/// <summary>
	/// Checks membership, not whether the context is current: with [GAME, OPTIONS],
	/// HasContext(GAME) is true while GAME input is gated off.
	/// </summary>
	public static bool HasContext(InputContext context){
		Debug.Log (m_contexts.Find (delegate(InputContext p) {
			return p== context;		}));
		return m_contexts.Exists (delegate(InputContext p) {
			return p == context;	});
	}
	
	public static InputContext GetCurrentContext()
	{
		return m_currentContext;
	}

	public static float GetAxis(string axis, InputContext context)
	{
		// Example: with the options screen over the game, OPTIONS is current, so GetAxis(axis,
		// GAME) returns 0 even while the axis is held.
		if(m_currentContext == context)
		{
			return Input.GetAxis(axis);
		}
		return 0.0f;
	}
	
	public static bool GetKey(KeyCode key, InputContext context)
	{
		if(m_currentContext == context)
		{
			return Input.GetKey(key);
		}
		return false;
	}

	public static bool GetKeyDown(KeyCode key, InputContext context)
	{
		if(m_currentContext == context)
		{
			return Input.GetKeyDown(key);
		}
		return false;
	}

	public static bool GetMouseButtonDown(int button, InputContext context)
	{
		if(m_currentContext == context)
		{
			return Input.GetMouseButtonDown(button);
		}
		return false;
	}

	public static bool GetMouseButtonUp(int button, InputContext context)
	{
		if(m_currentContext == context)
		{
			return Input.GetMouseButtonUp(button);
		}
		return false;
	}
}
