/*
 * On enable with a localization ID, shows the image for the current text language on an Image, or
 * else on a SpriteRenderer, and hides the backup text. If that language has no image and a backup
 * text ID is set, it hides the image and shows the translated backup text instead. Nothing updates
 * on later language changes.
 */
using UnityEngine;
using UnityEngine.UI;
using Oxenfree;

public class LocalizedImage : MonoBehaviour {

	public string localizationID = "";
	public string backupTextLocalizationCategory  = "";
	public string backupTextLocalizationId = "";
	public Text backupText;
	public bool allCaps = true;

	void OnEnable()
	{
		var image = GetComponent<Image>();
		var spriteRenderer = GetComponent<SpriteRenderer>();
		if (!string.IsNullOrEmpty(localizationID))
		{
			// With no backup ID the image path is taken even when no entry exists, so Translate
			// alone decides the sprite.
			if (ImageLocalizationReference.main.HasEntry(localizationID, Dialog.textLanguage) || string.IsNullOrEmpty(backupTextLocalizationId))
			{
				var spr = ImageLocalizationReference.main.Translate(localizationID, Dialog.textLanguage);
				if (image != null)
				{
					image.enabled = true;
					image.sprite = spr;
				}
				else if (spriteRenderer != null)
				{
					spriteRenderer.enabled = true;
					spriteRenderer.sprite = spr;
				}

				if (backupText != null)
				{
					backupText.enabled = false;
				}
			}
			else
			{
				if (image != null)
				{
					image.enabled = false;
				}
				else if (spriteRenderer != null)
				{
					spriteRenderer.enabled = false;
				}

				if (backupText != null)
				{
					var txt = LocalizationReference.GetMain(backupTextLocalizationCategory).Translate(backupTextLocalizationId, Dialog.textLanguage);
					backupText.enabled = true;
					backupText.text = txt;
					Subtitle.SetFixedLanguageText(backupText, txt, allCaps, false);
				}
			}

		}
	}
}
