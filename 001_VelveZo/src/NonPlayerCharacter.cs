using UnityEngine;
using VelveZo.Navigation2D;

/// <summary>
/// Walks the actor along paths planned on the 2D nav mesh, by feeding the planned direction to
/// MoveInDirection each frame. Also follows a target, or walks ahead of one toward a destination.
/// </summary>
public class NonPlayerCharacter : Actor
{
    protected NavMesh2DNavigator _navigator;
    protected Vector3 _currentDestination;
    protected float _destTimeoutStart;
    protected bool _isMoving;
    /// <summary>
    /// Arrival radius: within it of the destination the character stops.
    /// </summary>
    protected float _minDist = 0.3f;

    private NavMeshPositionData _targetPosCache;

    private Transform _followTarget;
    private float _followMinDist;
    private float _followMaxDist;
    private bool _useWaypoints;

    private bool _walkAhead;
    private Vector3 _walkAheadDestination;
    private float _walkAheadDist;
    private NavMesh2DNavigator _walkAheadNavigator;
    private float _nextWalkAheadPlan;

    /// <summary>
    /// The lead point along the follower's route is replanned at most this often.
    /// </summary>
    private const float WALK_AHEAD_PLAN_INTERVAL = 0.5f;

    public bool isMoving { get { return _isMoving; } }

    public override bool hasDestination { get { return _isMoving && _navigator.isPathSet; } }

    /// <summary>
    /// Climbs and root-animation traversals are taken only while walking a path.
    /// </summary>
    public override bool isTraverseReady { get { return _isMoving && _navigator.isPathSet; } }

    protected override void Awake()
    {
        // The navigator exists before base.Awake, because overrides of isTraverseReady read it.
        NavMesh2DAgent agent = GetComponent<NavMesh2DAgent>();
        NavMesh2D navMesh = (agent != null && agent.navMesh != null) ? agent.navMesh : FindObjectOfType<NavMesh2D>();
        _navigator = new NavMesh2DNavigator(navMesh);
        _walkAheadNavigator = new NavMesh2DNavigator(navMesh);

        base.Awake();

        _curMaxSpeed = initMaxSpeed;
        _currentDestination = transform.position;
    }

    protected override void Update()
    {
        base.Update();

        UpdateMovement();
        FollowPath();
    }

    /// <summary>
    /// Updates the follow and walk-ahead targets, and ends the walk once the destination is
    /// within the arrival radius.
    /// </summary>
    public void UpdateMovement()
    {
        if (_followTarget != null)
        {
            if (_walkAhead)
                UpdateWalkAhead();
            else
                UpdateFollow();
        }

        if (_isMoving && (_currentDestination - transform.position).magnitude < _minDist)
            Stop();
    }

    /// <summary>
    /// Steers along the planned path: each construct centre reached advances the path, and the
    /// last stretch heads straight for the target.
    /// </summary>
    private void FollowPath()
    {
        if (!_isMoving || !_navigator.isPathSet || agentRef.navMesh == null)
            return;

        _navigator.UpdatePathHead(agentRef.currentPosData);

        NavMesh2DConstruct next = _navigator.GetNextNode();
        if (next != null)
        {
            // Placed 0.01 past a reached centre toward the next one, so it does not stay on it.
            if ((next.position - transform.position).magnitude < 0.05f)
            {
                Vector3 pos = next.position;
                _navigator.AdvanceNode();
                agentRef.Place(pos + (_navigator.GetNextPosition() - pos).normalized * 0.01f);
            }
            MoveInDirection(_navigator.GetCurrentDirection());
        }
        else
        {
            Vector3 diff = _navigator.GetTargetPos().position - agentRef.currentPos;
            if (diff.magnitude < _minDist)
                Stop();
            else
                MoveInDirection(diff.normalized);
        }
    }

    public void Stop()
    {
        _navigator.ClearPath();
        _isMoving = false;
        _destTimeoutStart = 0;
    }

    public void SetDestination(Vector3 destination)
    {
        SetDestination(destination, true, NavMeshSurfaceType.Any);
    }

    /// <summary>
    /// Plans a path at once from the current position to the point of the given surface type
    /// nearest the destination. stopFollow ends any follow first; follow updates pass false.
    /// </summary>
    public void SetDestination(Vector3 destination, bool stopFollow, NavMeshSurfaceType surfaceAllowed)
    {
        if (stopFollow)
            StopFollow();

        _destTimeoutStart = 0;

        if (agentRef == null || agentRef.navMesh == null)
        {
            _currentDestination = destination;
            _isMoving = false;
            return;
        }

        NavMeshPositionData target = agentRef.navMesh.SamplePosition(ref _targetPosCache, destination, surfaceAllowed, agentRef.projectionDir, true);
        _currentDestination = target.position;

        // A destination inside the arrival radius halts the character where it is.
        if ((_currentDestination - transform.position).magnitude < _minDist)
        {
            Stop();
            return;
        }

        _navigator.SetPathFromTo(agentRef.currentPosData, target);
        _isMoving = true;
    }

    public Vector3 GetDestination()
    {
        return _currentDestination;
    }

    /// <summary>
    /// Moves the destination to the node nearest the position that has a Normal link, and returns
    /// that node's position (the position itself when there is none).
    /// </summary>
    public Vector3 GetClosestNormalNode(Vector3 position)
    {
        NavMesh2D navMesh = agentRef.navMesh;
        if (navMesh == null)
            return position;

        NavMesh2DNode closest = null;
        float minDist = float.MaxValue;
        for (int i = 0; i < navMesh.nodeCount; i++)
        {
            NavMesh2DNode node = navMesh.GetNode(i);
            float dist = (node.position - position).sqrMagnitude;
            if (dist >= minDist)
                continue;

            for (int j = 0; j < node.linkCount; j++)
            {
                if (node.GetLinkType(j) == NavMeshSurfaceType.Normal)
                {
                    closest = node;
                    minDist = dist;
                    break;
                }
            }
        }

        if (closest == null)
            return position;

        SetDestination(closest.position, false, NavMeshSurfaceType.Normal);
        return closest.position;
    }

    /// <summary>
    /// Follows the target: once it is farther than maxDist, walks to minDist from it.
    /// </summary>
    public void SetFollow(Transform target, float minDist, float maxDist)
    {
        _followTarget = target;
        _followMinDist = minDist;
        _followMaxDist = Mathf.Max(minDist, maxDist);
        _walkAhead = false;
    }

    /// <summary>
    /// With waypoints on, follow goals move to the waypoint nearest them if it lies within maxDist
    /// of the followed target.
    /// </summary>
    public void SetUseWaypoints(bool useWaypoints)
    {
        _useWaypoints = useWaypoints;
    }

    /// <summary>
    /// Leads the follower toward the destination, keeping aheadDist ahead of it along its route,
    /// and replanning only when the lead point is more than maxDist - minDist from the current
    /// goal.
    /// </summary>
    public void SetWalkAhead(Transform follow, Vector3 destination, float minDist, float maxDist, float aheadDist)
    {
        SetFollow(follow, minDist, maxDist);
        _walkAhead = true;
        _walkAheadDestination = destination;
        _walkAheadDist = aheadDist;
        _nextWalkAheadPlan = 0;
    }

    public void StopFollow()
    {
        if (_followTarget != null)
        {
            _followTarget = null;
            _walkAhead = false;
            Stop();
        }
    }

    private float replanDistance { get { return Mathf.Max(_followMaxDist - _followMinDist, 1f); } }

    private void UpdateFollow()
    {
        Vector3 leader = _followTarget.position;
        float dist = (leader - transform.position).magnitude;

        if (dist > _followMaxDist)
        {
            Vector3 goal = leader + (transform.position - leader).normalized * _followMinDist;
            goal = ApplyWaypoints(goal, leader);
            if (!_isMoving || (goal - _currentDestination).magnitude > replanDistance)
                SetDestination(goal, false, NavMeshSurfaceType.Any);
        }
        else if (_isMoving && dist < _followMinDist)
        {
            Stop();
        }
    }

    private void UpdateWalkAhead()
    {
        if (Time.time < _nextWalkAheadPlan || agentRef.navMesh == null)
            return;
        _nextWalkAheadPlan = Time.time + WALK_AHEAD_PLAN_INTERVAL;

        Vector3 follower = _followTarget.position;
        NavMeshPositionData from = agentRef.navMesh.SamplePosition(ref _targetPosCache, follower, NavMeshSurfaceType.Any, agentRef.projectionDir, true);
        NavMeshPositionData to = agentRef.navMesh.SamplePosition(ref _targetPosCache, _walkAheadDestination, NavMeshSurfaceType.Any, agentRef.projectionDir, true);
        _walkAheadNavigator.SetPathFromTo(from, to);

        Vector3 lead = to.position;
        if (_walkAheadNavigator.approxDistance > _walkAheadDist && _walkAheadNavigator.nodeCount > 0)
        {
            bool needRecalculate;
            lead = _walkAheadNavigator.GetPointAtDistanceAlongPath(_walkAheadDist, follower, out needRecalculate);
            // The route's constructs ran out short of aheadDist: the lead goes on toward the destination.
            if (lead == _walkAheadNavigator.LastNode.position)
                lead = Vector3.MoveTowards(follower, to.position, _walkAheadDist);
        }
        lead = ApplyWaypoints(lead, lead);

        // Already nearer the destination than the lead point: it waits for the follower.
        if ((transform.position - _walkAheadDestination).magnitude <= (lead - _walkAheadDestination).magnitude)
        {
            if (_isMoving)
                Stop();
            return;
        }
        if ((lead - transform.position).magnitude < _minDist)
            return;
        if (!_isMoving || (lead - _currentDestination).magnitude > replanDistance)
            SetDestination(lead, false, NavMeshSurfaceType.Any);
    }

    private Vector3 ApplyWaypoints(Vector3 goal, Vector3 leader)
    {
        if (!_useWaypoints || !Waypoint.sceneHasWaypoints)
            return goal;

        Waypoint waypoint = Waypoint.GetClosestWaypointTo(goal);
        if (waypoint != null && (waypoint.transform.position - leader).magnitude <= _followMaxDist)
            return waypoint.transform.position;
        return goal;
    }
}
