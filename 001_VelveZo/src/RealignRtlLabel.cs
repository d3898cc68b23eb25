/*
 * Keeps a UI Text's alignment in step with the dialog language. Arabic and Hebrew get the
 * serialized right-to-left anchor; every other language restores the alignment the label had at
 * Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using Oxenfree;

[RequireComponent(typeof(Text))]
public class RealignRtlLabel : MonoBehaviour
{
    [SerializeField]
    private TextAnchor _rtlAlignment = TextAnchor.MiddleRight;
    private TextAnchor _normalAlignment =  TextAnchor.MiddleCenter;

    private void Awake()
    {
        _normalAlignment = GetComponent<Text>().alignment;
        // The handler is removed in OnDestroy so the static event keeps no reference to a
        // destroyed label. The immediate call applies the current language.
        Dialog.onLanguageChanged += OnLanguageChanged;
        OnLanguageChanged();
    }

    private void OnDestroy()
    {
        Dialog.onLanguageChanged -= OnLanguageChanged;
    }

    private void OnLanguageChanged()
    {
        Text ownText = GetComponent<Text>();
        if (Dialog.textLanguage == SystemLanguage.Arabic ||
            Dialog.textLanguage == SystemLanguage.Hebrew)
        {
            if (ownText.alignment != _rtlAlignment) GetComponent<Text>().alignment = _rtlAlignment;
        }
        else
        {
            if (ownText.alignment != _normalAlignment) GetComponent<Text>().alignment = _normalAlignment;
        }
    }
}
