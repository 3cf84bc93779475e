using System;

/// <summary>
/// Thrown when a message is broadcast that nobody listens to (MessengerMode.REQUIRE_LISTENER) or
/// with another signature than its listeners.
/// </summary>
public class BroadcastException : Exception
{
	public BroadcastException(string message) : base(message)
	{
	}
}
