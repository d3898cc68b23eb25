/*
 * MessageScreen variant for choosing between a local and a remote file. Local maps to the yes
 * button and remote to no, so the one-second guard and the close-on-true rule apply to both.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReconcileScreen : MessageScreen
{
	public Text localNameText;

	public Text remoteNameText;

	public Text localTimestampText;

	public Text remoteTimestampText;

	public void Setup(string header, string message, string localButtonText, string remoteButtonText, ReturnBoolDelegate onLocal, ReturnBoolDelegate onRemote, string localFileName, string remoteFileName, string localFileTimestamp, string remoteFileTimestamp)
	{
		Setup(header, message, localButtonText, remoteButtonText, onLocal, onRemote);
		Subtitle.SetFixedLanguageText(localNameText, localFileName);
		Subtitle.SetFixedLanguageText(remoteNameText, remoteFileName);
		// The timestamps go straight into the text, not through Subtitle.SetFixedLanguageText.
		localTimestampText.text = localFileTimestamp;
		remoteTimestampText.text = remoteFileTimestamp;
	}

	public void TriggerLocal()
	{
		TriggerYes();
	}

	public void TriggerRemote()
	{
		TriggerNo();
	}
}
