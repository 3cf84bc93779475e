/// <summary>
/// Messages with two arguments, by name, over the table in MessengerInternal.
/// </summary>
public static class Messenger<T, U>
{
	public static void AddListener(string eventType, Callback<T, U> handler)
	{
		MessengerInternal.AddListener(eventType, handler);
	}

	public static void RemoveListener(string eventType, Callback<T, U> handler)
	{
		MessengerInternal.RemoveListener(eventType, handler);
	}

	/// <summary>
	/// Calls every listener of eventType; with REQUIRE_LISTENER a message nobody listens to throws.
	/// </summary>
	public static void Broadcast(string eventType, T arg1, U arg2, MessengerMode mode = MessengerMode.REQUIRE_LISTENER)
	{
		Callback<T, U> callback = MessengerInternal.GetListeners<Callback<T, U>>(eventType, mode);
		if (callback != null)
		{
			callback(arg1, arg2);
		}
	}
}
