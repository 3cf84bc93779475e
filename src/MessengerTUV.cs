/// <summary>
/// Messages with three arguments, by name, over the table in MessengerInternal.
/// </summary>
public static class Messenger<T, U, V>
{
	public static void AddListener(string eventType, Callback<T, U, V> handler)
	{
		MessengerInternal.AddListener(eventType, handler);
	}

	public static void RemoveListener(string eventType, Callback<T, U, V> handler)
	{
		MessengerInternal.RemoveListener(eventType, handler);
	}

	/// <summary>
	/// Calls every listener of eventType; with REQUIRE_LISTENER a message nobody listens to throws.
	/// </summary>
	public static void Broadcast(string eventType, T arg1, U arg2, V arg3, MessengerMode mode = MessengerMode.REQUIRE_LISTENER)
	{
		Callback<T, U, V> callback = MessengerInternal.GetListeners<Callback<T, U, V>>(eventType, mode);
		if (callback != null)
		{
			callback(arg1, arg2, arg3);
		}
	}
}
