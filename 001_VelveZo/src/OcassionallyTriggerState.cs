/*
 * While the state is active, fires the PersistentAction trigger with a random AnimIndex at random
 * intervals of minTime to maxTime seconds, and waits while the Speaker is playing.
 */
using UnityEngine;

public class OcassionallyTriggerState : StateMachineBehaviour
{
	public float minTime = 10f;

	public float maxTime = 20f;

	public int maxVariation;

	public bool avoidWhileSpeaking = true;

	private float _nextTime;

	private Speaker _speaker;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		_nextTime = Time.time + UnityEngine.Random.Range(minTime, maxTime);
		_speaker = animator.GetComponent<Speaker>();
	}

	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (!(Time.time < _nextTime))
		{
			if (_speaker != null && _speaker.isPlaying && avoidWhileSpeaking)
			{
				// Postpones by half of minTime, for example 5 s with the default 10, then checks
				// again.
				_nextTime += minTime / 2f;
				return;
			}
			// The integer Range excludes its upper bound, so maxVariation 3 gives 0, 1 or 2.
			animator.SetInteger("AnimIndex", UnityEngine.Random.Range(0, maxVariation));
			animator.SetTrigger("PersistentAction");
			_nextTime = Time.time + UnityEngine.Random.Range(minTime, maxTime);
		}
	}
}
