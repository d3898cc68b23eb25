using System.Text;

public static class StringExtensions
{
    /// <summary>
    /// Turns a code name into a label, as the inspector does: "m_", "_" and "k" prefixes go, words
    /// are split at capitals and the first letter is raised, so "fadeTime" gives "Fade Time" and
    /// "characterID" gives "Character ID".
    /// </summary>
    public static string Nicify(this string name) {
        if (string.IsNullOrEmpty(name)) {
            return name;
        }

        if (name.StartsWith("m_")) {
            name = name.Substring(2);
        }
        else if (name.StartsWith("_")) {
            name = name.Substring(1);
        }
        else if (name.Length > 1 && name[0] == 'k' && char.IsUpper(name[1])) {
            name = name.Substring(1);
        }

        StringBuilder nice = new StringBuilder();
        for (int i = 0; i < name.Length; i++) {
            char c = name[i];
            if (i > 0 && char.IsUpper(c)) {
                char prev = name[i - 1];
                bool nextIsLower = i + 1 < name.Length && char.IsLower(name[i + 1]);
                if (char.IsLower(prev) || char.IsDigit(prev) || (char.IsUpper(prev) && nextIsLower)) {
                    nice.Append(' ');
                }
            }
            nice.Append(i == 0 ? char.ToUpper(c) : c);
        }
        return nice.ToString();
    }
}
