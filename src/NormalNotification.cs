/// <summary>
/// One notification type set up in the NormalNotificationHolder asset; its text comes from L10n.
/// </summary>
[System.Serializable]
public class NormalNotification
{
	public NormalNotificationEnum notificationType;
}
