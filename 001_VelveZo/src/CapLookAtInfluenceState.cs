/*
 * Passes cap to the animator's Actor through LerpLookAtCap when a state (or, with isMachine set, a
 * sub-state machine) is entered, and passes 1.0 on exit. The _entered flag pairs each enter with
 * one exit, so a repeated enter does not reapply the cap and an exit without an enter does
 * nothing.
 */
using UnityEngine;


public class CapLookAtInfluenceState : StateMachineBehaviour {
	public float cap;
	public bool isMachine = false;
	
	bool _entered = false;
	
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// Layers at weight 0.1 or below are ignored on enter; the exit still resets, because it
		// checks only _entered.
		if(!isMachine && animator.GetLayerWeight(layerIndex) > 0.1f && !_entered)
		{
			_entered = true;
			Actor actor = animator.GetComponent<Actor>();
			if(actor != null)
			{
				actor.LerpLookAtCap(cap);
			}
		}
	}
	
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if(!isMachine && _entered)
		{
			_entered = false;
			Actor actor = animator.GetComponent<Actor>();
			if(actor != null)
			{
				actor.LerpLookAtCap(1.0f);
			}
		}
	}
	
	override public void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
	{
		if(isMachine && !_entered)
		{
			_entered = true;
			Actor actor = animator.GetComponent<Actor>();
			if(actor != null)
			{
				actor.LerpLookAtCap(cap);
			}
		}
	}
	
	override public void OnStateMachineExit(Animator animator, int stateMachinePathHash)
	{
		if(isMachine && _entered)
		{
			_entered = false;
			Actor actor = animator.GetComponent<Actor>();
			if(actor != null)
			{
				actor.LerpLookAtCap(1.0f);
			}
		}
	}
}
