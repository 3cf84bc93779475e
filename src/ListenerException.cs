using System;

/// <summary>
/// Thrown when a listener is added to or removed from a message with another signature than the
/// message already has.
/// </summary>
public class ListenerException : Exception
{
	public ListenerException(string message) : base(message)
	{
	}
}
