/*
 * Plays UI sounds for cancel, submit and selection events, and on Awake routes every assigned
 * AudioSource into the master SFX mixer group. A static frame stamp is shared by all instances. A
 * sound plays only when more than two frames have passed since the last sound from any button, so
 * one input that raises several events gives one sound. Pointer clicks go through OnSubmit.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Oxenfree;

public class ButtonAudio : MonoBehaviour, ICancelHandler, ISubmitHandler, ISelectHandler, IPointerClickHandler, IPointerEnterHandler
{
	/// <summary>
	/// One-shot suppression shared by all buttons: the next select or pointer-enter that passes its
	/// control-mode check clears it and plays nothing.
	/// </summary>
	public static bool dontPlayNextSelect = false;

	public AudioSource onSubmit;
	public AudioSource onCancel;
	public AudioSource onSelect;

	public static int _lastSoundFrame = 0;

	void Awake()
	{
		if (onSubmit != null)
		{
			onSubmit.outputAudioMixerGroup = MasterVolumeManager.main.masterSfxMixer;
		}
		if (onSelect != null)
		{
			onSelect.outputAudioMixerGroup = MasterVolumeManager.main.masterSfxMixer;
		}
		if (onCancel != null)
		{
			onCancel.outputAudioMixerGroup = MasterVolumeManager.main.masterSfxMixer;
		}
	}

	public void OnCancel(BaseEventData data)
	{
		// Example: a sound at frame 100 blocks the others until frame 103, because 103 - 100 = 3 >
		// 2.
		if (Time.frameCount - _lastSoundFrame > 2 && onCancel != null)
		{
			onCancel.PlayOneShot(onCancel.clip);
			_lastSoundFrame = Time.frameCount;
		}
	}

	public void OnSubmit(BaseEventData data)
	{
		if (Time.frameCount - _lastSoundFrame > 2 && onSubmit != null)
		{
			onSubmit.PlayOneShot(onSubmit.clip);
			_lastSoundFrame = Time.frameCount;
		}
	}

	public void OnSelect(BaseEventData data)
	{
		// Selection sounds play only in modes other than Touch and KeyboardMouse, while
		// pointer-enter below plays in every mode but Touch.
		if (ControlModeManager.main.controlMode != ControlMode.Touch && ControlModeManager.main.controlMode != ControlMode.KeyboardMouse)
		{
			if (dontPlayNextSelect)
			{
				dontPlayNextSelect = false;
				return;
			}
			if (Time.frameCount - _lastSoundFrame > 2 && onSelect != null)
			{
				onSelect.PlayOneShot(onSelect.clip);
				_lastSoundFrame = Time.frameCount;
			}
		}
	}

	public void OnPointerEnter(PointerEventData data)
	{
		if (ControlModeManager.main.controlMode != ControlMode.Touch)
		{
			if (dontPlayNextSelect)
			{
				dontPlayNextSelect = false;
				return;
			}
			if (Time.frameCount - _lastSoundFrame > 2 && onSelect != null)
			{
				onSelect.PlayOneShot(onSelect.clip);
				_lastSoundFrame = Time.frameCount;
			}
		}
	}

	public void OnPointerClick(PointerEventData data)
	{
		OnSubmit(data);
	}
}
