/*
 * Presents up to three dialogue options (left, right, top) around a pivot and resolves to a single
 * SelectedChoice. InitiateChoice enables each non-empty option with staggered delays and sets an
 * optional time limit. While nothing is chosen, Update fades the group out and falls back to Else
 * when time runs out. Only the first selection counts: each Select method checks that _selected is
 * still None, marks its choice, fades the other options away and destroys the whole selection four
 * seconds after it falls back or is ended. Every LateUpdate follows the pivot, scales with the
 * camera and shifts the panel back inside the allowed screen area, hiding the bubble tails while
 * shifting.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// Else is the outcome of timing out, cancelling or calling SelectElse directly.
/// </summary>
public enum SelectedChoice
{
	None,
	Left,
	Right,
	Top,
	Else
}

public class TalkSelection : MonoBehaviour
{
	public TalkOption leftButton;
	public TalkOption topButton;
	public TalkOption rightButton;
	
	public Image selectionIcon;
	
	public bool isFauxSelection;
	
	public Transform pivotPoint;
	
	/// <summary>
	/// -1 means there is no time limit, because Update only counts down positive values.
	/// </summary>
	float _timeLeft = -1;
	float _totalTime = -1;
	
	[SerializeField] Transform[] _scaleObject;
	
	SelectedChoice _selected = SelectedChoice.None;
	public SelectedChoice selected { get { return _selected; } }
	
	public bool IsAnySelected()
	{
		return leftButton.isSelected || topButton.isSelected || rightButton.isSelected;
	}
	
	public float scale = 1;
	
	[SerializeField] GameObject[] _tailsBubble;
	
	RectTransform _rect;
	
	bool addOfset;
	
	void Awake()
	{
		_rect = GetComponent<RectTransform>();
		// When the flashlight target needs a duplicate, the panel is pulled twice as far toward
		// the camera.
		addOfset = FindObjectOfType<EnvFlashlightZTarget>() != null && FindObjectOfType<EnvFlashlightZTarget>().NeedDuplicate;
	}

	void Update()
	{
		if(_timeLeft > 0 && _selected == SelectedChoice.None)
		{
			_timeLeft -= Time.deltaTime;
			// The fade stays opaque for most of the time limit and then drops quickly. With half
			// the time left, alpha is 1 - 0.5^3 = 0.875.
			GetComponent<CanvasGroup>().alpha = 1f - Mathf.Pow(1f - Mathf.Clamp01((_timeLeft)/_totalTime), 3f);
			if(_timeLeft <= 0)
			{
				SelectElse();

                // The achievement is recorded only for a timed choice whose pivot sits under a
                // PlayerCharacter.
                if (_totalTime > 0 && pivotPoint != null && pivotPoint.GetComponentInParent<PlayerCharacter>() != null)
                    AchievementRecords.main.OnDidNoChoice();
			}
		}
	}
	
	void LateUpdate()
	{
		if(pivotPoint != null)
		{
			transform.position = pivotPoint.position - Vector3.forward*10f* (addOfset?2: 1);
		}
		
		Camera camera = Camera.main;
		if(camera != null)
		{
			// Keeps the on-screen size constant as the camera zooms. For example, orthographic
			// size 5 gives a scale of 0.0075.
			transform.localScale = Vector3.one*camera.orthographicSize*0.0015f;
		}
		
		bool danglingNoTail = true;
		if(_rect != null && PlayerCharacter.main != null && Camera.main != null)
		{
			// Raises the panel as scale grows. For example, a button 80 units tall at scale 1.5
			// moves up 80*0.5/40 = 1.
			transform.position += new Vector3(0, leftButton.GetComponent<RectTransform>().rect.size.y * (scale - 1) / 40, 0);

 			// The bottom-left corner is corrected first, then the top-right, each by a
 			// screen-pixel offset converted back to world space.
 			Vector3 offset = CorrectPosition(_rect.TransformPoint(_rect.rect.min));
			if(offset != Vector3.zero)
			{
				_rect.position = Camera.main.ScreenToWorldPoint(Camera.main.WorldToScreenPoint(_rect.position) + offset);
                danglingNoTail = false;
                timeDelayEnableTail = 1f;
			}
			
			offset = CorrectPosition(_rect.TransformPoint(_rect.rect.max));
			if(offset != Vector3.zero)
			{
				_rect.position = Camera.main.ScreenToWorldPoint(Camera.main.WorldToScreenPoint(_rect.position) + offset);
                danglingNoTail = false;
                timeDelayEnableTail = 1f;
			}
		}

        // The tails reappear only once the panel has gone more than a second without a correction.
        // A correction resets the countdown to 1.
        if (danglingNoTail)
            timeDelayEnableTail -= Time.deltaTime;


        for (int i = 0; i < _tailsBubble.Length; i++)
        {
            _tailsBubble[i].SetActive(timeDelayEnableTail < 0 & danglingNoTail);
        }
    }

    float timeDelayEnableTail;

    /// <summary>
    /// Returns the screen-pixel shift needed to move a world point back inside the allowed
    /// viewport. The right edge is the safe-area width ratio, reduced by 0.1 while the radio is on.
    /// The top edge shrinks by 0.9 for the letterbox and again by 0.9 for the radio. For example,
    /// viewport x 1.05 against a limit of 1 on a 1920-wide screen gives -96.
    /// </summary>
    public Vector3 CorrectPosition(Vector2 position)
	{
		Vector3 screenpoint = Camera.main.WorldToViewportPoint(position);
		float width = Screen.safeArea.width;
		float screenWidth = Screen.width;
		float safeRatio = width/screenWidth;
		Vector2 max = new Vector2(Radio.main != null && Radio.main.isOn? safeRatio - 0.1f: safeRatio, (Letterbox.isEngaged? 0.9f: 1f)*(Radio.main != null && Radio.main.isOn? 0.9f: 1f));
		float offsetX = screenpoint.x < 0? -screenpoint.x*Screen.width: screenpoint.x > max.x? (max.x - screenpoint.x)*Screen.width: 0;
		float offsetY = screenpoint.y < 0? -screenpoint.y*Screen.height: screenpoint.y > max.y? (max.y - screenpoint.y)*Screen.height: 0;
		return new Vector3(offsetX, offsetY, 0f);
	}
	
	public void Disperse()
	{
		topButton.Disperse();
		leftButton.Disperse();
		rightButton.Disperse();
	}
	
	public void Condense()
	{
		topButton.Condense();
		leftButton.Condense();
		rightButton.Condense();
	}
	
	/// <summary>
	/// A null or empty choice hides that option at once. The others appear left first, then right
	/// after 0.15 s and top after 0.3 s.
	/// </summary>
	public void InitiateChoice(string leftChoice, string rightChoice = "", string topChoice = "", float timeLimit = -1)
	{
		_timeLeft = timeLimit;
		_totalTime = timeLimit;
		if(pivotPoint != null)
		{
			Vector3 pos = Camera.main.WorldToScreenPoint(pivotPoint.position);
			transform.position = new Vector3(pos.x, pos.y, 0);
		}
		
		if(leftChoice != "" && leftChoice != null)
			leftButton.EnableWithText(leftChoice.Trim(), 0f);
		else leftButton.DeactivateNow();
			
		if(topChoice != "" && topChoice != null)
			topButton.EnableWithText(topChoice.Trim(), 0.3f);
		else topButton.DeactivateNow();
			
		if(rightChoice != "" && rightChoice != null)
			rightButton.EnableWithText(rightChoice.Trim(), 0.15f);
		else rightButton.DeactivateNow();
	}
	
	public void Cancel()
	{
		if(_selected == SelectedChoice.None)
		{
			SelectElse();
		}
	}
	
	/// <summary>
	/// The destroy delay of 4 s leaves time for the 1 s fall-away of each option.
	/// </summary>
	public void SelectElse()
	{
		_selected = SelectedChoice.Else;
		rightButton.Deactivate();
		topButton.Deactivate();
		leftButton.Deactivate();
		Destroy(gameObject, 4);
	}
	
	public void SelectLeft()
	{
		// The selection is ignored until the option's appear has finished, after any earlier
		// choice, or while the game is paused.
		if(!leftButton.isReady || _selected != SelectedChoice.None || Time.timeScale <= Mathf.Epsilon)
			return;
		
		_selected = SelectedChoice.Left;
		// The losing options take the panel's current faded alpha before the group is reset to 1,
		// so they do not pop back to full opacity.
		rightButton.SetAlpha(GetComponent<CanvasGroup>().alpha);
		topButton.SetAlpha(GetComponent<CanvasGroup>().alpha);
		rightButton.Deactivate();
		topButton.Deactivate();
		
		leftButton.Animate();
		GetComponent<CanvasGroup>().alpha = 1;
		
		StartCoroutine(ControllerBump());

        if (_totalTime > 0 && pivotPoint != null && pivotPoint.GetComponentInParent<PlayerCharacter>() != null)
            AchievementRecords.main.OnTookChoice();
	}
	
	public void SelectRight()
	{
		if(!rightButton.isReady || _selected != SelectedChoice.None || Time.timeScale <= Mathf.Epsilon)
			return;
		
		_selected = SelectedChoice.Right;
		leftButton.SetAlpha(GetComponent<CanvasGroup>().alpha);
		topButton.SetAlpha(GetComponent<CanvasGroup>().alpha);
		leftButton.Deactivate();
		topButton.Deactivate();
		
		rightButton.Animate();
		GetComponent<CanvasGroup>().alpha = 1;
		
		StartCoroutine(ControllerBump());

        if (_totalTime > 0 && pivotPoint != null && pivotPoint.GetComponentInParent<PlayerCharacter>() != null)
            AchievementRecords.main.OnTookChoice();
    }
	
	public void SelectTop()
	{
		if(!topButton.isReady || _selected != SelectedChoice.None || Time.timeScale <= Mathf.Epsilon)
			return;
		
		_selected = SelectedChoice.Top;
		rightButton.SetAlpha(GetComponent<CanvasGroup>().alpha);
		leftButton.SetAlpha(GetComponent<CanvasGroup>().alpha);
		rightButton.Deactivate();
		leftButton.Deactivate();
		
		topButton.Animate();
		GetComponent<CanvasGroup>().alpha = 1;
		
		StartCoroutine(ControllerBump());

        if (_totalTime > 0 && pivotPoint != null && pivotPoint.GetComponentInParent<PlayerCharacter>() != null)
            AchievementRecords.main.OnTookChoice();
    }
	
	
	public IEnumerator ControllerBump()
	{
		yield break;
	}
	
	
	/// <summary>
	/// AnimateOut bursts only the option that was chosen, because the others never ran Animate.
	/// </summary>
	public void End()
	{
		if(this != null && gameObject != null) Destroy(gameObject, 4);
		topButton.AnimateOut();
		rightButton.AnimateOut();
		leftButton.AnimateOut();
	}
}
