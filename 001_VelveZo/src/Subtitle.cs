using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Oxenfree;

/// <summary>
/// Draws subtitles for <see cref="Speaker"/>. Be sure subtitles are turned on.
/// </summary>
public class Subtitle : MonoBehaviour
{
    string splitTag = "<br>";

	bool _isIgnoringTimeScale;
	public Text text;
	public Text characterText;
	public RectTransform rootTransform;
	float Top { get { return rootTransform.anchoredPosition.y + text.preferredHeight + 24; } }
	const float BOTTOM_HEIGHT = 52;

	Canvas _canvas;
    public LayoutElement sizeAdjuster;

    const string NEW_LINE_PATTERN = "\n";
    const string LINE_BREAK_REGEX = "<br>";
    private string[] _currentSeparateLines = new string[]{""};
    private float _currentSubDuration = 5;
    private float _timeStarted;
    private int _currentSublineIndex;

	void Awake()
	{
		// The subtitle is parked far off screen until Show places it.
		transform.position = new Vector3(10000, 10000, 10000);
		if (rootTransform == null)
		{
			rootTransform = text.GetComponent<RectTransform>();
		}
		_canvas = GetComponent<Canvas>();
	}

	/// <summary>
	/// Shared list of visible subtitles in the order they were shown; each one stacks above the one
	/// before it.
	/// </summary>
	static List<Subtitle> _subList = new List<Subtitle>();

	float EvaluateHeight()
	{
		if (_isIgnoringTimeScale)
		{
			// Subtitles shown while paused always sit at the bottom and are left out of the stack.
			return BOTTOM_HEIGHT;
		}
		Subtitle topSub = null;
		int thisIndex = _subList.IndexOf(this);
		if (thisIndex > 0)
			topSub = _subList[thisIndex - 1];

		if (topSub != null)
		{
			// Stacks 4 units above the top edge of the previous subtitle.
			return topSub.Top + 4;
		}
		else
			return BOTTOM_HEIGHT;
	}

	/// <summary>
	/// Shows a subtitle.
	/// </summary>
	/// <param name="dialogueLine">The text.</param>
	/// <param name="characterName">Name of the character the text will be colored to reflect.</param>
	/// <param name="duration">Duration to show the subtitle for.</param>
	/// <param name="showWhilePaused">If true, will show even while the engine is paused.</param>
	/// <param name="color">Color to use for bullet points in a multi-line text, and to color the character name.</param>
	public void Show(string dialogueLine, string characterName, float duration, bool showWhilePaused, Color color)
	{
		CleanList();

		_currentSubDuration = duration;
		_isIgnoringTimeScale = showWhilePaused;
		_timeStarted = showWhilePaused ? Time.unscaledTime : Time.time;

		// Set the default "\n" from the XLS into one of newline markers that Unity-speak.
		string workingLine = dialogueLine.Replace(NEW_LINE_PATTERN, Environment.NewLine);
		var subLines = ProcessLineIntoSublines(workingLine);

		int curTotalCharSize = 0;
		string substitution = characterName;
		characterText.color = color;
		// A colon is added unless one is already there; a name from Speaker.GetCharacterString
		// already has one.
		if (!substitution.Contains(":"))
		{
			if (Dialog.textLanguage == SystemLanguage.French)
			{
				substitution += " :";
			}
			else
			{
				substitution += ":";
			}
		}
		characterText.text = substitution;
		for (int i= 0; i<subLines.Length; i++)
		{
			curTotalCharSize += subLines[i].Length;
			subLines[i] = AddNewLineCharacters(subLines[i]);
		}
		// Each part is wrapped by itself; Update then steps through the parts as time passes.
		_currentSeparateLines = subLines;

		string textToShow;
		if(_currentSeparateLines.Length > 0){
			textToShow = _currentSeparateLines[0];
		}else{
			textToShow = workingLine;
		}

		SetFixedLanguageText(text, textToShow, false,
			Dialog.textLanguage==SystemLanguage.Arabic 
				|| Dialog.textLanguage==SystemLanguage.Hebrew);

		// The subtitle must be in the list before EvaluateHeight runs, or it would always go to
		// the bottom.
		_subList.Add(this);

		if(GetComponent<Canvas>().renderMode == RenderMode.ScreenSpaceOverlay){
			transform.position = Vector3.zero;
		}

		if (_subList.Count > 0)
		{
			rootTransform.anchoredPosition = new Vector2(0, EvaluateHeight());
		}

		// The name and the text swap sides for right-to-left languages.
		rootTransform.GetComponent<HorizontalLayoutGroup>().reverseArrangement = 
			Dialog.textLanguage==SystemLanguage.Arabic 
			|| Dialog.textLanguage==SystemLanguage.Hebrew;

		LayoutRebuilder.ForceRebuildLayoutImmediate(rootTransform);
	}

    // Adds in newline characters to a given line of text depending on how many characters there are in it.
    private string AddNewLineCharacters(string line)
    {
		// Are we manually setting new lines in our localization?
		if (line.Contains(NEW_LINE_PATTERN) || line.Contains(Environment.NewLine))
		{
			// No need to add them if we already set newlines in a spreadsheet - do nothing.
			return line;
		}
        int charLimitPerLine = Dialog.GetLanguageSubtitleCharacterLimit();
        // Wrapping is capped at two lines, so at most one break is added.
        int numberOfLines = 
			line.Length > charLimitPerLine 
				? 2 // Since we're using this for dialogue, capping to a max of two lines to prevent screen overflow issues.
				: 1;

		if (numberOfLines>1)
		{
			// Each half is aimed at about half the length, e.g. 90 characters with a limit of 40
			// gives a target of 45.
			int maxPossibleNewLength = line.Length / numberOfLines;
			if (maxPossibleNewLength > charLimitPerLine)
			{
				charLimitPerLine = maxPossibleNewLength;
			}
			int lastSpacePosition = 0;

			// whitespace and punctuation characters count as half a character towards the line size
			float lineSize = 0;

			int lineBreaksUsed = 0;

			for (int i = 0; i < line.Length; i++)
			{
				// Whitespace and punctuation count as half a character, so lines full of
				// punctuation can hold more characters.
				if (char.IsWhiteSpace(line[i]) || char.IsPunctuation(line[i]))
				{
					lineSize += 0.5f;
				}
				else
				{
					lineSize += 1;
				}

				if (lineSize >= charLimitPerLine)
				{
					// A break is made only at a space seen earlier on this line; with no such
					// space the line runs past the limit.
					if (i - lastSpacePosition < charLimitPerLine && lastSpacePosition > 0)
					{
						// Remove whichever character is at the last space and add a newline instead.
						line = line.Remove(lastSpacePosition, 1);
						// Swapping one character for "\n" keeps the length the same, so index i
						// stays valid.
						line = line.Insert(lastSpacePosition, NEW_LINE_PATTERN);
						lineSize = i - lastSpacePosition;
						lineBreaksUsed++;

						if (lineBreaksUsed >= numberOfLines - 1)
						{
							return line;
						}
					}
				}
				else if (char.IsWhiteSpace(line[i]))
				{
					lastSpacePosition = i;
					if (lineSize > maxPossibleNewLength)
					{
						// Remove whichever character is at the last space and add a newline instead.
						line = line.Remove(lastSpacePosition, 1);
						line = line.Insert(lastSpacePosition, NEW_LINE_PATTERN);
						lineSize = 0;
						lineBreaksUsed++;

						if (lineBreaksUsed >= numberOfLines - 1)
						{
							return line;
						}
					}
				}
			}
		}

		return line;
	}



    /// <summary>
    /// Splits a sub/dialogue line into parts
    /// </summary>
    /// <param name="line"></param>
    /// <returns></returns>
    private string[] ProcessLineIntoSublines(string line)
    {
		var split = System.Text.RegularExpressions.Regex.Split(line, LINE_BREAK_REGEX);
        // Text with explicit newlines is only split at "<br>" and is not split automatically.
        if (line.Contains(NEW_LINE_PATTERN) || line.Contains(Environment.NewLine))
		{
			return split;
		}

        if (split.Length == 1)
        {
            // A part may hold up to two lines of the language's character limit.
            int maxLineSize = 2*Dialog.GetLanguageSubtitleCharacterLimit(); // maximum size of a subline before splitting the line into sublines
			int lineSize = line.Length; // total line size
            int textLines = 0; // number of subtitle lines

			// calculate how many subtitle lines we'll need
			while (lineSize > 0)
			{
				lineSize -= maxLineSize;
				textLines++;
			}

            if (textLines > 1)
            {
				// ideal line size
				int targetLineSize = line.Length/textLines;
				// position of last space found
				int lastSpacePosition = 0; 
                // current size of line
                int currentLineSize = 0;

				for (int i = 0; i < line.Length; i++)
				{
					currentLineSize++;

					if (currentLineSize >= maxLineSize)
					{
						if (i - lastSpacePosition < maxLineSize && lastSpacePosition > 0)
						{
							line = line.Remove(lastSpacePosition, 1);
							// Putting in "<br>" makes the line longer by 3, so later indices are
							// shifted by 3 from the positions originally scanned.
							line = line.Insert(lastSpacePosition, LINE_BREAK_REGEX);
							currentLineSize = 0;
						}
					}
					else if (char.IsWhiteSpace(line[i]))
					{
						lastSpacePosition = i;
						if (currentLineSize > targetLineSize)
						{
							line = line.Remove(lastSpacePosition, 1);
							line = line.Insert(lastSpacePosition, LINE_BREAK_REGEX);
							currentLineSize = 0;
						}
					}
				}

                split = System.Text.RegularExpressions.Regex.Split(line, LINE_BREAK_REGEX);
            }
        } 

		return split;
    }

	public string ProcessChineseLineBreaks(string str)
	{
		var ret = str;

		int charCountSinceLastBreak = 0;
		int posOfLastBreakChar = -1;

		// A break is inserted after more than 50 characters, placed just after the last full-width
		// punctuation mark.
		int charCountPerLineLineBreak = 50;

		for (int currentCharIdx = 0; currentCharIdx < ret.Length; currentCharIdx++)
		{
			charCountSinceLastBreak++;
			var currentChar = ret[currentCharIdx];

			if (currentChar == '，' || currentChar == '、' || currentChar == '。' || currentChar == '…' || currentChar == '？' || currentChar == '.' || currentChar == '！' || currentChar == '—')
			{
				posOfLastBreakChar = currentCharIdx + 1; // record position of allowed linebreak location.
			}
			else if (currentChar == '\n' || currentChar == '\r')
			{
				posOfLastBreakChar = -1;
				charCountSinceLastBreak = 0;
			}
			else if (charCountSinceLastBreak > charCountPerLineLineBreak && posOfLastBreakChar >= 0)
			{
				ret = ret.Insert(posOfLastBreakChar, "\n\r");
				posOfLastBreakChar = -1;
				charCountSinceLastBreak = 0;

				// The extra increment covers part of the two characters just inserted.
				currentCharIdx++;
			}
		}

		return ret;
	}

	/// <summary>
	/// Hides the subtitle.
	/// </summary>
	/// <param name="unscaled">If true, animations will play even if the engine is paused.</param>
	/// <param name="delay">Delay before the subtitle hides.</param>
	public void Hide(bool unscaled=false, float delay=0)
	{
		if (delay>0)
		{
			// The subtitle stays in the stack until the delay is over, so the ones above it do not
			// drop down too early.
			this.Invoke("ActuallyRemove", delay);
		}
		else
		{
			ActuallyRemove ();
		}
		
		if (unscaled)
			YieldHelper.StartCoroutine(GetComponent<CanvasGroup>().FadeUnscaled(0, 0.15f));
		else
			YieldHelper.StartCoroutine(GetComponent<CanvasGroup>().Fade(0, 0.15f, delay));
	}
	
	public void ActuallyRemove()
	{
		_subList.Remove (this);
	}

	void Update()
	{
		rootTransform.anchoredPosition = Vector2.Lerp(rootTransform.anchoredPosition, new Vector2(0, EvaluateHeight()), Time.deltaTime * 4);
		// The canvas is hidden while time is nearly stopped, unless the subtitle is set to show
		// while paused.
		_canvas.enabled = Time.timeScale > 0.1 || _isIgnoringTimeScale;

        var timeElapsed = _isIgnoringTimeScale 
            ? Time.unscaledTime - _timeStarted
            : Time.time - _timeStarted;
        // Parts get equal shares of the duration, e.g. 3 parts over 6 seconds change every 2
        // seconds. After the duration ends the index goes past the end and the last part stays.
        int newSublineIndex = (int)(_currentSeparateLines.Length * timeElapsed / _currentSubDuration);
        if (newSublineIndex != _currentSublineIndex && newSublineIndex < _currentSeparateLines.Length){

            _currentSublineIndex = newSublineIndex;

            sizeAdjuster.GetComponent<UILayoutMaxSize>().ResetSize();
            var textToShow = _currentSeparateLines[_currentSublineIndex];

            SetFixedLanguageText(text, textToShow, false,
                Dialog.textLanguage==SystemLanguage.Arabic 
                    || Dialog.textLanguage==SystemLanguage.Hebrew);
            
            LayoutRebuilder.ForceRebuildLayoutImmediate(rootTransform);
        }
	}

	public static string InsertLineBreaks(string inputString)
	{
		int lastSpacePos = 0;
		int cLinePos = 0;
		char[] charStr = inputString.ToCharArray();
		for (int i = 0; i < charStr.Length; i++)
		{
			if (charStr[i] == ' ') //save space pos
			{
				lastSpacePos = i;
			}
			else
			{
				cLinePos++;
			}

			//42 char limit
			if (cLinePos > 42)
			{
				charStr[lastSpacePos] = '\n';
				cLinePos = i - lastSpacePos;
			}
		}
		return new string(charStr);
	}  

	public static void SetFixedLanguageText(Text textObj, string str, bool allCaps = false, bool usesCustomLineBreaks = false)
	{
		if (Dialog.textLanguage == SystemLanguage.Hebrew)
		{
			if (usesCustomLineBreaks)
			{
				// A negative line spacing is used with reversed right-to-left text so that the
				// lines stack in the right order; custom line breaks keep the spacing positive.
				textObj.lineSpacing = Mathf.Abs(textObj.lineSpacing); 
			}
			else
			{
				textObj.lineSpacing = -Mathf.Abs(textObj.lineSpacing);
			}
			textObj.text = ArabicSupport.HebrewFixer.ReverseHebrewV2(str, true);
		}
		else if (Dialog.textLanguage == SystemLanguage.Arabic)
		{
			if (usesCustomLineBreaks)
			{
				textObj.lineSpacing = Mathf.Abs(textObj.lineSpacing); 
			}
			else
			{
				textObj.lineSpacing = -Mathf.Abs(textObj.lineSpacing);
			}
			textObj.text = ArabicSupport.ArabicFixer.Fix (str);
		}
		else if(Dialog.textLanguage == SystemLanguage.Thai){
			textObj.lineSpacing = Mathf.Abs(textObj.lineSpacing); 
			textObj.text = ThaiFontAdjuster.Adjust(str);
		}
		else if (Dialog.textLanguage == SystemLanguage.Afrikaans)
		{
			// Afrikaans is routed through the Hindi glyph fix.
			textObj.lineSpacing = Mathf.Abs(textObj.lineSpacing); 
			textObj.text = CustomHindiFix.changeHindiGlyph(str);
		}
		else if(allCaps && Dialog.textLanguage == SystemLanguage.Turkish){
			
			textObj.lineSpacing = Mathf.Abs(textObj.lineSpacing); 
			textObj.text = CustomTurkishAllCapsFix.FixTurkishAllCaps(str);
		}
		else if(allCaps && Dialog.textLanguage == SystemLanguage.Greek){
			textObj.lineSpacing = Mathf.Abs(textObj.lineSpacing); 
			textObj.text = CustomGreekCapsFix.ToUpperGreek(str);
		}
		else
		{
			textObj.lineSpacing = Mathf.Abs(textObj.lineSpacing); 
			textObj.text = str;
		}
	}

	public static string GetFixedLanguageText(string str, bool allCaps = false)
	{
		if (Dialog.textLanguage == SystemLanguage.Hebrew)
		{
			return ArabicSupport.HebrewFixer.ReverseHebrewV2(str, true);
		}
		else if (Dialog.textLanguage == SystemLanguage.Arabic)
		{
			return ArabicSupport.ArabicFixer.Fix (str);
		}
		else if(Dialog.textLanguage == SystemLanguage.Thai){
			
			return ThaiFontAdjuster.Adjust(str);
		}
		else if (Dialog.textLanguage == SystemLanguage.Afrikaans)
		{
			return CustomHindiFix.changeHindiGlyph(str);
		}
		else if(allCaps && Dialog.textLanguage == SystemLanguage.Turkish){
			
			return CustomTurkishAllCapsFix.FixTurkishAllCaps(str);
		}
		else if(allCaps && Dialog.textLanguage == SystemLanguage.Greek){
			
			return CustomGreekCapsFix.ToUpperGreek(str);
		}
		else
		{
			return str;
		}
	}

	public static void CleanList()
	{
		for (int i=0;i<_subList.Count;i++)
		{
			if (_subList[i]==null)
			{
				_subList.RemoveAt (i);
				// Stepping back after RemoveAt keeps the next entry from being skipped.
				i--;
			}
		}
	}
}
