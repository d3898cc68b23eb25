/*
 * Returns a font asset for a language and style. Japanese, Simplified Chinese and Traditional
 * Chinese each have their own pair of fonts, and every other language uses the default set of
 * three. The static main accessor hands its cached field to the base class helper getMain and
 * stores the result back.
 */
using UnityEngine;

public class FontManager : SingletonAsset
{
	public enum FontType
	{
		LemonYellowSun = 1,
		ZalrilixSans = 2,
		Quicksand = 3
	}
	
	private static FontManager _main;
	public static FontManager main
	{
		get
		{
			_main = getMain<FontManager>(ref _main);
			return _main;
		}
	}
	
	public Font defaultYellowSunZalrilixFont;
	public Font defaultZalrilixSansFont;
	public Font defaultQuicksandFont;

	public Font japaneseYellowSunZalrilixFont;
	public Font japaneseZalrilixSansFont;
	public Font simplifiedChineseYellowSunZalrilixFont;
	public Font simplifiedChineseZalrilixSansFont;
	public Font traditionalChineseYellowSunZalrilixFont;
	public Font traditionalChineseZalrilixSansFont;
	
	public Font GetFontForLanguageAndFontType(SystemLanguage language, FontType fontType)
	{
		// In the three CJK cases only LemonYellowSun gets its own font, so Quicksand and
		// ZalrilixSans both return the Sans font. Only the default case can return the Quicksand
		// font. Any FontType other than LemonYellowSun or Quicksand falls through to ZalrilixSans.
		switch(language)
		{
			case SystemLanguage.Japanese:
				if(fontType == FontType.LemonYellowSun)
				{
					return japaneseYellowSunZalrilixFont;
				}
				else
				{
					return japaneseZalrilixSansFont;
				}
				
			case SystemLanguage.ChineseSimplified:
				if(fontType == FontType.LemonYellowSun)
				{
					return simplifiedChineseYellowSunZalrilixFont;
				}
				else
				{
					return simplifiedChineseZalrilixSansFont;
				}
				
			case SystemLanguage.ChineseTraditional:
				if(fontType == FontType.LemonYellowSun)
				{
					return traditionalChineseYellowSunZalrilixFont;
				}
				else
				{
					return traditionalChineseZalrilixSansFont;
				}
				
			default:
				if(fontType == FontType.LemonYellowSun)
				{
					return defaultYellowSunZalrilixFont;
				}
				else if(fontType == FontType.Quicksand)
				{
					return defaultQuicksandFont;
				}
				else
				{
					return defaultZalrilixSansFont;
				}
		}
	}
}
