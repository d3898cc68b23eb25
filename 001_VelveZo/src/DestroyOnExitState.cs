/*
 * Destroys the animator's whole GameObject delay seconds after this state is left.
 */
using UnityEngine;


public class DestroyOnExitState : StateMachineBehaviour {

	public float delay = 0.01f;

	override public void OnStateExit( Animator animator, AnimatorStateInfo stateInfo, int layerIndex )
	{
		Destroy( animator.gameObject, delay );
	}
}
