/*
 * When the animator leaves this state, resets the TutorialAnimation on the same object.
 */
using UnityEngine;

public class ResetTutorialState : StateMachineBehaviour
{
	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		animator.GetComponent<TutorialAnimation>().ResetTutorialElements();
	}
}
