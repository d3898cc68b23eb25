using System.Text;

/// <summary>
/// Upper-cases Greek text the way Greek capitals are written: accents (tonos) are dropped, so
/// "ά" becomes "Α" and "ΐ" becomes "Ϊ". Rich-text tags are left as they are.
/// </summary>
public static class CustomGreekCapsFix
{
    public static string ToUpperGreek(string str)
    {
        if (string.IsNullOrEmpty(str))
            return str;

        StringBuilder sb = new StringBuilder(str.Length);
        bool inTag = false;
        foreach (char c in str)
        {
            if (c == '<')
                inTag = true;

            if (inTag)
                sb.Append(c);
            else if (c != '\u0301')
                sb.Append(DropTonos(char.ToUpperInvariant(c)));

            if (c == '>')
                inTag = false;
        }
        return sb.ToString();
    }

    private static char DropTonos(char c)
    {
        switch (c)
        {
            case '\u0386': return '\u0391'; // Ά
            case '\u0388': return '\u0395'; // Έ
            case '\u0389': return '\u0397'; // Ή
            case '\u038A': return '\u0399'; // Ί
            case '\u038C': return '\u039F'; // Ό
            case '\u038E': return '\u03A5'; // Ύ
            case '\u038F': return '\u03A9'; // Ώ
            case '\u0390': return '\u03AA'; // ΐ
            case '\u03B0': return '\u03AB'; // ΰ
            default: return c;
        }
    }
}
