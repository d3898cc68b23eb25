/*
 * On entry, cross-fades this layer to a random name from idleAnimStates over 0.2 normalized time;
 * an empty list does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class RandomIdleAnimState : StateMachineBehaviour
{
	public List<string> idleAnimStates = new List<string>();

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (idleAnimStates.Count > 0)
		{
			animator.CrossFade(idleAnimStates[UnityEngine.Random.Range(0, idleAnimStates.Count)], 0.2f, layerIndex);
		}
	}
}
