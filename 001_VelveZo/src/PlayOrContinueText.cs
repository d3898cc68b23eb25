/*
 * Picks the main-menu button label each time it is enabled. It uses the new-timeline prompt when
 * no game has started but the ngp_avail setting is on, Continue once a game has started, and Play
 * otherwise. Each label is translated through the Labels table in the dialog language.
 */
using UnityEngine;
using UnityEngine.UI;
using Oxenfree;

[RequireComponent(typeof(Text))]
public class PlayOrContinueText : MonoBehaviour
{
	public string newGameText = "Play";
	public string continueText = "Continue";

	public string continueNGPText = "Continue Timeline?";

	void OnEnable()
	{
		Text text = GetComponent<Text>();

		string newText = "";

		if (!GlobalVariableManager.main.GetFlag("global_gamestarted") && SettingToggle.GetAlwaysUserSpecificSettingStatic("ngp_avail", false))
		{
			newText = LocalizationReference.GetMain("Labels").Translate(continueNGPText, Dialog.textLanguage);
		}
		else
		if (GlobalVariableManager.main.GetFlag("global_gamestarted"))
		{
			newText = LocalizationReference.GetMain("Labels").Translate(continueText, Dialog.textLanguage);
		}
		else
		{
			newText = LocalizationReference.GetMain("Labels").Translate(newGameText, Dialog.textLanguage);
		}

		Subtitle.SetFixedLanguageText(text, newText);
	}
}
