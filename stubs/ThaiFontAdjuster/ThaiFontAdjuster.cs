// Stand-in for ThaiFontAdjuster: moves Thai marks to their Private Use Area glyphs (U+F700..U+F71A) where they would collide.
using System.Text;

public static class ThaiFontAdjuster
{
    // Upper vowels/marks: ั ิ ี ึ ื ็ ํ and their left-shifted forms (under a tall consonant's ascender).
    const string Upper = "\u0E31\u0E34\u0E35\u0E36\u0E37\u0E47\u0E4D";
    const string UpperLeft = "\uF710\uF701\uF702\uF703\uF704\uF712\uF711";
    // Tone marks ่ ้ ๊ ๋ ์: low (no upper vowel), low-left (tall consonant, no upper vowel), left (tall consonant, above a vowel).
    const string Tone = "\u0E48\u0E49\u0E4A\u0E4B\u0E4C";
    const string ToneLow = "\uF70A\uF70B\uF70C\uF70D\uF70E";
    const string ToneLowLeft = "\uF705\uF706\uF707\uF708\uF709";
    const string ToneLeft = "\uF713\uF714\uF715\uF716\uF717";
    // Lower vowels ุ ู ฺ and their lowered forms (under a descender).
    const string Lower = "\u0E38\u0E39\u0E3A";
    const string LowerLow = "\uF718\uF719\uF71A";

    static bool IsTall(char c) => c == '\u0E1B' || c == '\u0E1D' || c == '\u0E1F' || c == '\u0E2C';      // ป ฝ ฟ ฬ
    static bool IsDescender(char c) => c == '\u0E0E' || c == '\u0E0F';                                 // ฎ ฏ
    static bool IsMark(char c) => Upper.IndexOf(c) >= 0 || Tone.IndexOf(c) >= 0 || Lower.IndexOf(c) >= 0;

    public static string Adjust(string s)
    {
        if (string.IsNullOrEmpty(s)) return s;
        var sb = new StringBuilder(s.Length);
        int baseAt = -1;          // index in sb of the consonant carrying the current marks
        bool upperSeen = false;   // an upper vowel already sits above that consonant
        for (int i = 0; i < s.Length; i++)
        {
            char c = s[i];
            char b = baseAt >= 0 ? sb[baseAt] : '\0';
            int k;
            if (!IsMark(c))
            {
                baseAt = sb.Length; upperSeen = false;
                sb.Append(c);
            }
            else if ((k = Upper.IndexOf(c)) >= 0)
            {
                sb.Append(IsTall(b) ? UpperLeft[k] : c);
                upperSeen = true;
            }
            else if ((k = Tone.IndexOf(c)) >= 0)
            {
                // Before sara am (ำ), whose nikhahit takes the low upper place, the tone stays high.
                bool high = upperSeen || (i + 1 < s.Length && s[i + 1] == '\u0E33');
                if (IsTall(b)) sb.Append(high ? ToneLeft[k] : ToneLowLeft[k]);
                else sb.Append(high ? c : ToneLow[k]);
            }
            else
            {
                k = Lower.IndexOf(c);
                if (IsDescender(b)) sb.Append(LowerLow[k]);
                else
                {
                    // ฐ and ญ lose their descender instead, so the vowel keeps its place.
                    if (b == '\u0E10') sb[baseAt] = '\uF700';
                    else if (b == '\u0E0D') sb[baseAt] = '\uF70F';
                    sb.Append(c);
                }
            }
        }
        return sb.ToString();
    }
}
