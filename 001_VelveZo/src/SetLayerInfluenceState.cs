/*
 * Sets the weight of the layer named layer to influence, either when a state is entered or, with
 * isMachine set, when a sub-state machine is entered.
 */
using System.Collections;
using UnityEngine;

public class SetLayerInfluenceState : StateMachineBehaviour
{
	public string layer = "";

	public float influence = 1f;

	public bool isMachine;

	private int _layerIndex;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// In state mode it acts only while this behaviour's own layer has weight above 0.1, so a
		// faded-out layer leaves the target layer alone.
		if (!isMachine && animator.GetLayerWeight(layerIndex) > 0.1f)
		{
			_layerIndex = animator.GetLayerIndex(layer);
			// GetLayerIndex returns -1 for a name that does not exist.
			if (_layerIndex >= 0)
			{
				animator.SetLayerWeight(_layerIndex, influence);
			}
		}
	}

	public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
	{
		if (isMachine)
		{
			_layerIndex = animator.GetLayerIndex(layer);
			animator.SetLayerWeight(_layerIndex, influence);
		}
	}

	private IEnumerator FadeWeight(Animator animator, int layerIndex, float from, float to, float time)
	{
		float t = 0f;
		while (t < 1f)
		{
			if (time == 0f)
			{
				t = 1f;
			}
			else
			{
				t = Mathf.MoveTowards(t, 1f, Time.deltaTime / time);
			}
			animator.SetLayerWeight(layerIndex, Mathf.Lerp(from, to, t));
			yield return null;
		}
	}
}
