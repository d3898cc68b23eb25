/*
 * On entry, samples the nav mesh on viableSurface at offset, taken in the animator's local space.
 * It then passes the resulting position as the target to every MatchTargetAnimState on the same
 * animator. Nothing happens without an agent that has a nav mesh.
 */
using VelveZo.Navigation2D;
using UnityEngine;

public class SetMatchTargetPosition : StateMachineBehaviour
{
	public Vector3 offset = Vector3.zero;

	public NavMeshSurfaceType viableSurface = VelveZo.Navigation2D.NavMeshSurfaceType.Any;

	private NavMeshPositionData _posCache;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		MatchTargetAnimState[] behaviours = animator.GetBehaviours<MatchTargetAnimState>();
		foreach (MatchTargetAnimState matchTargetAnimState in behaviours)
		{
			NavMesh2DAgent agent = animator.GetComponent<NavMesh2DAgent>();
			if (agent != null && agent.navMesh != null)
			{
				matchTargetAnimState.SetTargetPos(agent.navMesh.SamplePositionFromOldPosition(ref _posCache, agent.currentPosData, animator.transform.TransformPoint(offset), viableSurface, Vector3.zero, true, true, false).position);
			}
		}
	}
}
