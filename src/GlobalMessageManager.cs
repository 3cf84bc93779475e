/*
 * Routes dialog requests to one of two messaging UIs, one for in-game and one for out-of-game
 * screens, through a static instance. The instance is whichever component was enabled last, so Get
 * returns null until one has been enabled. Callbacks are optional and passed straight through to
 * the UI.
 */
using UnityEngine;
using UnityEngine.UI;

public class GlobalMessageManager : MonoBehaviour
{

	public UIGloabalMessaging m_inGameGlobalMessagingUI;
    public UIGloabalMessaging m_outGameGlobalMessagingUI;

	static GlobalMessageManager m_instance;

	void OnEnable()
	{
		// Overwritten on each enable and not cleared anywhere in this class, so Get can keep
		// returning a component that has since been disabled.
		m_instance = this;
	}

	public static GlobalMessageManager Get()
	{
		return m_instance;
	}

	public void SendInGameGlobalMessage(string title, string message, string positiveButtonText, string negativeButtonText, System.Action positiveCallback = null, System.Action negativeCallback = null)
	{
		m_inGameGlobalMessagingUI.OpenGlobalMessage (title, message, positiveButtonText, negativeButtonText, positiveCallback, negativeCallback);
	}

    public void SendOutGameGlobalMessage(string title, string message, string positiveButtonText, string negativeButtonText, System.Action positiveCallback = null, System.Action negativeCallback = null)
    {
        m_outGameGlobalMessagingUI.OpenGlobalMessage(title, message, positiveButtonText, negativeButtonText, positiveCallback, negativeCallback);
    }

    public Text OutGameGlobalMessageText
    {
        get
        {
            return m_outGameGlobalMessagingUI.messageText;
        }
    }

    public Rect OutGameGlobalMessageRect
    {
        get
        {
            // The size comes from the text's parent panel, not the text itself, and the rect is in
            // that panel's local space.
            GameObject g = m_outGameGlobalMessagingUI.messageText.gameObject.transform.parent.gameObject;
            return g.GetComponent<RectTransform>().rect;
        }
    }
}
