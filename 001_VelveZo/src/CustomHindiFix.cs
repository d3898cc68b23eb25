using System.Text;

/// <summary>
/// Reorders Devanagari for renderers without Indic shaping: the short-i vowel sign (ि), stored
/// after its consonant cluster, is drawn before it, so it is moved in front of the cluster.
/// </summary>
public static class CustomHindiFix
{
    private const char I_MATRA = '\u093F';
    private const char NUKTA = '\u093C';
    private const char VIRAMA = '\u094D';

    public static string changeHindiGlyph(string str)
    {
        if (string.IsNullOrEmpty(str) || str.IndexOf(I_MATRA) < 0)
            return str;

        StringBuilder sb = new StringBuilder(str);
        for (int i = 1; i < sb.Length; i++)
        {
            if (sb[i] != I_MATRA)
                continue;

            int start = ClusterStart(sb, i - 1);
            if (start < 0)
                continue;

            sb.Remove(i, 1);
            sb.Insert(start, I_MATRA);
        }
        return sb.ToString();
    }

    /// <summary>
    /// Index of the first consonant of the cluster that ends at end (consonants joined by virama,
    /// each with an optional nukta), or -1 when no consonant ends there.
    /// </summary>
    private static int ClusterStart(StringBuilder sb, int end)
    {
        int j = end;
        if (j >= 0 && sb[j] == NUKTA)
            j--;
        if (j < 0 || !IsConsonant(sb[j]))
            return -1;

        while (j >= 2 && sb[j - 1] == VIRAMA)
        {
            int k = j - 2;
            if (sb[k] == NUKTA)
                k--;
            if (k < 0 || !IsConsonant(sb[k]))
                break;
            j = k;
        }
        return j;
    }

    private static bool IsConsonant(char c)
    {
        return (c >= '\u0915' && c <= '\u0939') || (c >= '\u0958' && c <= '\u095F');
    }
}
