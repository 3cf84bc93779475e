using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A dialog with a title, a message and up to two buttons, opened through GlobalMessageManager.
/// The dialog is this object: opening shows it, either button hides it and then runs that
/// button's callback (which may open the dialog again). A button with empty text is hidden.
/// </summary>
public class UIGloabalMessaging : MonoBehaviour
{
	public Text titleText;
	public Text messageText;

	public GameObject positiveButton;
	public Text positiveButtonText;
	public GameObject negativeButton;
	public Text negativeButtonText;

	private System.Action m_positiveCallback;
	private System.Action m_negativeCallback;

	public void OpenGlobalMessage(string title, string message, string positiveText, string negativeText, System.Action positiveCallback, System.Action negativeCallback)
	{
		titleText.text = title;
		messageText.text = message;

		positiveButtonText.text = positiveText;
		positiveButton.SetActive(!string.IsNullOrEmpty(positiveText));
		negativeButtonText.text = negativeText;
		negativeButton.SetActive(!string.IsNullOrEmpty(negativeText));

		m_positiveCallback = positiveCallback;
		m_negativeCallback = negativeCallback;

		gameObject.SetActive(true);
	}

	/// <summary>
	/// Handler of the positive button.
	/// </summary>
	public void PositiveButton()
	{
		System.Action callback = m_positiveCallback;
		CloseGlobalMessage();
		if (callback != null)
		{
			callback();
		}
	}

	/// <summary>
	/// Handler of the negative button.
	/// </summary>
	public void NegativeButton()
	{
		System.Action callback = m_negativeCallback;
		CloseGlobalMessage();
		if (callback != null)
		{
			callback();
		}
	}

	private void CloseGlobalMessage()
	{
		m_positiveCallback = null;
		m_negativeCallback = null;
		gameObject.SetActive(false);
	}
}
