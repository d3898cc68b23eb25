/*
 * Falls back to English for any other language, and to Unknown for English.
 */
using UnityEngine;

public static class LanguageFallback
{
	public static SystemLanguage GetFallbackFor(SystemLanguage lang)
	{
		return (lang!=SystemLanguage.English) ? SystemLanguage.English : SystemLanguage.Unknown;
	}
}
