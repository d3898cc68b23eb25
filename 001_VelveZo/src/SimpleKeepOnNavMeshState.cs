/*
 * On each root-motion step, passes the animator's root position to the Actor's agent, constrained
 * to viableSurface, and copies the root rotation onto the agent's transform. Nothing happens
 * without an Actor.
 */
using VelveZo.Navigation2D;
using UnityEngine;

public class SimpleKeepOnNavMeshState : StateMachineBehaviour
{
	private Actor _actorRef;

	public NavMeshSurfaceType viableSurface;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		_actorRef = animator.GetComponent<Actor>();
	}

	public override void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (_actorRef != null)
		{
			_actorRef.agentRef.SetPositionFromCurrent(animator.rootPosition, viableSurface, false, true, 1f, true);
			_actorRef.agentRef.transform.rotation = animator.rootRotation;
		}
	}
}
