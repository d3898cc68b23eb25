using UnityEngine;
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using ArabicSupport;

namespace ArabicSupport
{
public class HebrewFixer {
    /// <summary>
    /// Reverses word order for right-to-left display and flips the letters of Hebrew words only.
    /// Runs of other words keep their own left-to-right order. Empty input returns an empty string.
    /// </summary>
    public static string ReverseOnlyHebrew(string str) {
        List<string> reverse = new List<string>();
        if (str != null && str != "") {

            // reverse hebrew sentence.
            // keeps letter combinations intact, and numbers

            string[] subs = Regex.Split(str, "( )|([א-ת]+)");

            str = "";

            // Walking the pieces from last to first is what reverses the word order.
            for (int i = subs.Length - 1; i >= 0; i--) {

                if (subs[i] == " ") // if space
                {
                    // if we have a heb word stored, we don't add spaces, as it will be added inside the next for loop after the heb word is written
                    if (reverse.Count == 0) {
                        str += " ";
                    }
                }
                else if (subs[i] != "") // if is not space, or not null
                {
                    // check if num
                    int tryint;
                    // The number is written back from its parsed value, so "007" comes out as "7".
                    // Values outside int range fail the parse and take the word path.
                    if (int.TryParse(subs[i], out tryint)) {
                        str += Convert.ToInt32(subs[i]);
                    }
                    else // not num, could be hebrew string
                    {
                        // when you use regex to split with ( )  and only has space, it will add ""[empty] after the space, so we removed all spaces to check if "". Otherwise if "" we skip the proccesing of the current string
                        subs[i] = subs[i].Trim(' ');
                        if (!string.IsNullOrEmpty(subs[i])) {
                            // is hebrew string
                            string fliped = subs[i].Trim(' ');

                            // check if string is actually hebrew
                            bool isHeb = false; // default false
                            for (int c = 0; c < fliped.Length; c++) {
                                if ((int)fliped[c] >= 0x05D0 && (int)fliped[c] <= 0x05EA) // if in hebrew characters range
                                {
                                    isHeb = true;

                                    // flip hebrew word and end check of this string
                                    fliped = Reverse(fliped);
                                    break;
                                }
                            }

                            if (isHeb) {
                                // if we have a heb word stored, we add it AFTER the last added heb word to revese the array, and it will be output correctly
                                if (reverse.Count > 0) {
                                    // Stored words were collected backwards, so emitting from the
                                    // end restores their original order. The space after each
                                    // stands in for the spaces skipped above.
                                    for (int r = reverse.Count - 1; r >= 0; r--) {
                                        str += reverse[r];
                                        str += " ";
                                    }

                                    // clear reversing array
                                    reverse.Clear();
                                }

                                // add current heb word to string
                                str += fliped;
                            }
                            else {
                                // not Hebrew word, switch to letter reverse mode - add item to revese our the array we use to revese letters when we encounter heb letters.
                                reverse.Add(fliped);
                            }
                        }
                    }
                }
            }
        }
        // if we have stored heb letters for reverse, we add them to the string here
        if (reverse.Count > 0) {
            // Same flush for non-Hebrew words left over at the start of the input.
            for (int r = reverse.Count - 1; r >= 0; r--) {
                str += reverse[r];
                str += " ";
            }

            // clear reversing array
            reverse.Clear();
        }


        // break down \n and flip the screen while maintaining line order
        string[] subsSTRBreakLines = str.Split(new string[] { "\n", "\r", @"\n" }, System.StringSplitOptions.None);
        // Lines are emitted in reverse order, blank ones dropped, joined with "\n\r"; the split
        // also breaks on a literal backslash-n. E.g. "a\nb" becomes "b\n\ra".
        string returnStringR = "";
        for (int r = (subsSTRBreakLines.Length - 1); r >= 0; r--) {
            if (!string.IsNullOrWhiteSpace(subsSTRBreakLines[r])) {
                if (r == 0) {
                    returnStringR += subsSTRBreakLines[r];
                }
                else {
                    returnStringR += subsSTRBreakLines[r] + "\n\r";
                }
            }
        }

        return returnStringR;
    }


    /// <summary>
    /// Reverses all characters, then restores reading order to the first digit run, but only if it
    /// comes before any other character except '.' and ','. E.g. "abc 12.5" becomes "5.21 cba",
    /// then "12.5 cba".
    /// </summary>
    public static string Reverse(string str) {
        char[] charArray = str.ToCharArray();
        Array.Reverse(charArray);

        int numberFirstPosition = -1;
        int numberLastPosition = -1;

        for (int charPosition = 0; charPosition < charArray.Length; charPosition++) {
            char c = charArray[charPosition];
            if (c >= '0' && c <= '9') {
                if (numberFirstPosition < 0) {
                    numberFirstPosition = charPosition;
                }
            }
            else if (c != '.' && c != ',') {
                if (numberLastPosition < 0) {
                    numberLastPosition = charPosition;
                }
            }

            // Fix for RTL brackets
            if (c == '[') {
                charArray[charPosition] = ']';
            }
            else if (c == ']') {
                charArray[charPosition] = '[';
            }
        }

        if (numberFirstPosition >= 0) // we have at least one number
        {
            // On finding a number, last and first were flipped. This flips them back
            if (numberLastPosition < 0) // only one number
            {
                // The digits run to the end of the text, so the span ends at its length.
                numberLastPosition = charArray.Length;
            }

            // Don't include the trailing punctuation marks in the numbers
            while (numberLastPosition > numberFirstPosition && (charArray[numberLastPosition - 1] == '.'
               || charArray[numberLastPosition - 1] == ','))
            {
                numberLastPosition--;
            }

            // Fix for floating point numbers like "12.508"
            if (numberLastPosition - numberFirstPosition > 1) {
                Array.Reverse(charArray, numberFirstPosition, numberLastPosition
                   - numberFirstPosition);
            }
        }

        return new string(charArray);
    }
    /// <summary>
    /// Mirrors bracket pairs so they face the right way once the text is reversed.
    /// </summary>
    public static char CorrectForRTL(char input) {
        switch (input) {
            case '[':
                return ']';
            case ']':
                return '[';
            case '(':
                return ')';
            case ')':
                return '(';
            case '{':
                return '}';
            case '}':
                return '{';
            default:
                return input;
        }
    }
    // Attempt to get better performance when generating the reversed string.  Speicif case fixes performance issues with older method
    public static string ReverseHebrewV2(string input, bool reverseLineOrder = true) {
        bool trailingPunc = true;
        char[] stringCharArray = input.ToCharArray();
        char[] stringCharArrayClone = new char[stringCharArray.Length];
        int outputSpot = stringCharArray.Length - 1; // Where to add to reverse array
        int hospotOutputSpot = outputSpot; // keeps track of the next hospot left off on;
        try {
            for (int i = 0; i < stringCharArray.Length; i++)
            {
                char charToTest = stringCharArray[i];
                if (IsHebrewCharacter(charToTest) || (trailingPunc && (IsPunctuation(charToTest) || IsWhitespace(charToTest))))
                {
                    // Add hebrew character or leading punctuation
                    stringCharArrayClone[outputSpot] = CorrectForRTL(charToTest);
                    outputSpot--;
                }
                else
                {
                    // Add letter inline or punctuation
                    if (trailingPunc)
                    {
                        // Last hebrew character found at charTestLocation
                        trailingPunc = false;
                        // The slot starts where the run's last word character lands once mirrored.
                        // In "שלום abc" that character is at index 7, so the slot starts at 8 - 8
                        // = 0 and outputSpot becomes -1.
                        hospotOutputSpot = stringCharArray.Length - (FindLastNonHebrewCharacter(stringCharArray, i) + 1);
                        outputSpot = hospotOutputSpot - 1;
                    }
                    stringCharArrayClone[hospotOutputSpot] = charToTest;
                    hospotOutputSpot++;

                    // Next case spot are where both letter and punctuation found
                    if (stringCharArray.Length - outputSpot == i + 2) // one backwards + extra
                    {
                        trailingPunc = true;
                    }
                }
            }
        }
        catch (Exception) {
            // Any exception returns the characters in their original order.
            stringCharArrayClone = stringCharArray;
        }

        string returnString = new string(stringCharArrayClone);
        // Same line reversal as ReverseOnlyHebrew: blank lines dropped, lines joined with "\n\r".
        if (reverseLineOrder)
        {
            // Flips lines when <br> tags are used.
            string[] subsSTRBreakLines = returnString.Split(new string[] { "\n", "\r", @"\n" }, System.StringSplitOptions.None);
            string returnStringR = "";
            for (int r = (subsSTRBreakLines.Length - 1); r >= 0; r--)
            {
                if (!string.IsNullOrWhiteSpace(subsSTRBreakLines[r]))
                {
                    if (r == 0)
                    {
                        returnStringR += subsSTRBreakLines[r];
                    }
                    else
                    {
                        returnStringR += subsSTRBreakLines[r] + "\n\r";
                    }
                }
            }

            return returnStringR;
        }
        return returnString;
    }

    // HELPER FUNCTIONS FOR REVERSE HEBREW

    public static bool IsHebrewCharacter(char character) {
        // Letters alef to tav only; vowel points and other marks in the Hebrew block are not
        // counted.
        int charCode = (int)character;
        return (charCode >= 0x05D0 && charCode <= 0x05EA);
    }
    public static bool IsPunctuation(char character)
    {
        return character == '.' || character == '"' || character == ',' || character == ':' || character == ']' || character == '[' || character == '(' || character ==  ')' || character ==  '-' || character == '—' || character == '!' || character == '?' || character == '\'' || character == '…' || character == '*';
    }
    public static bool IsWhitespace(char character)
    {
        return character == ' ' || character == '\n' || character == '\r'  || character == '\t';
    }

    /// Returns the index for the last non punctuation or number after a continuous section of punctuation/numbers ending at the end of the stringCharArray
    /// @param start The spot to start checking from. Use the last spot of hebrew to eliminate extra processors
    /// @return outputSpot - The index of the last valid word character, or the last index of the array if none found.
    public static int FindLastNonHebrewCharacter(char[] charArray, int start) {
        for (int i = start; i < charArray.Length; i++) {
            char charToTest = charArray[i];
            if (IsHebrewCharacter(charToTest) || (i == (charArray.Length - 1))) {
                for (int raisedPunctionLoc = i; raisedPunctionLoc >= 0; raisedPunctionLoc--) {
                    charToTest = charArray[raisedPunctionLoc];
                    if (!IsWhitespace(charToTest) && !IsPunctuation(charToTest) && !IsHebrewCharacter(charToTest))
                    {
                        // Hebrew or number found
                        return raisedPunctionLoc;
                    }
                }
            }
        }
        return charArray.Length - 1;
    }
}
}
