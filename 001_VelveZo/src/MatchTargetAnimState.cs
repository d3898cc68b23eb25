/*
 * Drives an animator state that uses target matching to land a body part on a target set from
 * outside through SetTargetPos, SetTargetRot or SetTargetPosRot, while keeping a NavMesh2DAgent in
 * step with it. On entry it picks its timing values, either the defaults or a per-character
 * MatchTiming, and configures the agent. Each update it pins the agent to the target, runs
 * MatchTarget inside the match window, and after tweenStart eases the transform back onto a nav
 * mesh surface.
 */
using System;
using System.Collections.Generic;
using InControl;
using VelveZo.Navigation2D;
using UnityEngine;

public class MatchTargetAnimState : StateMachineBehaviour
{
	[Serializable]
	public class MatchTiming
	{
		[CharacterReference]
		public string characterID;

		[Range(0f, 1f)]
		public float matchSet;

		[Range(0f, 1f)]
		public float matchStart;

		[Range(0f, 1f)]
		public float matchEnd;

		[Range(0f, 1f)]
		public float tweenStart = 1f;

		[Range(0f, 1f)]
		public float clipLength = 1f;
	}

	[Range(0f, 1f)]
	public float tweenStart = 1f;

	[Range(0f, 1f)]
	public float clipLength = 1f;

	[Range(0f, 1f)]
	public float matchSet;

	[Range(0f, 1f)]
	public float matchStart;

	[Range(0f, 1f)]
	public float matchEnd;

	/// <summary>
	/// Working copies chosen again on each state entry; the behaviour never changes the public
	/// fields.
	/// </summary>
	private float _tweenStart = 1f;

	private float _clipLength = 1f;

	private float _matchSet;

	private float _matchStart;

	private float _matchEnd;

	private Vector3 _targetPos = Vector3.zero;

	private Quaternion _targetRot = Quaternion.identity;

	public Vector3 positionMatchWeight = Vector3.one;

	[Range(0f, 1f)]
	public float rotationMatchWeight;

	public NavMeshSurfaceType targetSurface;

	public AvatarTarget avatarTarget;

	public Vector3 projectionDir = Vector3.down;

	public NavMeshSurfaceType viableSurface = VelveZo.Navigation2D.NavMeshSurfaceType.Any;

	public bool allowAnySurfaceDuringMatch;

	private NavMesh2DAgent _agentRef;

	/// <summary>
	/// Counts non-transition update frames since entry; the agent is snapped to the target only
	/// from the second such frame.
	/// </summary>
	private int _count;

	public List<MatchTiming> altTimings = new List<MatchTiming>();

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		_matchSet = matchSet;
		_matchStart = matchStart;
		_matchEnd = matchEnd;
		_tweenStart = tweenStart;
		_clipLength = clipLength;
		// The loop has no break, so if several entries match this animator's Actor, the last one
		// wins.
		foreach (MatchTiming altTiming in altTimings)
		{
			Actor runtimeActor = CharacterDatabase.main.GetEntry(altTiming.characterID).runtimeActor;
			// Matches only when the character's live Actor and this animator's Actor are the same
			// object.
			if (runtimeActor != null && runtimeActor == animator.GetComponent<Actor>())
			{
				_matchSet = altTiming.matchSet;
				_matchStart = altTiming.matchStart;
				_matchEnd = altTiming.matchEnd;
				_tweenStart = altTiming.tweenStart;
				_clipLength = altTiming.clipLength;
			}
		}
		_agentRef = animator.GetComponent<NavMesh2DAgent>();
		if (_agentRef != null)
		{
			_agentRef.currentSurfaceTypeAllowed = viableSurface;
			_agentRef.SetProjectionDir(projectionDir);
			_count = 0;
			if (_agentRef.GetComponent<CastShadow>() != null)
			{
				_agentRef.GetComponent<CastShadow>().Enable(enable: false);
			}
			base.OnStateEnter(animator, stateInfo, layerIndex);
		}
	}

	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// Without an agent found on entry, the state does nothing on update.
		if (_agentRef == null)
		{
			return;
		}
		float normalizedTime = stateInfo.normalizedTime;
		// Example with matchSet 0.2, matchStart 0.3, matchEnd 0.6, tweenStart 0.8 and clipLength
		// 1: at 0.25 nothing is matched yet, from 0.3 to 0.6 MatchTarget runs, at 0.7 nothing
		// happens, and from 0.8 the transform is eased back.
		if (normalizedTime < _clipLength)
		{
			if (!animator.IsInTransition(0))
			{
				_count++;
				if (_count > 1)
				{
					// Keeps the agent's own position at the target while the animation carries the
					// visible body there.
					_agentRef.SetPositionFromCurrent(_targetPos, viableSurface, true, false, 1f, true);
				}
			}
			if (normalizedTime <= _matchEnd && normalizedTime >= _matchSet)
			{
				// isMatchingTarget stops MatchTarget from being restarted on every frame of the
				// window.
				if (!animator.IsInTransition(layerIndex) && !animator.isMatchingTarget && normalizedTime >= _matchStart)
				{
					animator.MatchTarget(_targetPos, _targetRot, avatarTarget, new MatchTargetWeightMask(positionMatchWeight, rotationMatchWeight), _matchStart, _matchEnd);
				}
			}
			else if (normalizedTime >= _tweenStart && !animator.IsInTransition(0))
			{
				// Projects the current position onto targetSurface, then moves the transform
				// toward it at 2 units per second and turns it toward the target rotation.
				_agentRef.SetPositionFromCurrent(animator.transform.position, targetSurface, true, false, 1f, true);
				Debug.DrawLine(_agentRef.currentPos, _agentRef.currentPos + Vector3.up, Color.red);
				animator.transform.position = Vector3.MoveTowards(animator.transform.position, _agentRef.currentPos, Time.deltaTime * 2f);
				animator.transform.rotation = Quaternion.Slerp(animator.transform.rotation, _targetRot, Time.deltaTime * 7f);
			}
		}
		base.OnStateMove(animator, stateInfo, layerIndex);
	}

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		_count = 0;
		base.OnStateExit(animator, stateInfo, layerIndex);
	}

	/// <summary>
	/// Sets the goal used by the next MatchTarget call and by the agent snap.
	/// </summary>
	public void SetTargetPosRot(Vector3 pos, Quaternion rot)
	{
		_targetPos = pos;
		_targetRot = rot;
	}

	public void SetTargetPos(Vector3 pos)
	{
		_targetPos = pos;
	}

	public void SetTargetRot(Quaternion rot)
	{
		_targetRot = rot;
	}
}
