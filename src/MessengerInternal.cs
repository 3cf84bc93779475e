using System;
using System.Collections.Generic;

/// <summary>
/// The one table of messages shared by Messenger and its generic forms: each message name maps to
/// the combined listeners of one Callback signature. A name with no listeners left is removed.
/// </summary>
internal static class MessengerInternal
{
	private static Dictionary<string, Delegate> s_eventTable = new Dictionary<string, Delegate>();

	/// <summary>
	/// Adds a listener; a message keeps the signature of its first listener.
	/// </summary>
	public static void AddListener(string eventType, Delegate listener)
	{
		Delegate current;
		if (s_eventTable.TryGetValue(eventType, out current) && current.GetType() != listener.GetType())
		{
			throw new ListenerException(string.Format("Adding a listener with signature {0} to message \"{1}\", whose listeners have signature {2}.",
				Signature(listener.GetType()), eventType, Signature(current.GetType())));
		}
		s_eventTable[eventType] = Delegate.Combine(current, listener);
	}

	/// <summary>
	/// Removes a listener; removing one that is not listening does nothing.
	/// </summary>
	public static void RemoveListener(string eventType, Delegate listener)
	{
		Delegate current;
		if (!s_eventTable.TryGetValue(eventType, out current))
		{
			return;
		}
		if (current.GetType() != listener.GetType())
		{
			throw new ListenerException(string.Format("Removing a listener with signature {0} from message \"{1}\", whose listeners have signature {2}.",
				Signature(listener.GetType()), eventType, Signature(current.GetType())));
		}
		current = Delegate.Remove(current, listener);
		if (current == null)
		{
			s_eventTable.Remove(eventType);
		}
		else
		{
			s_eventTable[eventType] = current;
		}
	}

	/// <summary>
	/// The listeners to call for a broadcast, or null when there are none and none are required.
	/// </summary>
	public static T GetListeners<T>(string eventType, MessengerMode mode) where T : Delegate
	{
		Delegate current;
		if (!s_eventTable.TryGetValue(eventType, out current))
		{
			if (mode == MessengerMode.REQUIRE_LISTENER)
			{
				throw new BroadcastException(string.Format("Broadcasting message \"{0}\" but nothing listens to it.", eventType));
			}
			return null;
		}
		T callback = current as T;
		if (callback == null)
		{
			throw new BroadcastException(string.Format("Broadcasting message \"{0}\" as {1}, but its listeners have signature {2}.",
				eventType, Signature(typeof(T)), Signature(current.GetType())));
		}
		return callback;
	}

	/// <summary>
	/// A delegate type as written in code, e.g. Callback&lt;int, bool&gt;.
	/// </summary>
	private static string Signature(Type type)
	{
		if (!type.IsGenericType)
		{
			return type.Name;
		}
		string[] arguments = Array.ConvertAll(type.GetGenericArguments(), a => a.Name);
		return type.Name.Substring(0, type.Name.IndexOf('`')) + "<" + string.Join(", ", arguments) + ">";
	}
}
