/*
 * Plays clip once, delay seconds after the state is entered, and, if loop is set, again each time
 * the state's animation wraps around. Each play uses a throwaway object whose AudioSource is
 * routed through MasterVolumeManager.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;

public class PlaySoundOnState : StateMachineBehaviour
{
	public AudioClip clip;

	public AudioMixerGroup mixerGroup;

	public float delay;

	public float volume = 1f;

	public bool loop;

	public TextAsset swRumble;

	public float swMulti = 0.2f;

	private float _lastTime;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		_lastTime = 0f;
		// A StateMachineBehaviour cannot run coroutines itself, so YieldHelper runs the delayed
		// play.
		YieldHelper.StartCoroutine(FireSound(delay, PlayerCharacter.main != null && animator.name == PlayerCharacter.main.name));
	}

	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (loop)
		{
			// The fractional time drops when a loop restarts, for example from 0.98 to 0.02, and
			// that drop counts as a new cycle.
			if (stateInfo.normalizedTime % 1f < _lastTime)
			{
				YieldHelper.StartCoroutine(FireSound(delay, PlayerCharacter.main != null && animator.name == PlayerCharacter.main.name));
			}
			_lastTime = stateInfo.normalizedTime % 1f;
		}
	}

	private IEnumerator FireSound(float time, bool isPlayer)
	{
		yield return new WaitForSeconds(time);
		GameObject gameObject = new GameObject("temp_audio");
		AudioSource audioSource = MasterVolumeManager.main.AttachAudioSource(gameObject, mixerGroup);
		// Lets the sound keep playing while the AudioListener is paused.
		audioSource.ignoreListenerPause = true;
		if (audioSource != null)
		{
			audioSource.PlayOneShot(clip, volume);
			// The temporary object outlives the clip by 0.2 s before it is destroyed.
			Object.Destroy(gameObject, clip.length + 0.2f);
		}
	}
}
