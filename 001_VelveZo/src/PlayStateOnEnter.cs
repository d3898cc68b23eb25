/*
 * On entering the state, plays the state named anim on the layer named layer.
 */
using UnityEngine;

public class PlayStateOnEnter : StateMachineBehaviour
{
	public string anim = "";

	public string layer = "FullBody";

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		animator.Play(anim, animator.GetLayerIndex(layer));
	}
}
