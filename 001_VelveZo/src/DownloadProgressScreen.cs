/*
 * Persistent overlay that shows a header, a message and a percentage. ShowProgressScreen clones
 * the prefab and fills it in. ShowNoInternetErrorMessage swaps the message for a localized error,
 * and the next UpdateProgress swaps it back to other system text. Destroy hides the group and
 * removes the object one second later.
 */
using UnityEngine;
using UnityEngine.UI;
using Oxenfree;

public class DownloadProgressScreen : MonoBehaviour
{
	public Text headerText;

	public Text messageText;

	public Text progressText;

	/// <summary>
	/// Blocks repeated error rewrites and tells UpdateProgress to restore the message.
	/// </summary>
	private bool internetErrorMessageShown;

	private void Awake()
	{
		GetComponent<UIGroup>().Enable(true);
		Object.DontDestroyOnLoad(base.gameObject);
	}

	public void Setup(string header, string message, float progress)
	{
		Subtitle.SetFixedLanguageText(headerText, header);
		Subtitle.SetFixedLanguageText(messageText, message);
		UpdateProgress(progress);
	}

	public void ShowNoInternetErrorMessage()
	{
		if (!internetErrorMessageShown)
		{
			Subtitle.SetFixedLanguageText(messageText, LocalizationReference.GetMain("System").Translate("200007", Dialog.textLanguage));
			internetErrorMessageShown = true;
		}
	}

	public void UpdateProgress(float progress)
	{
		if (internetErrorMessageShown)
		{
			Subtitle.SetFixedLanguageText(messageText, LocalizationReference.GetMain("System").Translate("200004", Dialog.textLanguage));
			internetErrorMessageShown = false;
		}
		// P2 shows a 0–1 fraction with two decimals; for example, 0.4567 becomes 45.67 with the
		// culture's percent sign.
		Subtitle.SetFixedLanguageText(progressText, string.Format("{0:P2}", progress));
	}

	public void Destroy()
	{
		GetComponent<UIGroup>().Enable(false);
		Object.Destroy(base.gameObject, 1f);
	}

	public static DownloadProgressScreen ShowProgressScreen(DownloadProgressScreen screenPrefab, string header, string message, float progress)
	{
		DownloadProgressScreen downloadProgressScreen = Object.Instantiate(screenPrefab);
		downloadProgressScreen.Setup(header, message, progress);
		return downloadProgressScreen;
	}
}
