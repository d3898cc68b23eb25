/*
 * Declares a state behaviour whose enter and update overrides are empty, so it changes nothing.
 */
using VelveZo.Navigation2D;
using UnityEngine;

public class SetWalkingRotation : StateMachineBehaviour
{
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
	}

	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
	}
}
