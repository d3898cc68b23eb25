/*
 * Turns a character half round along its nav path. On entry it faces the path direction closest to
 * its current forward. Rotation-only target matching then turns it to the opposite direction
 * between matchStart and matchEnd, while the agent follows the root motion.
 */
using VelveZo.Navigation2D;
using UnityEngine;

public class TurnAroundState : StateMachineBehaviour
{
	public float matchStart;

	public float matchEnd = 1f;

	private Actor _actorRef;

	private Quaternion _orientation = Quaternion.identity;

	private Quaternion _reverseOrientation = Quaternion.identity;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		_actorRef = animator.GetComponent<Actor>();
		Vector3 forward = animator.transform.forward;
		// Projecting forward onto the segment between the first two interpolation points keeps
		// whichever path direction the character faces more; for example, facing 30 degrees off
		// the path gives the path direction itself.
		Vector3 normalized = Vector3.Project(forward, _actorRef.agentRef.currentInterp[0].position - _actorRef.agentRef.currentInterp[1].position).normalized;
		_orientation = Quaternion.LookRotation(normalized.xz3(), Vector3.up);
		_reverseOrientation = Quaternion.LookRotation(-normalized.xz3(), Vector3.up);
		animator.transform.rotation = _orientation;
	}

	public override void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (!animator.IsInTransition(layerIndex))
		{
			if (!animator.isMatchingTarget)
			{
				// A position weight of zero means only rotation is matched.
				animator.MatchTarget(animator.transform.position, _reverseOrientation, AvatarTarget.Root, new MatchTargetWeightMask(Vector3.zero, 1f), matchStart, matchEnd);
			}
			_actorRef.agentRef.SetPositionFromCurrent(animator.rootPosition, NavMeshSurfaceType.Normal, false, false, 1f, false);
			_actorRef.transform.rotation = animator.rootRotation;
		}
		else
		{
			// During a transition the agent is given the midpoint of the current position and the
			// root-motion position.
			_actorRef.agentRef.SetPositionFromCurrent((animator.transform.position + animator.rootPosition) / 2f, NavMeshSurfaceType.Normal, false, false, 1f, false);
			_actorRef.transform.rotation = animator.rootRotation;
		}
	}
}
