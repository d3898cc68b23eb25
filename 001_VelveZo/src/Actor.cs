/*
 * Drives a navmesh-bound character: it keeps a static registry of actors by name, hands movement
 * and facing requests to subscribers of its events, and points the head through Animator IK.
 * Update sometimes picks the latest playing speaker's head as a look target or looks away. LookAt
 * and LookAway set that target, and OnAnimatorIK eases the look weight and look point toward it on
 * each IK pass. The weight is also capped by _lookAtCap. SetLookAtCap sets the cap at once and
 * LerpLookAtCap eases it in a coroutine; each first stops a running ease. MoveInDirection bends
 * input along a two-point nav segment before raising onMove.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using VelveZo.Navigation2D;
using System;
using System.Linq;

[RequireComponent(typeof(NavMesh2DAgent))]
public class Actor : MonoBehaviour {
    public delegate void Vector3Delegate(Vector3 vector);
    public event Vector3Delegate onMove;
    public event Vector3Delegate onFaceDirection;
    public event MessageDelegate onClearMovementBuffer;

    /// <summary>
    /// Shared by all actors and keyed by actorName; a later actor with the same name replaces the
    /// earlier entry in Awake.
    /// </summary>
    private static Dictionary<string, Actor> _allActors = new Dictionary<string, Actor>();
    
    private NavMesh2DAgent _agentRef;
    private Script _runningScript;

    private Transform _targetLookAt;
    private Vector3 _currentLookAt = Vector3.zero;
    /// <summary>
    /// Current IK look weight, moved toward a goal in OnAnimatorIK; LookAt snaps the look point
    /// only while this is at or below zero.
    /// </summary>
    private float _lookAtInfluence;
    /// <summary>
    /// Set by LookAt and LookAway; Update picks no new target until more than one second after it.
    /// </summary>
    protected float _lastTimeLooked;
    protected Animator _anim;

    private bool _allowLookAnyDir = false;
    public bool optimized = false;

    protected bool _lookAtCurrentSpeaker = true;
    public string actorName = "";
    public float _idleAnimTime = 6f;

    public float initMaxSpeed = 2f;
    protected float _curMaxSpeed = 2f;

    public NavMesh2DAgent agentRef { get { return _agentRef; } }

    public virtual bool isPlayer { get { return false; } }
    public virtual bool isControllable { get { return false; } }
    public virtual bool isTraverseReady { get { return true; } }
    public virtual bool hasDestination { get { return false; } }
    public virtual float curMaxSpeed { get { return _curMaxSpeed; } }
    public bool lookAtCurrentSpeaker { get { return _lookAtCurrentSpeaker; } set { _lookAtCurrentSpeaker = value; } }
    public bool allowLookAnyDir { get { return _allowLookAnyDir; } set { _allowLookAnyDir = value; } }

    private Transform _head;
    private bool _hasHead = false;
    /// <summary>
    /// Refreshed while a speaker is playing; LookAway is only rolled for once a second or more has
    /// passed since.
    /// </summary>
    private float _timeSpeakerStopped;

    /// <summary>
    /// Targets 10 units or farther away, or more than 2 units above or below the head, are ignored
    /// unless _allowLookAnyDir is set.
    /// </summary>
    private const float LOOK_AT_DIST_LIMIT = 10f;
    /// <summary>
    /// Targets nearer than 1 unit still drive the weight but no longer move the look point.
    /// </summary>
    private const float LOOK_AT_DIST_LOWLIMIT = 1f;
    private const float LOOK_AT_YDIST_LIMIT = 2f;

    protected virtual void Awake()
    {
        _agentRef = GetComponent<NavMesh2DAgent>();
        _anim = GetComponent<Animator>();

        if (_anim == null)
            _anim = GetComponentInChildren<Animator>();

        // _head is fetched only once; GetBoneTransform gives null when no head bone is mapped, and
        // _hasHead then turns off look-at in OnAnimatorIK.
        if (_head == null)
        {
            _head = _anim.GetBoneTransform(HumanBodyBones.Head);
            _hasHead = _head != null;
        }

        if (!_allActors.ContainsKey(this.actorName))
            _allActors.Add(this.actorName, this);
        else
            _allActors[this.actorName] = this;

        _anim.SetFloat("ClimbSpeed", 1.5f);
        _anim.SetFloat("LadderClimbSpeed", 1.2f);
        _anim.SetFloat("LadderDismountSpeed", 0.75f);
    }

    protected virtual void Update()
    {
        // After a one-second pause since the last look change, each frame has a 5% chance to look
        // at a playing speaker's head. Once no speaker has been playing for a second, each frame
        // has a 1% chance to look away.
        if (_lookAtCurrentSpeaker && Time.time - _lastTimeLooked > 1f)
        {
            if (Speaker.latestSpeaker != null &&
                 Speaker.latestSpeaker.isPlaying &&
                 Speaker.latestSpeaker.GetComponent<Animator>() != null)
            {
                // An actor that is itself the speaker never looks at itself, but the timer below
                // is still refreshed.
                if (Speaker.latestSpeaker != this.GetComponent<Speaker>() && UnityEngine.Random.value >= 0.95f)
                    LookAt(Speaker.latestSpeaker.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.Head));

                _timeSpeakerStopped = Time.time;
            }
            else if (Speaker.latestSpeaker == null || !Speaker.latestSpeaker.isPlaying)
            {
                if (Time.time - _timeSpeakerStopped >= 1f && UnityEngine.Random.value >= 0.99f)
                    LookAway();
            }
        }
    }

    private void OnDestroy()
    {
        // Removes the entry only if another actor of the same name has not taken it over.
        if (GetActorWithName(actorName) == this)
            _allActors.Remove(actorName);
    }

    protected virtual void LateUpdate()
    {
        agentRef.UpdateScale();
    }

    /// <summary>
    /// Example: a target 3 units away but 2.5 units higher fails the 2-unit height rule.
    /// </summary>
    private bool ShouldLookAt(Vector3 head, Vector3 pos)
    {
        if (_allowLookAnyDir)
            return true;

        Vector3 diff = pos - head;
        return (diff.magnitude < LOOK_AT_DIST_LIMIT && Mathf.Abs(diff.y) <= LOOK_AT_YDIST_LIMIT);
    }

    private bool ShouldUpdateLookPos(Vector3 head, Vector3 pos)
    {
        Vector3 diff = pos - head;
        return diff.magnitude >= LOOK_AT_DIST_LOWLIMIT;
    }
    
    private Vector3 LookAtLerp(Transform head, Vector3 currentLookPos, Vector3 targetPos, float delta)
    {
        return Vector3.Lerp(currentLookPos, targetPos, delta);
    }

    protected virtual void OnAnimatorIK(int layerIndex)
    {
        if (!_hasHead)
            return;

        Vector3 headPos = _head.position;
        float dist = (_currentLookAt - headPos).magnitude;
        bool hasTargetLookPos = _targetLookAt != null;
        Vector3 targetLookPos = hasTargetLookPos ? _targetLookAt.position : Vector3.zero;

        // All rates are scaled by deltaTime, so they are per second.
        float multiplier = Time.deltaTime;

        if (hasTargetLookPos && ShouldLookAt(headPos, targetLookPos))
        {
            float diff = (targetLookPos - headPos).magnitude;

            // The goal weight is the smallest of the cap, 0.2, and diff/3 − 0.25 clamped to 0..1.
            // At 1.5 units the last term is 0.25, so the goal is 0.2; at 0.9 units it is 0.05; at
            // 0.75 units or less it is zero. The weight moves toward the goal at 0.2 per second.
            _lookAtInfluence = Mathf.MoveTowards(_lookAtInfluence, Mathf.Min(_lookAtCap, .2f, Mathf.Clamp01(diff / 3f - 0.25f)), multiplier * 0.2f);
        }
        else
        {
            // Without a valid target the weight fades at 0.25 per second, and the look point
            // drifts to 3 units ahead of the head along the actor's forward.
            _lookAtInfluence = Mathf.MoveTowards(_lookAtInfluence, 0f, multiplier * 0.25f);
            _currentLookAt = LookAtLerp(_head, _currentLookAt, headPos + transform.forward.normalized * 3f, multiplier * Mathf.Clamp(dist / 4f, 0.1f, 1f));
        }

        // For targets at least 1 unit away the look point also lerps toward the target. The lerp
        // fraction is deltaTime times dist/4, clamped to 0.1..1, so a look point 2 units from the
        // head closes deltaTime × 0.5 of the gap.
        if (hasTargetLookPos && ShouldLookAt(headPos, targetLookPos) && ShouldUpdateLookPos(headPos, targetLookPos))
        {
            float diff = (targetLookPos - headPos).magnitude;

            _lookAtInfluence = Mathf.MoveTowards(_lookAtInfluence, Mathf.Min(_lookAtCap, .2f, Mathf.Clamp01(diff / 3f - 0.25f)), multiplier * 0.2f);
            _currentLookAt = LookAtLerp(_head, _currentLookAt, targetLookPos, multiplier * Mathf.Clamp(dist / 4f, 0.1f, 1f));
        }
        
        _anim.SetLookAtPosition(_currentLookAt);
        _anim.SetLookAtWeight(_lookAtInfluence);
    }

    public void SetMatchPosition(Transform targetTransform)
    {
        // Hands the transform's position and rotation to every MatchTargetAnimState behaviour on
        // the Animator.
        var matchStates = _anim.GetBehaviours<MatchTargetAnimState>();
        for(int i = 0; i < matchStates.Length; i++)
        {
            matchStates[i].SetTargetPosRot(targetTransform.position, targetTransform.rotation);
        }
    }

    public virtual void SetMaxSpeed(float speed)
    {
        _curMaxSpeed = speed;
    }
    
    /// <summary>
    /// Returns null for names that are not registered.
    /// </summary>
    public static Actor GetActorWithName(string actor)
    {
        if (_allActors.ContainsKey(actor))
            return _allActors[actor];
        else
            return null;
    }

    public void FaceDirection(Vector3 direction)
    {
        // Subscribers take over facing; the transform is only turned directly when there are none.
        if(onFaceDirection != null)
            onFaceDirection(direction);
        else
        {
            transform.forward = direction;
        }
    }
        
    public void MoveInDirection(Vector3 direction)
    {
        // Input longer than 1 is normalized, so its magnitude carries analog speed up to 1.
        if (direction.sqrMagnitude > 1f)
            direction = direction.normalized;

        Vector3 finalDirection = direction;

        // With exactly two interpolation points the move follows that segment: it is flipped to
        // point the same way as the input and kept at the input's length. It becomes zero when its
        // dot with the input is 0.25 or less, that is, about 75.5 degrees or more off.
        if (agentRef.currentInterp.Count == 2)
        {
            Vector3 newNavDirection = (agentRef.currentInterp[1].position - agentRef.currentInterp[0].position).normalized
                                        * (direction.magnitude);

            if (Vector3.Dot(finalDirection.normalized, newNavDirection.normalized) < 0)
                newNavDirection = -newNavDirection;

            if (Vector3.Dot(newNavDirection.normalized, direction.normalized) > 0.25f)
                finalDirection = newNavDirection;
            else
                finalDirection = Vector3.zero;
        }

        if (onMove != null)
            onMove(finalDirection);
    }

    public void ClearMovementBuffer()
    {
        if(onClearMovementBuffer != null)
        {
            onClearMovementBuffer();
        }
    }
    
    public void LookAt(Transform locator)
    {
        if (locator == null)
        {
            Debug.LogError("Locator passed to LookAt on '" + gameObject.name + "' is null!");
            return;
        }

        _targetLookAt = locator;
        _lastTimeLooked = Time.time;

        // With no weight applied yet, the look point jumps straight to the target instead of
        // sweeping from its old spot.
        if (_lookAtInfluence <= 0)
            _currentLookAt = locator.position;
    }

    public void LookAway()
    {
        _lastTimeLooked = Time.time;

        _targetLookAt = null;
    }

    /// <summary>
    /// Upper bound on the look weight; OnAnimatorIK applies it alongside the fixed 0.2 ceiling.
    /// </summary>
    private float _lookAtCap = 1f;
    public void SetLookAtCap(float cap)
    {
        if (_lookAtRoutine != null)
            StopCoroutine(_lookAtRoutine);

        _lookAtCap = cap;
    }
    private Coroutine _lookAtRoutine;

    public void LerpLookAtCap(float cap)
    {
        if (_lookAtRoutine != null)
            StopCoroutine(_lookAtRoutine);

        _lookAtRoutine = StartCoroutine(_LerpLookAtCap(cap));
    }

    private IEnumerator _LerpLookAtCap(float cap)
    {
        // Each frame closes 5 × deltaTime of the gap; the loop ends when _lookAtCap equals cap
        // exactly.
        while(_lookAtCap != cap)
        {
            _lookAtCap = Mathf.Lerp(_lookAtCap, cap, Time.deltaTime * 5f);
            yield return null;
        }
    }
}
