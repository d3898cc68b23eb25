/*
 * Runs a tape-tuning puzzle: input spins a set of wheels, the spin speed maps through a curve to
 * audio pitch, and holding the pitch near a target fills a meter that locks the tape once full.
 * Update derives speed from how far the input direction turned, sets pitch, fills or drains the
 * meter, drives glow intensities and rotates six wheel transforms. Locking activates the radio
 * station, disables interaction, releases the player, fires the locked and own triggers and syncs
 * linked tapes' playback time. TurnOn and TurnOff open or close the UI, fade the audio and duck or
 * restore linked tapes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Oxenfree;

[RequireComponent(typeof(AudioSource))]
public class TapePlayer : Trigger
{
	public float targetPitch = 1f;

	/// <summary>
	/// Speed at Start, and the speed an unfilled tape drifts back to without valid input.
	/// </summary>
	public float initialRadialSpeed = 50f;

	/// <summary>
	/// Fill tolerance around targetPitch; draining starts only beyond 1.25 times this, so with 0.05
	/// the meter fills under 0.05, holds between 0.05 and 0.0625, and drains above.
	/// </summary>
	public float targetRange = 0.05f;

	public RadioStation radioStation;

	/// <summary>
	/// Maps radial speed to pitch; its first key's time is also the minimum speed, so it needs at
	/// least one key.
	/// </summary>
	public AnimationCurve pitchOverRadialSpeed;

	/// <summary>
	/// Seconds of in-range pitch to fill from empty, giving a step of deltaTime divided by this.
	/// </summary>
	public float fillTime = 4f;

	public GlowingObject glow;

	public GlowingObject objectGlow;

	public GlowingObject objectGlow2;

	public Interactable interactable;

	public Triggerable onLocked;

	public Transform wheel;

	public Transform smallWheel1;

	public Transform smallWheel2;

	public Transform physicalWheel;

	public Transform physicalSmallWheel1;

	public Transform physicalSmallWheel2;

	public GameObject uiCanvas;

	/// <summary>
	/// Tapes ducked while this one is on and time-synced to it when it locks.
	/// </summary>
	public List<TapePlayer> linkedTapes = new List<TapePlayer>();

	/// <summary>
	/// Degrees per second, derived from how far the input direction turned.
	/// </summary>
	private float _currentRadialSpeed;

	/// <summary>
	/// Progress toward locking, from 0 to 1.
	/// </summary>
	private float _fill;

	private AudioSource _audio;

	/// <summary>
	/// Set once the fill reaches 1; afterwards both speed branches are skipped, so the radial speed
	/// stays frozen.
	/// </summary>
	private bool _isClosed;

	private Vector2 _inputDirection = Vector2.zero;

	/// <summary>
	/// Last frame's input direction, compared with the current one to measure the turn.
	/// </summary>
	private Vector2 _currentDirection = Vector2.zero;

	/// <summary>
	/// Captured after master SFX processing; linked tapes scale and restore from this value.
	/// </summary>
	private float _origVolume = 1f;

	private void Awake()
	{
		_audio = GetComponent<AudioSource>();
		// Processing comes before capturing the volume, so ducking starts from the processed
		// level.
		MasterVolumeManager.main.ProcessSFXAudioSource(_audio);
		_origVolume = _audio.volume;
		if (radioStation != null)
		{
			radioStation.SetSyncedSource(_audio);
		}
	}

	private void Start()
	{
		_currentRadialSpeed = initialRadialSpeed;
		_audio.pitch = GetPitchForRadialSpeed(_currentRadialSpeed);
		// Same formula as Update: the outer glow runs 1 to 3 as fill goes 0 to 1, the object glows
		// 0 to 1.
		glow.intensity = _fill * 2f + 1f;
		objectGlow.intensity = _fill;
		objectGlow2.intensity = _fill;
	}

	private float GetPitchForRadialSpeed(float speed)
	{
		return pitchOverRadialSpeed.Evaluate(speed);
	}

	private void CalculateRadialSpeed()
	{
		// Degrees between last and current input; divided by deltaTime it becomes degrees per
		// second, e.g. 3 degrees in a 1/60 s frame is 180.
		float angleStep = Vector2.Angle(_inputDirection, _currentDirection);
		float turnSpeed = angleStep / Time.deltaTime;
		// Input must exceed magnitude 0.5 on a controller and 3 in other control modes.
		float deadZone = ((ControlModeManager.main.controlMode != ControlMode.Controller) ? 3f : 0.5f);
		float maxAngleStep = 89f;
		// Steps of 89 degrees or more are ignored as jumps; Vector2.Angle is unsigned, so turning
		// either way speeds the wheels up.
		if (angleStep < maxAngleStep && _inputDirection.magnitude > deadZone && !_isClosed)
		{
			// Eases toward the measured speed instead of jumping to it.
			_currentRadialSpeed = Mathf.Lerp(_currentRadialSpeed, turnSpeed, Time.smoothDeltaTime * 2f);
		}
		else if (_fill < 1f)
		{
			// A full tape skips this, keeping its speed.
			_currentRadialSpeed = Mathf.Lerp(_currentRadialSpeed, initialRadialSpeed, Time.smoothDeltaTime * 2f);
		}
		// A zero deltaTime can make turnSpeed NaN; NaN and any speed under the curve's first key
		// time are reset to that time.
		if (float.IsNaN(_currentRadialSpeed) || _currentRadialSpeed < pitchOverRadialSpeed.keys[0].time)
		{
			_currentRadialSpeed = pitchOverRadialSpeed.keys[0].time;
		}
	}

	private void Update()
	{
		// Speed must update before pitch, and pitch before the fill check reads it.
		CalculateRadialSpeed();
		_audio.pitch = GetPitchForRadialSpeed(_currentRadialSpeed);
		// With target 1 and range 0.05 the meter fills while pitch is strictly between 0.95 and
		// 1.05.
		if (!_isClosed && Mathf.Abs(targetPitch - _audio.pitch) < targetRange)
		{
			// MoveTowards stops exactly at 1, so the check below fires on the completing frame.
			_fill = Mathf.MoveTowards(_fill, 1f, Time.deltaTime / fillTime);
			if (_fill >= 1f)
			{
				// Runs once, since _isClosed blocks this branch afterwards.
				_isClosed = true;
				if (radioStation != null)
				{
					radioStation.isActive = true;
				}
				interactable.EnableUse(false);
				// Snapped for this frame only; the next Update recomputes pitch from the frozen
				// speed.
				_audio.pitch = targetPitch;
				// Fill is already 1 here, so DisengagePlayer does not fire the Exited trigger.
				DisengagePlayer();
				if (onLocked != null)
				{
					onLocked.Trigger(TriggerState.Entered);
				}
				TriggerUsed(TriggerState.Entered);
				Sync();
			}
		}
		else if (_fill < 1f && (_isClosed || Mathf.Abs(targetPitch - _audio.pitch) > targetRange * 1.25f))
		{
			// Drains at 0.5 per second, so a nearly full meter empties in about two seconds.
			_fill = Mathf.MoveTowards(_fill, 0f, Time.deltaTime * 0.5f);
		}
		glow.intensity = _fill * 2f + 1f;
		objectGlow.intensity = _fill;
		objectGlow2.intensity = _fill;
		// Must come after CalculateRadialSpeed, which compares against the old direction.
		_currentDirection = _inputDirection;
		// Steps that are NaN or 0.01 degrees or smaller are skipped; small wheels turn twice as
		// far, e.g. speed 50 at 60 fps gives about -0.83 and -1.67 degrees.
		float wheelStep = -_currentRadialSpeed * Time.deltaTime;
		if (!float.IsNaN(wheelStep) && !(Mathf.Abs(wheelStep) <= 0.01f))
		{
			wheel.Rotate(Vector3.forward, wheelStep);
			smallWheel1.Rotate(Vector3.forward, wheelStep * 2f);
			smallWheel2.Rotate(Vector3.forward, wheelStep * 2f);
			physicalWheel.Rotate(Vector3.forward, wheelStep);
			physicalSmallWheel1.Rotate(Vector3.forward, wheelStep * 2f);
			physicalSmallWheel2.Rotate(Vector3.forward, wheelStep * 2f);
		}
	}

	public void SetInputDirection(Vector2 direction)
	{
		_inputDirection = direction;
	}

	/// <summary>
	/// Re-enables the player, global interaction and map and radio input, and tells the player
	/// character to leave this tape; reset also re-enables this tape's interactable, and Idle is
	/// crossfaded on animator layer 3.
	/// </summary>
	public void DisengagePlayer(bool reset = false)
	{
		Debug.Log("Tape Player Dis");
		PlayerCharacter.main.SetEnabled(true);
		Interactable.EnableGlobalUse(true);
		if (reset && interactable != null)
		{
			interactable.EnableUse(true);
		}
		PlayerCharacter.main.mapInputEnabled = true;
		PlayerCharacter.main.radioInputEnabled = true;
		PlayerCharacter.main.DisengageTapePlayer(this);
		// Only an unfinished tape sends Exited, so leaving early notifies the target and a locked
		// tape does not.
		if (_fill < 1f && triggerable != null)
		{
			triggerable.Trigger(TriggerState.Exited);
		}
		PlayerCharacter.main.GetComponent<Animator>().CrossFade("Idle", 0.5f, 3);
	}

	/// <summary>
	/// Ducks linked tapes, plays the open animation, starts an audio fade and sets the glows to the
	/// same fill-based intensities as Update.
	/// </summary>
	public void TurnOn()
	{
		DuckLinked(true);
		uiCanvas.GetComponent<Animator>().Play("TapePlayerOpen");
		_audio.Fade(0.5f, 0.5f);
		glow.SetIntesity(_fill * 2f + 1f, true);
		objectGlow.SetIntesity(_fill, true);
		objectGlow2.SetIntesity(_fill, true);
	}

	public void TurnOff()
	{
		DuckLinked(false);
		uiCanvas.GetComponent<Animator>().Play("TapePlayerClose");
		// A locked tape skips the fade, so its audio keeps playing at its current volume.
		if (!_isClosed)
		{
			_audio.Fade(0f, 0.25f);
		}
	}

	private void Sync()
	{
		foreach (TapePlayer linkedTape in linkedTapes)
		{
			// Matches each linked tape's playback position to this one so they play in step after
			// locking.
			linkedTape._audio.time = _audio.time;
		}
	}

	private void DuckLinked(bool duck)
	{
		foreach (TapePlayer linkedTape in linkedTapes)
		{
			if (duck)
			{
				// A quarter of each tape's captured volume, e.g. 0.8 becomes 0.2; un-ducking
				// restores the captured value.
				linkedTape._audio.volume = linkedTape._origVolume * 0.25f;
			}
			else
			{
				linkedTape._audio.volume = linkedTape._origVolume;
			}
		}
	}
}
