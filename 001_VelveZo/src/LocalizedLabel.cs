/*
 * Fills a Text from the localization category locCategory, or "Labels" when blank, on enable and
 * on every language change while enabled. Manual mode translates localizationID; auto mode finds
 * the entry whose English text equals the label's original text and uses its translation, falling
 * back to English and logging an error.
 */
using UnityEngine;
using UnityEngine.UI;
using Oxenfree;

public class LocalizedLabel:MonoBehaviour
{

	public string localizationID = "";
	public string locCategory = "";
	public bool allCaps = true;

	private string _origText;
	public bool auto;

	Text _text;
	public bool usesCustomLineBreaks = false;
	bool _usesBestFit;

    public string categoryString
	{
        get
        {
			if (!string.IsNullOrEmpty(locCategory.Trim()))
			{
				return locCategory.Trim();
			}
			return "Labels";
        }
    }

	void OnEnable()
	{
		_text = GetComponent<Text>();

		_usesBestFit = _text.resizeTextForBestFit;

		// Captured only the first time, so later re-enables still look up by the original English
		// text rather than a translation already written into the label.
		if(_origText == null)
		{
			_origText = _text.text;
		}

		Dialog.onLanguageChanged += UpdateText;

		UpdateText();
	}
	void OnDisable()
	{
		Dialog.onLanguageChanged -= UpdateText;
	}

	void UpdateText()
	{
		if (!auto)
		{
			if (!string.IsNullOrEmpty(localizationID))
			{
				// Literal backslash-n sequences in the table become real line breaks.
				var newString = LocalizationReference.GetMain(categoryString).Translate(localizationID, Dialog.textLanguage).Replace("\\n", "\n");
				// A result equal to the ID itself leaves the text untouched.
				if(newString != localizationID)
				{
					Subtitle.SetFixedLanguageText(_text, newString, allCaps, usesCustomLineBreaks);
					// Best fit is switched off for negative line spacing, otherwise restored to
					// the value read in OnEnable.
					if(_text.lineSpacing < 0f)
					{
						_text.resizeTextForBestFit = false;
					}
					else
					{
						_text.resizeTextForBestFit = _usesBestFit;
					}
				}
			}
		}
		else
		{
			var category = categoryString;
			var loc = LocalizationReference.GetMain(category).FindLocalizationWithText(SystemLanguage.English, _origText);
			if (loc != null)
			{
				string newString = loc[SystemLanguage.English];
				if (loc.HasLanguage(Dialog.textLanguage))
				{
					newString = loc[Dialog.textLanguage].Replace("\\n", "\n");
				}
				else
				{
					Debug.LogError("Couldn't Find '" + _origText + "' in '" + category + "' for language '" + Dialog.textLanguage.ToString() + "'!");
					newString = loc[SystemLanguage.English].Replace("\\n", "\n");
				}

				if(newString != localizationID)
				{
					Subtitle.SetFixedLanguageText(_text, newString, allCaps, usesCustomLineBreaks);
				}
			}
			else
			{
				Debug.LogError("Couldn't Find '" + _origText + "' in '" + category + "'!");
			}
		}
	}
}
