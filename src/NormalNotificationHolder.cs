using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The asset listing the notification types UINotifications may show.
/// </summary>
public class NormalNotificationHolder : ScriptableObject
{
	public List<NormalNotification> notifications = new List<NormalNotification>();
}
