/*
 * Keeps the capped list of notifications behind the HUD's notification window and its unseen-count
 * badge. Two parallel lists, one of types and one of template values, share an index and are
 * always added to, trimmed and loaded together. Every change rebuilds the item prefabs, newest
 * first. The window toggles between a list page and a description page, and reading, opening or
 * going back lowers or clears the unseen count. A static instance set in OnEnable serves Get, and
 * the save code reads both lists through their getters.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class UINotifications : UICore
{
    public GameObject notificationWindow;
    public GameObject notificationPrefab;
    public GameObject notificationItemHolder;
    public GameObject windowNotificationItems;
    public GameObject windowNotificationDesc;
    public Text notificationDescriptionText;
    public Text notificationDescrioptionDesc;
    public Text notificationButtonText;

    public int maxNotifications;
    /// <summary>
    /// Not read anywhere in this class.
    /// </summary>
    public float notificationOnTime; //redundant. Have notifications until they've been opened
    public NormalNotificationHolder notificationHolder;

    public GameObject notificationTitle;
    public GameObject notificationBackButton;
    public GameObject notificationDescHeaderTitle;
    public GameObject notificationDescTitle;

    List<GameObject> m_notificationObjects = new List<GameObject>();
    List<NormalNotificationEnum> m_currentNotifications = new List<NormalNotificationEnum>();
    bool m_notificationWindowOpen;
    int m_currentUnseenNotifications;

    static UINotifications m_instance;
    List<string[]> m_templateFillers;

    NormalNotificationEnum m_lastOpenedNotificationType;
    string[] m_lastOpenedTemplateFillers;

    void OnEnable()
    {
        // OnEnable sets the static instance and clears both lists before the saved notifications
        // are loaded.
        m_instance = this;
        // Both lists are cleared first so that a second enable does not load the saved
        // notifications twice.
        m_currentNotifications = new List<NormalNotificationEnum>();
        m_templateFillers = new List<string[]>();
        UpdateButtonText();
        LoadNotificationsFromSave();
        LoadMenuText();
        Messenger.AddListener("LocaleChanged", LoadMenuText);
    }

    void OnDisable()
    {
        Messenger.RemoveListener("LocaleChanged", LoadMenuText);
    }

    void RefreshNotificationItems()
    {
        // All old items are destroyed before new ones are made, so the rows always match the
        // current lists.
        for (int i = 0; i < m_notificationObjects.Count; i++)
        {
            Destroy(m_notificationObjects[i]);
        }
        m_notificationObjects.Clear();

        int counter = 0;
        // Walking the list backwards puts the newest entry at the top. Row y positions are -25,
        // -75, -125, and so on.
        for (int i = m_currentNotifications.Count - 1; i >= 0; i--)
        {
            GameObject item = Instantiate(notificationPrefab) as GameObject;
            item.transform.SetParent(notificationItemHolder.transform, false);

            item.GetComponent<UINotificationItem>().Init(m_currentNotifications[i], this, m_templateFillers[i]);
            item.GetComponent<RectTransform>().localPosition = new Vector3(0f, (25 + (50 * counter)) * -1);
            m_notificationObjects.Add(item);
            counter++;
        }

        RectTransform rect = notificationItemHolder.GetComponent<RectTransform>();
        // The holder is given 70 units of height per row, so three rows give 210.
        rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 70 * counter);
    }

    NormalNotification GetNotificationFromType(NormalNotificationEnum type)
    {
        // A linear search of the asset that returns the first match, or null after logging an
        // error when the type is not set up.
        foreach (NormalNotification notification in notificationHolder.notifications)
        {
            if (type == notification.notificationType)
            {
                return notification;
            }
        }

        Debug.LogError("Sending a notification message without setting up the asset");
        return null;
    }

    /* ********************************************
     * Public functions
     * ********************************************
     */
    public static UINotifications Get()
    {
        return m_instance;
    }

    public void AddNotification(NormalNotificationEnum notificationType, params string[] templateFillers)
    {
        // The oldest entry makes room before adding, so the list stays at maxNotifications.
        if (m_currentNotifications.Count >= maxNotifications) //Makes the max notifications
        {
            //remove at index 0 on both lists
            m_currentNotifications.RemoveAt(0);
            m_templateFillers.RemoveAt(0);
        }
        NormalNotification notificationData = GetNotificationFromType(notificationType);
        if (notificationData == null)
        {
            return; //Error message already shown
        }

        // Template values are appended at the same index as their type so the two lists stay
        // aligned.
        m_templateFillers.Add(templateFillers);
        m_currentNotifications.Add(notificationType);

        RefreshNotificationItems();

        // Only notifications that arrive while the window is closed count as unseen.
        if (!m_notificationWindowOpen)
        {
            m_currentUnseenNotifications++;
            UpdateButtonText();
        }
    }

    void UpdateButtonText()
    {
        // The badge shows the unseen count capped at maxNotifications. With a cap of 5 and 7
        // unseen it reads "5", and it is hidden at 0.
        if (m_currentUnseenNotifications > 0 && m_currentUnseenNotifications < maxNotifications)
        {
            notificationButtonText.transform.parent.gameObject.SetActive(true);
            notificationButtonText.text = m_currentUnseenNotifications.ToString();
        }
        else if (m_currentUnseenNotifications > 0 && m_currentUnseenNotifications >= maxNotifications)
        {
            notificationButtonText.transform.parent.gameObject.SetActive(true);
            notificationButtonText.text = maxNotifications.ToString();
        }
        else
        {
            notificationButtonText.transform.parent.gameObject.SetActive(false);
        }
    }

    public void OpenNotificationDescription(NormalNotificationEnum notificationType, string[] templateFillers)
    {
        // IndexOf only confirms that the type is present. The text comes from the fillers passed
        // in.
        int listIndex = m_currentNotifications.IndexOf(notificationType);
        // The last opened entry is remembered so that LoadMenuText can re-localise an open
        // description.
        m_lastOpenedNotificationType = notificationType;
        m_lastOpenedTemplateFillers = templateFillers;
        if (listIndex > -1)
        {
            //Open exact description
            try
            {
                var localisation = L10n.GetNotification(notificationType, templateFillers);
                notificationDescriptionText.text = localisation.Key;
                notificationDescrioptionDesc.text = localisation.Value;
            }
            catch (System.FormatException fe)
            {
                Debug.LogError(string.Format("FormatException in UINotificationItem. Notification: {0}\nTrace: {1}", notificationType.ToString(), fe.StackTrace));
            }

            if (m_notificationWindowOpen)
            {
                windowNotificationItems.SetActive(false);
                windowNotificationDesc.SetActive(true);
            }
            else
            {
                // A description opened while the window is closed counts as one notification read.
                if (m_currentUnseenNotifications > 0)
                {
                    m_currentUnseenNotifications--;
                    UpdateButtonText();
                }

                windowNotificationItems.SetActive(false);
                windowNotificationDesc.SetActive(true);
            }
        }
    }

    public void BackButtonFromDesc()
    {
        windowNotificationItems.SetActive(true);
        windowNotificationDesc.SetActive(false);
        // Returning to the list marks everything as seen.
        m_currentUnseenNotifications = 0;
        UpdateButtonText();
    }

    public override void OpenWindow()
    {
        // Outside the GAME context the call is ignored, so the window cannot be toggled while the
        // console is focused.
        if (InputManager.GetCurrentContext() != InputContext.GAME)
        {
            return;
        }
        if (m_notificationWindowOpen)
        {
            notificationWindow.SetActive(false);
            m_notificationWindowOpen = false;
        }
        else
        {
            // Opening always starts on the list page and clears the unseen badge.
            notificationWindow.SetActive(true);
            windowNotificationDesc.SetActive(false);
            windowNotificationItems.SetActive(true);
            m_notificationWindowOpen = true;
            m_currentUnseenNotifications = 0;
            UpdateButtonText();
        }
    }
    //--------------------Saving and loading related---------------------------
    public List<NormalNotificationEnum> GetCurrentNotifications()
    {
        // Returns the live list rather than a copy, so callers see later changes.
        return m_currentNotifications;
    }

    public List<string[]> GetTemplateFillers()
    {
        return m_templateFillers;
    }

    public void LoadNotificationsFromSave()
    {
        if (SaveFile.Exists())
        {
            // Saved entries are appended to the type list, but the fillers list is replaced.
            // OnEnable clears both beforehand, so they line up.
            List<SerializableNotificationData> notifications = SaveFile.Instance.normalNotificationData;

            m_templateFillers = new List<string[]>();
            foreach (SerializableNotificationData data in notifications)
            {
                m_currentNotifications.Add(data.type);
                m_templateFillers.Add(data.templateFillers);
            }

            RefreshNotificationItems();
        }
    }

    void LoadMenuText()
    {
        RefreshNotificationItems(); // remaking items also refreshes the labels.
        // If a description is showing, it is rebuilt so that its text follows the new language.
        if (windowNotificationDesc.activeSelf)
        {
            OpenNotificationDescription(m_lastOpenedNotificationType, m_lastOpenedTemplateFillers);
        }

        notificationTitle.GetComponent<Text>().text = L10n.Get(L10n.LocaleSection.Hud, "NotificationsTitle");
        notificationBackButton.GetComponent<Text>().text = L10n.Get(L10n.LocaleSection.Hud, "BackButton");
        notificationDescHeaderTitle.GetComponent<Text>().text = L10n.Get(L10n.LocaleSection.Hud, "NotificationSubtitle");
        notificationDescTitle.GetComponent<Text>().text = L10n.Get(L10n.LocaleSection.Hud, "DescriptionSubtitle");
    }
}
