/*
 * Drives one dialogue choice button through its life: a delayed, language-aware appear, highlight
 * and selection, expanding or condensing, the chosen burst, and the fall-away of unchosen options.
 * _isReady gates selection. It becomes true only after the appear tween has finished and false
 * again on Deactivate. _inPos and _outPos are captured when the option is enabled, and every later
 * move tweens between them in local space. Animate records when the chosen option started scaling,
 * so AnimateOut can time its fade to the end of that scale.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.UI;
using Oxenfree;

public class TalkOption : MonoBehaviour
{
	public bool isReady { get { return _isReady; } } 
	
	public Image buttonImage;
	public Image background;
	public Text  optionText;
	public Image bubbleTail;
	public Image darkOverlay;
	
	public float tweenInTime = 0.45f;
	public Vector3 pushedOutOffset = Vector3.zero;
	
	Vector3 _inPos = Vector3.zero;
	Vector3 _outPos = Vector3.zero;
	
	bool _isReady = false;
	float _timeAnimated = 0;
	bool _isSelected = false;
	bool _isExpanded = false;
	
	public bool isSelected { get { return _isSelected; } }
	public bool isExpanded { get { return _isExpanded; } }
	
	public void Highlight(bool on)
	{
		// In touch mode the visual highlight is skipped, but the selected flag below still
		// updates.
		if(ControlModeManager.main.controlMode != ControlMode.Touch) {
			if(on)
			{
				optionText.color = new Color(1f, 1f, 0.5f);
				optionText.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
			}
			else
			{
				optionText.color = Color.white;
				optionText.transform.localScale = Vector3.one;
			}
		}
		
		// Highlighting before the option is ready changes only the visuals, never _isSelected.
		if(isReady)
		{
			_isSelected = on;
		}
	}
	
	public void EnableWithText(string text, float delay)
	{
		StartCoroutine(DoEnableWithText(text, delay));
	}
	
	IEnumerator DoEnableWithText(string text, float delay)
	{
		// CJK and a few other languages get wider line spacing than the 0.475 default.
		if(Dialog.textLanguage == SystemLanguage.Japanese || Dialog.textLanguage == SystemLanguage.ChineseSimplified
			|| Dialog.textLanguage == SystemLanguage.ChineseTraditional) {
			optionText.lineSpacing = 0.6f;
		}
		else if(Dialog.textLanguage == SystemLanguage.Arabic || Dialog.textLanguage == SystemLanguage.Thai
			|| Dialog.textLanguage == SystemLanguage.Afrikaans) {
			optionText.lineSpacing = 0.7f;
		}
		else {
			optionText.lineSpacing = 0.475f;
		}
		
		Subtitle.SetFixedLanguageText(optionText, text, true, false);
		
		// This branch disables best fit and scales the font size down in proportion to text length
		// beyond 50 characters. For example, size 40 with 100 characters gives 40*50/100 = 20,
		// using integer division.
		if(optionText.lineSpacing < 0)
		{
			optionText.resizeTextForBestFit = false;
			
			int baseFontSize = optionText.fontSize;
			
			int testLength = 50;
			int overflowLength = text.Length;
			if(overflowLength > testLength) {
				optionText.fontSize = baseFontSize * testLength / overflowLength;
			}
		}
		else {
			optionText.resizeTextForBestFit = true;
		}
		
		gameObject.SetActive(true);
		
		background.gameObject.SetActive(false);
		optionText.gameObject.SetActive(false);
		
		// A duration of 0 hides the button image immediately, before the delay.
		buttonImage.CrossFadeAlpha(0, 0f, false);
		
		// The rest position is read here, before the option is moved 70 units down below, so
		// _inPos is the layout position.
		_inPos = transform.localPosition;
		_outPos = transform.localPosition + pushedOutOffset;
		
		yield return new WaitForSeconds(delay);
		
		background.gameObject.SetActive(true);
		optionText.gameObject.SetActive(true);
		
		Color col = buttonImage.color;
		col.a = 0;
		buttonImage.CrossFadeAlpha(1, 0.25f, false);
		background.GetComponent<CanvasGroup>().alpha = 0; 
		StartCoroutine(background.GetComponent<CanvasGroup>().Fade(1,0.3f,0));
		gameObject.transform.localPosition = _inPos - Vector3.up*70;
		
		// Targets _outPos if Disperse was called during the delay, so the option arrives in its
		// current layout.
		iTween.MoveTo(gameObject, new Hashtable()
		              {
			{"position", _isExpanded? _outPos: _inPos},
			{"time", tweenInTime},
			{"islocal", true},
			{"easetype", iTween.EaseType.easeOutQuint}
		});
		
		// Waits for the tween plus a small margin, so the option cannot be selected mid-move.
		yield return new WaitForSeconds(tweenInTime + 0.025f);
		
		_isReady = true;
		
		GetComponent<Animator>().SetTrigger("start");
	}
	
	public void Disperse()
	{
		_isExpanded = true;
		
		iTween.MoveTo(gameObject, new Hashtable()
		              {
			{"position", _outPos},
			{"time", 0.25f},
			{"islocal", true},
			{"easetype", iTween.EaseType.easeOutCubic}
		});
	}
	
	public void Condense()
	{
		_isExpanded = false;
		
		iTween.MoveTo(gameObject, new Hashtable()
		              {
			{"position", _inPos},
			{"time", 0.25f},
			{"islocal", true},
			{"easetype", iTween.EaseType.easeOutCubic}
		});
	}
	
	void Burst()
	{
		StartCoroutine(background.GetComponent<CanvasGroup>().Fade(0,0.5f,0));
	}
	
	public void Animate()
	{
		// A positive timestamp marks this option as the chosen one for AnimateOut.
		_timeAnimated = Time.time;
		
		buttonImage.CrossFadeAlpha(0, 0.4f, false);
		
		_isSelected = false;
		
		iTween.ScaleBy(background.gameObject, new Hashtable()
		               {
			{"amount", new Vector3(1.35f, 1.35f, 1.35f)},
			{"time", 0.7f},
			{"delay", 0f},
			{"easetype", iTween.EaseType.easeOutQuint}
		});
	}
	
	public void AnimateOut()
	{
		if(_timeAnimated > 0)
		{
			// The delay is the remainder of the 0.7 s scale animation, clamped to 0..1. For
			// example, a call 0.3 s after Animate fades in 0.4 s. An option that never ran Animate
			// has a time of 0 and does not burst.
			Invoke("Burst", Mathf.Clamp01(0.7f - (Time.time - _timeAnimated)));
		}
	}
	
	public void SetAlpha(float alpha)
	{
		// Copies an external alpha onto the background group and button image, so the fade-out
		// below starts from the current value.
		background.GetComponent<CanvasGroup>().alpha = alpha;

		Color col = buttonImage.color;
		col = col.WithAlpha(alpha);
		buttonImage.color = col;
	}
	
	public void DeactivateNow()
	{
		gameObject.SetActive(false);
		buttonImage.gameObject.SetActive(false);
	}
	
	public void Deactivate()
	{
		// Skips options that are already inactive, such as ones hidden by DeactivateNow.
		if(!gameObject.activeSelf)
			return;
		
		_isReady = false;

		GetComponent<Animator>().StopPlayback();
		
		StartCoroutine(background.GetComponent<CanvasGroup>().Fade(0,1f,0));
		buttonImage.CrossFadeAlpha(0, 0.4f, false);
		
		// Drops the option 60 to 80 units down with up to 10 units of sideways jitter, while its
		// background tilts slightly.
		iTween.MoveTo(gameObject, new Hashtable()
		              {
			{"position", transform.localPosition + new Vector3(UnityEngine.Random.Range(-10f, 10f), UnityEngine.Random.Range(-80f, -60f), 0f)},
			{"time", 1f},
			{"islocal", true},
			{"easetype", iTween.EaseType.easeInCubic}
		});
		
		iTween.RotateBy(background.gameObject, new Hashtable()
		              {
			{"amount", new Vector3(0f, 0, UnityEngine.Random.Range(-0.06f, 0.06f))},
			{"time", 1f},
			{"islocal", true},
			{"easetype", iTween.EaseType.easeInSine}
		});
	}
}
