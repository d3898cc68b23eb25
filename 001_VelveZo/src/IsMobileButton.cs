/*
 * Keeps the animator's IsMobile bool equal to whether the control mode is Touch, setting it on
 * entering the state.
 */
using UnityEngine;
using Oxenfree;

public class IsMobileButton : StateMachineBehaviour
{
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		animator.SetBool("IsMobile", ControlModeManager.main.controlMode == ControlMode.Touch);
	}

	/// <summary>
	/// Evaluated again every update while in the state, so a mode switch mid-state is picked up.
	/// </summary>
	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		animator.SetBool("IsMobile", ControlModeManager.main.controlMode == ControlMode.Touch);
	}
}
