/*
 * Prepares strings for display by passing each line to ArabicFixerTool.FixLine, after copying the
 * chosen options into that tool's static fields. Because those fields are static, options persist
 * between calls. combineTashkeel is only changed by the four-argument overload, so any later call
 * through another overload reuses the last value set. Multi-line input is split on the platform
 * newline, each line is fixed separately, and the results are rejoined in their original order.
 */
using UnityEngine;

using ArabicSupport;

namespace ArabicSupport
{
public class ArabicFixer
{
    public static string Fix(string str)
    {
        return Fix(str, true, false);
    }

    /// <summary>
    /// With rtl false, a word whose middle character is lowercase after ToLower is kept as is. The
    /// Arabic words before it are fixed as one group. Consecutive spaces give an empty word, which
    /// joins that group as a space.
    /// </summary>
    public static string Fix(string str, bool rtl)
    {
        if (rtl)
            return Fix(str);

        string[] s = str.Split(' ');
        string newString = "";
        string temp = "";

        foreach (string ss in s)
        {
            // Arabic letters and digits are not lowercase characters, so they go to the else
            // branch. For "سلام hello" the Arabic word collects in temp, and the output is
            // Fix("سلام ") + "hello ".
            if (ss.Length > 0 && char.IsLower(ss.ToLower()[ss.Length / 2]))
            {
                newString += Fix(temp) + ss + " ";
                temp = "";
            }
            else
                temp += ss + " ";
        }

        if (temp != "")
            newString += Fix(temp);

        return newString;
    }

    public static string Fix(string str, bool showTashkeel, bool useHinduNumbers)
    {
        ArabicFixerTool.showTashkeel = showTashkeel;
        ArabicFixerTool.useHinduNumbers = useHinduNumbers;

        // Bare "\n" breaks become the platform newline, so the split below, which looks only for
        // Environment.NewLine, catches them.
        if (str.Contains("\n"))
            str = str.Replace("\n", System.Environment.NewLine);

        if (str.Contains(System.Environment.NewLine))
        {
            string[] delimiter = { System.Environment.NewLine };
            string[] Lines = str.Split(delimiter, System.StringSplitOptions.None);
            if (Lines.Length <= 0)
                return ArabicFixerTool.FixLine(str);
            else if (Lines.Length == 1)
                return ArabicFixerTool.FixLine(str);

            string output = ArabicFixerTool.FixLine(Lines[0]);
            int lineNumber = 1;
            if (Lines.Length > 1)
            {
                while (lineNumber < Lines.Length)
                {
                    // Empty lines from consecutive breaks still pass through FixLine and are kept,
                    // so the output has as many lines as the input.
                    output = output + System.Environment.NewLine + ArabicFixerTool.FixLine(Lines[lineNumber]);
                    lineNumber++;
                }
            }

            return output;
        }
        else
            return ArabicFixerTool.FixLine(str);
    }

    public static string Fix(string str, bool showTashkeel, bool combineTashkeel, bool useHinduNumbers)
    {
        ArabicFixerTool.combineTashkeel = combineTashkeel;
        return Fix(str, showTashkeel, useHinduNumbers);
    }
}
}
