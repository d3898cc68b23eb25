using System.Text;

/// <summary>
/// Upper-cases Turkish text by Turkish rules (i to İ, ı to I), leaving rich-text tags as they are.
/// </summary>
public static class CustomTurkishAllCapsFix
{
    public static string FixTurkishAllCaps(string str)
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
            else if (c == 'i')
                sb.Append('\u0130');
            else if (c == '\u0131')
                sb.Append('I');
            else
                sb.Append(char.ToUpperInvariant(c));

            if (c == '>')
                inTag = false;
        }
        return sb.ToString();
    }
}
