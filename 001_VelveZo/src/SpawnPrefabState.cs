/*
 * When the state is entered, waits delay seconds, then spawns prefab at a humanoid bone, facing
 * relativeDir converted from the animator's local space to world space.
 */
using System.Collections;
using UnityEngine;

public class SpawnPrefabState : StateMachineBehaviour
{
	public GameObject prefab;

	public float delay = 0.5f;

	public HumanBodyBones bone = HumanBodyBones.RightHand;

	public Vector3 relativeDir = Vector3.forward;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		YieldHelper.StartCoroutine(SpawnDelayed(animator));
	}

	private IEnumerator SpawnDelayed(Animator animator)
	{
		yield return new WaitForSeconds(delay);
		Transform boneTransform = animator.GetBoneTransform(bone);
		// Nothing spawns when no transform exists for the bone.
		if (boneTransform != null)
		{
			Object.Instantiate(prefab, boneTransform.position, Quaternion.LookRotation(animator.transform.TransformDirection(relativeDir)));
		}
	}
}
