/// <summary>
/// Messages with one argument, by name, over the table in MessengerInternal.
/// </summary>
public static class Messenger<T>
{
	public static void AddListener(string eventType, Callback<T> handler)
	{
		MessengerInternal.AddListener(eventType, handler);
	}

	public static void RemoveListener(string eventType, Callback<T> handler)
	{
		MessengerInternal.RemoveListener(eventType, handler);
	}

	/// <summary>
	/// Calls every listener of eventType; with REQUIRE_LISTENER a message nobody listens to throws.
	/// </summary>
	public static void Broadcast(string eventType, T arg1, MessengerMode mode = MessengerMode.REQUIRE_LISTENER)
	{
		Callback<T> callback = MessengerInternal.GetListeners<Callback<T>>(eventType, mode);
		if (callback != null)
		{
			callback(arg1);
		}
	}
}
