using VelveZo.Navigation2D;
using UnityEngine;

public class SetMatchTargetPosition : StateMachineBehaviour
{
	public Vector3 offset = Vector3.zero;

	public NavMeshSurfaceType viableSurface = VelveZo.Navigation2D.NavMeshSurfaceType.Any;

	private NavMeshPositionData _posCache;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// Samples the nav mesh at the offset given in the character's local space, and hands the
		// point to every MatchTargetAnimState on this animator.
		MatchTargetAnimState[] behaviours = animator.GetBehaviours<MatchTargetAnimState>();
		foreach (MatchTargetAnimState matchTargetAnimState in behaviours)
		{
			NavMesh2DAgent component = ((Component)animator).GetComponent<NavMesh2DAgent>();
			if (component != null && component.navMesh != null)
			{
				// _posCache is reused between calls as the previous sample.
				matchTargetAnimState.SetTargetPos(component.navMesh.SamplePositionFromOldPosition(ref _posCache, component.currentPosData, ((Component)animator).transform.TransformPoint(offset), viableSurface, Vector3.zero, true, true, false).position);
			}
		}
	}
}
