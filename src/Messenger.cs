/// <summary>
/// Messages without arguments, by name, over the table in MessengerInternal.
/// </summary>
public static class Messenger
{
	public static void AddListener(string eventType, Callback handler)
	{
		MessengerInternal.AddListener(eventType, handler);
	}

	public static void RemoveListener(string eventType, Callback handler)
	{
		MessengerInternal.RemoveListener(eventType, handler);
	}

	/// <summary>
	/// Calls every listener of eventType; with REQUIRE_LISTENER a message nobody listens to throws.
	/// </summary>
	public static void Broadcast(string eventType, MessengerMode mode = MessengerMode.REQUIRE_LISTENER)
	{
		Callback callback = MessengerInternal.GetListeners<Callback>(eventType, mode);
		if (callback != null)
		{
			callback();
		}
	}
}
