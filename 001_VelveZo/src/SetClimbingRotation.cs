/*
 * Every update, forces the animated object to face world +Z, upright, replacing any animated
 * rotation.
 */
using VelveZo.Navigation2D;
using UnityEngine;

public class SetClimbingRotation : StateMachineBehaviour
{
	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		animator.transform.rotation = Quaternion.LookRotation(Vector3.forward);
	}
}
