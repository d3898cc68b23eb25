/*
 * Keeps a UI Text's font matched to the dialog language. Awake caches the Text, applies the font
 * and subscribes to language changes, and OnDestroy unsubscribes.
 */
using UnityEngine;
using UnityEngine.Events;
using Oxenfree;

public class FontSwapper : MonoBehaviour {
    [SerializeField]
	private FontManager.FontType fontType;

	private UnityEngine.UI.Text textComponent;

	private void Awake() {
		textComponent = GetComponent<UnityEngine.UI.Text>();
		UpdateFont();
        // Removing the handler first keeps a repeated Awake from subscribing it twice.
        Dialog.onLanguageChanged -= UpdateFont;
        Dialog.onLanguageChanged += UpdateFont;
	}

    private void OnDestroy()
    {
        Dialog.onLanguageChanged -= UpdateFont;
	}

	private void UpdateFont() {
		if (textComponent != null) {
            textComponent.font = FontManager.main.GetFontForLanguageAndFontType(Dialog.textLanguage, fontType);
		}
	}
}
