/*
 * Persistent two-button dialog. The static Show methods clone a prefab and call Setup, which fills
 * in the texts and stores one callback per button. A press within one second of Awake is ignored.
 * Otherwise the button's callback runs, and the screen closes unless the callback returns false.
 * Closing disables the UIGroup and destroys the object a second later.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MessageScreen : MonoBehaviour
{
	public Text headerText;

	public Text messageText;

	public Text yesText;

	public Text noText;

	private ReturnBoolDelegate _onNo;

	private ReturnBoolDelegate _onYes;

	private float _startTime;

	private EventSystem _old;

	private void Awake()
	{
		GetComponent<UIGroup>().Enable(true);
		// Real time ignores Time.timeScale, so the one-second guard also works while the game is
		// paused.
		_startTime = Time.realtimeSinceStartup;
		Object.DontDestroyOnLoad(base.gameObject);
	}

	public void Setup(string header, string message, string yes, string no, ReturnBoolDelegate onYes, ReturnBoolDelegate onNo)
	{
		Subtitle.SetFixedLanguageText(headerText, header);
		Subtitle.SetFixedLanguageText(messageText, message);
		Subtitle.SetFixedLanguageText(yesText, yes);
		// noText is optional; when it is unassigned, the no label is skipped.
		if (noText != null)
		{
			Subtitle.SetFixedLanguageText(noText, no);
		}
		_onNo = onNo;
		_onYes = onYes;
	}

	public void TriggerYes()
	{
		if (Time.realtimeSinceStartup - _startTime < 1f)
		{
			return;
		}
		bool shouldClose = true;
		if (_onYes != null)
		{
			// A null callback closes the screen; a callback can return false to keep it open.
			shouldClose = _onYes();
		}
		if (shouldClose)
		{
			Destroy();
		}
	}

	public void TriggerNo()
	{
		if (Time.realtimeSinceStartup - _startTime < 1f)
		{
			return;
		}
		bool shouldClose = true;
		if (_onNo != null)
		{
			shouldClose = _onNo();
		}
		if (shouldClose)
		{
			Destroy();
		}
	}

	public void Destroy()
	{
		GetComponent<UIGroup>().Enable(false);
		Object.Destroy(base.gameObject, 1f);
	}

	public static MessageScreen ShowOKScreen(MessageScreen screenPrefab, string header, string message, string ok, ReturnBoolDelegate onOK)
	{
		MessageScreen messageScreen = Object.Instantiate(screenPrefab);
		// onOK is passed for both buttons, so either press runs the same callback.
		messageScreen.Setup(header, message, ok, "", onOK, onOK);
		return messageScreen;
	}

	public static MessageScreen ShowYesNoScreen(MessageScreen screenPrefab, string header, string message, string yes, string no, ReturnBoolDelegate onYes, ReturnBoolDelegate onNo)
	{
		MessageScreen messageScreen = Object.Instantiate(screenPrefab);
		messageScreen.Setup(header, message, yes, no, onYes, onNo);
		return messageScreen;
	}

	public static ReconcileScreen ShowReconcileScreen(ReconcileScreen screenPrefab, string header, string message, string yes, string no, ReturnBoolDelegate onYes, ReturnBoolDelegate onNo, string localFileName, string remoteFileName, string localFileTimestamp, string remoteFileTimestamp)
	{
		ReconcileScreen reconcileScreen = Object.Instantiate(screenPrefab);
		reconcileScreen.Setup(header, message, yes, no, onYes, onNo, localFileName, remoteFileName, localFileTimestamp, remoteFileTimestamp);
		return reconcileScreen;
	}
}
