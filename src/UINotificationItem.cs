/*
 * Represents one row in the notification list. Init stores the notification type and its template
 * values and shows the localised title. A formatting failure is logged and leaves the label
 * unchanged. Clicking the row hands the same type and values back to the owning UINotifications to
 * show the full description.
 */
using UnityEngine;
using UnityEngine.UI;

public class UINotificationItem : UICore
{
    public Text notificationText;

    private NormalNotificationEnum m_notificationType;
    private UINotifications m_notificationWindow;
    private string[] m_templateFillers;

    public void Init(NormalNotificationEnum notificationType, UINotifications notifcations, string[] templateFillers)
    {
        m_templateFillers = templateFillers;
        m_notificationType = notificationType;

        try
        {
            // Key holds the localised title, and the window shows Value as the description body.
            notificationText.text = L10n.GetNotification(notificationType, templateFillers).Key;
        }
        catch (System.FormatException fe)
        {
            Debug.LogError(string.Format("FormatException in UINotificationItem. Notification: {0}\nTrace: {1}", notificationType.ToString(), fe.StackTrace));
        }
        m_notificationWindow = notifcations;
    }

    public void ClickNotificationItem()
    {
        m_notificationWindow.OpenNotificationDescription(m_notificationType, m_templateFillers);
    }
}
