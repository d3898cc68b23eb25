/*
 * Plays one dialog line at a time on a character: it may show a subtitle, spawns a speech bubble
 * at the head bone or the object itself, plays the clip on the AudioSource at a per-line volume,
 * and schedules StopDialog. Starting a new line stops the current one first. StopDialog cancels
 * the pending timer, stops the audio, fades the subtitle out, destroys it and closes the bubble.
 * Thought bubbles are handled separately, and each speaker keeps at most one.
 */
using UnityEngine;
using UnityEngine.UI;
using Oxenfree;

/// <summary>
/// Plays dialog audio and optionally displays a speech bubble and subtitle using the current language of the <see cref="Dialog.textLanguage"/>.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class Speaker : MonoBehaviour
{
	/// <summary>
	/// Name of the speaking character.
	/// </summary>
	public string characterName = "";
	/// <summary>
	/// Color of the bubble where the dialog is displayed.
	/// </summary>
	public Color bubbleColor = Color.green;
	public SpeakerBubble speakerBubblePrefab;
	public ThoughtBubble thoughtBubblePrefab;

	/// <summary>
	/// AudioSource is required on the object, but one is attached through MasterVolumeManager if it
	/// is missing. _baseVolume is read after ProcessVoiceAudioSource, so each line's multiplier is
	/// applied on top of whatever volume that call leaves.
	/// </summary>
	void Awake()
	{
		if (GetComponent<AudioSource>() == null)
			MasterVolumeManager.main.AttachAudioSource(gameObject, MasterVolumeManager.main.globalVoiceMixer);
		
		_audio = GetComponent<AudioSource>();
		MasterVolumeManager.main.ProcessVoiceAudioSource(_audio);
		_baseVolume = _audio.volume;
	}

	void Start()
	{
		_audio.enabled = false;
		_audio.enabled = true;
	}
	
	private Subtitle _currentSubtitle;
	private SpeakerBubble _currentBubble;
	/// <summary>
	/// Static and shared by all speakers; only the DialogLine overload sets it, and it is never
	/// cleared.
	/// </summary>
	private static Speaker _latestSpeaker;
	public static Speaker latestSpeaker { get{ return _latestSpeaker; } }

	bool _isPlaying;
	public bool isPlaying { get{ return _isPlaying; } }

	AudioSource _audio;

	float _baseVolume = 1;

    	/// <summary>
    	/// The name passes through Subtitle.GetFixedLanguageText and gets a white colon. For Arabic
    	/// and Hebrew the colon comes before the name. French puts a space before the colon, as in
    	/// "Name :", and other languages give "Name:".
    	/// </summary>
    	public static string GetCharacterString(string characterName, Color characterColor)
	    {
		string characterText;
		if(Dialog.textLanguage == SystemLanguage.Arabic || Dialog.textLanguage == SystemLanguage.Hebrew)
		{
			characterText="<color=#FFFFFF>:</color>"+Subtitle.GetFixedLanguageText(characterName);
		}
		else if(Dialog.textLanguage == SystemLanguage.French)
		{
			characterText=Subtitle.GetFixedLanguageText(characterName)+" <color=#FFFFFF>:</color>";
		}
		else
		{
			characterText=Subtitle.GetFixedLanguageText(characterName)+"<color=#FFFFFF>:</color>";
		}
		return characterText;
		}

	/// <summary>
	/// Plays dialog using the <see cref="Dialog"/> package passed in.
	/// </summary>
	/// <param name="dlg"></param>
	/// <param name="duration"></param>
	public void PlayDialog(DialogLine dlg, float duration)
	{
		// Stopping first also cancels the old line's pending StopDialog, so it can't cut off the
		// new line.
		if (_isPlaying)
			StopDialog ();
		
		_isPlaying=true;
		
		// A subtitle is shown when the line has no clip, since the text is then the only output,
		// or when SettingToggle reports subtitles_on.
		if (dlg.audioClip == null || SettingToggle.GetSetting("subtitles_on", StaticScriptCommands.IsMobilePlatform()))
        {
            _currentSubtitle = Instantiate(GlobalValueManager.main.defaultSubtitle);
            string characterText = "";
            if (!string.IsNullOrEmpty(dlg.character))
            {
                //fill in character name
                characterText = GetCharacterString(LocalizationReference.GetMain("Characters").Translate(dlg.character, Dialog.textLanguage), bubbleColor);
            }
            _currentSubtitle.Show(dlg.text, characterText, duration, false, bubbleColor);
        }
		
		//create the speaker's speech bubble
		if (speakerBubblePrefab != null)
        {
            if (_currentBubble != null){
                _currentBubble.Close();
            }
		    _currentBubble = Instantiate(speakerBubblePrefab);
		    if (GetComponent<Animator>() != null)
			    _currentBubble.pivotPoint = GetComponent<Animator>().GetBoneTransform(HumanBodyBones.Head);
		    else
			    _currentBubble.pivotPoint = transform;
            _currentBubble.Animate();
		    _currentBubble.SetColor(bubbleColor);

            // Facing toward negative x mirrors the bubble.
            if (transform.forward.x < 0)
            {
                _currentBubble.flip = true;
            }
        }
		
		
		//	Fetch audio volume for this line of dialogue
		float loc_volume;

		// The multiplier comes from the translation for the loaded language. Values at or below
		// 0.009 count as 1, so a zero value plays at full base volume; 0.5 plays at half the base
		// volume.
		loc_volume = dlg[dlg.loadedLanguage].vol;
		if (loc_volume <= 0.009f)
		{
			loc_volume = 1;
		}
        _audio.Stop();
		
        _audio.clip = dlg.audioClip;
        _audio.volume = _baseVolume * loc_volume;
        _audio.Play();
        
        // A duration at or below 0.01 is derived instead. It uses the clip length if there is a
        // clip; otherwise it is 1 + characters/15 seconds with a minimum of 1.5. For 30 characters
        // that is 3 s, and for 6 characters the 1.4 s result is raised to 1.5 s.
        if (duration <= 0.01f)
        {
	        if (dlg.audioClip != null)
	        {
		        duration = dlg.audioClip.length;
	        }
	        else
	        {
		        duration = Mathf.Max(1.0f + dlg.text.Length/15.0f, 1.5f);
	        }
        }

        _latestSpeaker = this;
        // StopDialog's CancelInvoke removes this timer if the line is stopped early.
        Invoke("StopDialog", duration);
    }

	/// <summary>
	/// Plays dialog without audio.
	/// </summary>
	/// <param name="dlg"></param>
	/// <param name="chr"></param>
	/// <param name="duration"></param>
	public void PlayDialog(string dlg, string chr, float duration)
	{
		// Text only: no audio, no bubble, and latestSpeaker is left unchanged. The subtitle goes
		// under the first CanvasScaler found, 15 units up, and the duration is used as given.
		if (_isPlaying)
        {
            StopDialog();
        }

        _isPlaying = true;

        _currentSubtitle = Instantiate(GlobalValueManager.main.defaultSubtitle);
        _currentSubtitle.transform.parent = FindObjectOfType<CanvasScaler>().transform;
        _currentSubtitle.GetComponent<RectTransform>().anchoredPosition = new Vector2(0,15);

        _currentSubtitle.Show(dlg, chr, duration, false, Color.white);

        Invoke("StopDialog", duration);
	}

	/// <summary>
	/// Immediately interrupt any playing dialog.
	/// </summary>
	public void StopDialog()
	{
		// Makes repeat calls, such as the timer followed by OnDestroy, do nothing after the first.
		if (_isPlaying)
		{
			_isPlaying=false;
            CancelInvoke("StopDialog");
            GetComponent<AudioSource>().Stop();
			if (_currentSubtitle!=null)
			{
				// Short clips keep the subtitle for at least 1.5 s in total. With a 0.5 s clip,
				// hiding waits 1.0 s and the object is destroyed after 2.0 s, which leaves time
				// for the fade to finish.
				float delayHide = 0;
				if (_audio.clip!=null && _audio.clip.length<1.5f)
				{
					delayHide = 1.5f-_audio.clip.length;
				}
				_currentSubtitle.Hide(false, delayHide);
				Destroy(_currentSubtitle.gameObject, 1f+delayHide);
			}

            if (_currentBubble != null)
            {
                _currentBubble.Close();
            }
		}
	}
	
	/// <summary>
	/// The subtitle and bubble are separate objects, so they are stopped here rather than left
	/// behind.
	/// </summary>
	void OnDestroy()
	{
		StopDialog();
	}

    private ThoughtBubble _currentThoughtBubble;

	/// <summary>
	/// Shows an thought bubble above the speaker.
	/// </summary>
	/// <param name="sprite"></param>
    public void ShowThoughtBubble(Sprite sprite)
    {
        // No thought bubbles while the global_isdemo flag is set.
        if (GlobalVariableManager.main.GetFlag("global_isdemo"))
            return;

        // Removes any existing bubble first, so each speaker shows at most one.
        HideThoughtBubble();
        _currentThoughtBubble = Instantiate(thoughtBubblePrefab);
        _currentThoughtBubble.SetImage(sprite);
        
        if (transform.forward.x < 0)
        {
            _currentThoughtBubble.flip = true;
        }

        if (GetComponent<Animator>() != null)
            _currentThoughtBubble.pivotPoint = GetComponent<Animator>().GetBoneTransform(HumanBodyBones.Head);
        else
            _currentThoughtBubble.pivotPoint = transform;
    }

	/// <summary>
	/// Hides any visible thought bubbles.
	/// </summary>
    public void HideThoughtBubble()
    {
        // The field is not cleared, but Unity's null check is true for destroyed objects, so later
        // calls skip it.
        if (_currentThoughtBubble != null)
        {
            Destroy(_currentThoughtBubble.gameObject);
        }
    }
}
