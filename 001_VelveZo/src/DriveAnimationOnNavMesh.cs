/*
 * Moves an Actor across a 2D navigation mesh while its animator state runs and feeds the resulting
 * velocity back into animator parameters. OnStateEnter subscribes to the Actor's move,
 * face-direction and clear-buffer events, which store the latest input direction, and OnStateExit
 * unsubscribes them. Each OnStateMove smooths velocity toward that input, limits it by what the
 * nav mesh allows, rotates the character, places the agent from root motion, updates incline, and
 * tests one probe for a surface-type change. A change goes to OnSurfaceTypeTransition, which
 * starts climb, root-animation or normal transitions and can set _used to stop all driving until
 * the next enter.
 */
using UnityEngine;
using System.Collections.Generic;

using VelveZo.Navigation2D;
using Oxenfree;


public class DriveAnimationOnNavMesh : StateMachineBehaviour {

	/// <summary>
	/// A point in actor-local space that is sampled on the nav mesh; when the surface found there
	/// has surfaceType and passes the checks in OnStateMove, a surface transition starts.
	/// </summary>
	[System.Serializable]
	public class Nav2DProbe
	{
		public NavMeshSurfaceType surfaceType;
		public bool requireForward;
		public bool useAIOffset;
		public Vector3 offset = Vector3.zero;
		public bool requireButtonPress = true;
		public Vector3 aiOffset = Vector3.zero;
	}

	public NavMeshSurfaceType viableSurface = NavMeshSurfaceType.Normal;
	public bool enableShadow = true;
	public bool controlRotation = true;
	public bool crawl = false; // WARNING. Don't use this unless you mean it
	public bool staggerInput = false;
	
	/// <summary>
	/// Found on the animator at each enter; when it is null every callback returns at once.
	/// </summary>
	Actor _actorRef;
	
	Animator _animator;
	
	Vector3 _lastAdjustedPos = Vector3.zero;
	Vector3 _curInputDirection = Vector3.zero;
	
	/// <summary>
	/// When controlRotation is on, speed is applied along this vector rather than along the raw
	/// input; reset to the animator's forward on each enter.
	/// </summary>
	Vector3 _currentDirection = Vector3.right;
	Vector3 _currentVelocity = Vector3.zero;
	/// <summary>
	/// Velocity carried into the next enter, set by the turn-around trigger and every frame in
	/// stagger mode, then consumed and cleared in OnStateEnter.
	/// </summary>
	Vector3 _savedVelocity = Vector3.zero;
	
	/// <summary>
	/// Fractional part of the state's normalized time, so it runs from 0 up to just below 1 within
	/// each loop.
	/// </summary>
	float _normTime;
	
	/// <summary>
	/// Previous _normTime seen by OnMove; when it is larger than the current value the clip has
	/// wrapped.
	/// </summary>
	float _lastNormTime = 1.0f;
	
	NavMeshSurfaceType _currentValidSurface;
	
	/// <summary>
	/// Once true, OnStateMove does nothing until the next OnStateEnter; set after a turn-around, a
	/// climb start or a root-animation transition.
	/// </summary>
	bool _used = false;
	
	/// <summary>
	/// Round-robin position so only one probe is sampled per frame.
	/// </summary>
	int _probeIndex = 0;
	
	public List<Nav2DProbe> probes = new List<Nav2DProbe>();
	
	/// <summary>
	/// Buffers passed by ref to the nav mesh sampling calls and reused on every frame.
	/// </summary>
	NavMeshPositionData _probeCache = new NavMeshPositionData();
	NavMeshPositionData _probeCache2 = new NavMeshPositionData();
	
	List<NavMesh2DNode> _nodeCache = new List<NavMesh2DNode>(3);
	
	/// <summary>
	/// Hashes computed once per instance; OnStateEnter sets the same parameters by their string
	/// names.
	/// </summary>
	int inputSpeedHash = Animator.StringToHash( "InputSpeed" );
	int  xDirHash = Animator.StringToHash( "xDirection" );
	int  yDirHash = Animator.StringToHash( "yDirection" );
	int  zDirHash = Animator.StringToHash( "zDirection" );
	
	int footInclineHash = Animator.StringToHash( "FootIncline" );
	int inclineHash = Animator.StringToHash( "Incline" );

	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		_animator = animator;
		_actorRef = animator.GetComponent<Actor>();
		
		if( _actorRef == null ) return;

		_lastAdjustedPos = _actorRef.transform.position;
		_used = false;
		
		
		// Restores the velocity saved before a turn-around, so movement continues at the speed it
		// had.
		_currentVelocity = _savedVelocity;
		_savedVelocity = Vector3.zero;
		_currentDirection = animator.transform.forward.normalized;
		
		// Stagger mode always starts from rest: the movement parameters and both velocities are
		// zeroed.
		if( staggerInput )
		{
				_animator.SetFloat( "InputSpeed", 0.0f );
				_animator.SetFloat( "xDirection", 0.0f );
				_animator.SetFloat( "yDirection", 0.0f );
				_animator.SetFloat( "zDirection", 0.0f );
				
			_currentVelocity = Vector3.zero;
			_savedVelocity = Vector3.zero;
		}

		_currentValidSurface = viableSurface;
		
		// Restricts the agent to this state's surface until a transition changes it.
		_actorRef.agentRef.currentSurfaceTypeAllowed = _currentValidSurface;
		
		
		// These handlers are removed again in OnStateExit.
		_actorRef.onMove += OnMove;
		_actorRef.onFaceDirection += OnFaceDirection;
		_actorRef.onClearMovementBuffer += OnClearMovementBuffer;
		
		if( animator.GetComponent<CastShadow>() != null )
		{
			animator.GetComponent<CastShadow>().Enable( enableShadow );
		}
		
	}
	
	void OnMove( Vector3 dir )
	{
		if( _actorRef == null ) return;

		// Normal input is stored as given and cleared at the end of each OnStateMove, so it counts
		// for one frame only.
		if( !staggerInput )
		{
			_curInputDirection = dir;
		}
		else
		{
		
			// Stagger input changes only when the clip has wrapped or is past 95% of its loop, and
			// is kept between frames otherwise.
			if( _lastNormTime > _normTime || _normTime >= 0.95f )
			{	// snap directional input to 8 cardinal directions
				// Components above one third become ±1 and smaller ones 0: 0.3 gives 0.45, rounded
				// to 0; 0.5 gives 0.75, rounded to 1. A diagonal (1,1) is then clamped to about
				// (0.707, 0.707).
				_curInputDirection.x = Mathf.Clamp( Mathf.Round( dir.x * 1.5f ), -1.0f, 1.0f );
				_curInputDirection.y = Mathf.Clamp( Mathf.Round( dir.y * 1.5f ), -1.0f, 1.0f );
				_curInputDirection = Vector3.ClampMagnitude( _curInputDirection, 1.0f );
			}
			
			_lastNormTime = _normTime;
			
		}
	}
	
	void OnFaceDirection( Vector3 dir )
	{
		// Overwrites the input in both modes, without stagger snapping.
		_curInputDirection = dir;
	}
	
	void OnClearMovementBuffer()
	{
		// On climb surfaces the buffered input survives a clear.
		if( _currentValidSurface != NavMeshSurfaceType.Climb )
		{
			_curInputDirection = Vector3.zero;
		}
	}
	

	override public void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		base.OnStateMove(animator, stateInfo, layerIndex);
		
		float deltaTime = Time.deltaTime;
		
		if( _actorRef == null ) return;

		// Driving stops once a transition has set _used or while the agent is disabled.
		if( _used || !_actorRef.agentRef.enabled ) return;

		_normTime = stateInfo.normalizedTime % 1.0f;
		
		// Lerp rate per second: at 60 frames per second, rate 5 closes about 8% of the remaining
		// gap each frame and the stagger rate of 15 about 25%.
		float finalSpeed = 5.0f;

		if( staggerInput ) finalSpeed = 15.0f;
		
		
		Vector3 lastVelocity = _currentVelocity;

		float inputMagnitude = _curInputDirection.magnitude;
		
		float curVelocityMagnitude = _currentVelocity.magnitude;
		
		if( controlRotation )
		{	// Some calculations for calculating the velocity that depends on whether or not we are controlling the rotation of the character
			// Only the speed is smoothed here, along _currentDirection; slowing down uses a rate
			// 1.25 times lower than speeding up.
			if( inputMagnitude * _actorRef.curMaxSpeed > curVelocityMagnitude )
			{
				_currentVelocity = _currentDirection * Mathf.Lerp ( curVelocityMagnitude, inputMagnitude * _actorRef.curMaxSpeed, deltaTime * finalSpeed );
			}
			else
			{
				_currentVelocity = _currentDirection * Mathf.Lerp ( curVelocityMagnitude, inputMagnitude * _actorRef.curMaxSpeed, deltaTime * finalSpeed / 1.25f );
			}
		}
		else
		{
			// Without rotation control the velocity vector itself slerps toward input times max
			// speed, so it can also change direction.
			_currentVelocity = Vector3.Slerp( _currentVelocity, _curInputDirection * _actorRef.curMaxSpeed, deltaTime * finalSpeed );
		}
		
		Vector3 displacement = _currentVelocity * deltaTime;
		
		curVelocityMagnitude = _currentVelocity.magnitude;
		
		NavMeshPositionData data;
		
		// Below 0.01 units per second the nav mesh is not sampled and the agent's current position
		// data is reused.
		if( displacement.magnitude < 0.01f * deltaTime )
		{
			data = _actorRef.agentRef.currentPosData;
		}
		else
		{
			data = _actorRef.agentRef.navMesh.SampleMovementFromPosition( ref _probeCache, _actorRef.agentRef.currentPosData, displacement, _currentValidSurface, _actorRef.agentRef.projectionDir, true, true, false );
		}
	
		// The step the nav mesh actually permits this frame, which can be shorter than
		// displacement when movement is blocked.
		Vector3 adjustedPositionDif = data.position - _actorRef.agentRef.currentPos;

		// Speed is limited to twice the permitted step per second: a 0.02 step over a 0.02 s frame
		// allows at most 2 units per second.
		Vector3 maxVelocity = Vector3.ClampMagnitude( _currentVelocity, adjustedPositionDif.magnitude * 2.0f / deltaTime );
		
		
		// When that limit is lower than the current speed, velocity eases from last frame's value
		// toward it at rate 10 instead of dropping at once.
		if( maxVelocity.magnitude < curVelocityMagnitude - 0.01f )
		{
			_currentVelocity = Vector3.Slerp( lastVelocity, maxVelocity, deltaTime * 10.0f );
			curVelocityMagnitude = _currentVelocity.magnitude;
		}
	
		// Scaled so that 1 means the Actor's current maximum speed.
		Vector3 animatorVelocity = _currentVelocity / _actorRef.curMaxSpeed;
		
		// Facing updates only for input above 0.1; on climb surfaces the direction is always world
		// forward.
		if( inputMagnitude > 0.1f )
		{
			if( crawl )
			{
				_currentDirection = _curInputDirection.normalized;
			}
			else if( _currentValidSurface == NavMeshSurfaceType.Climb )
			{
				_currentDirection = Vector3.forward;
			}
			else
			{
				_currentDirection = _curInputDirection.normalized;
			}
			
			if( controlRotation )
			{
				if ( MathExtensions.xz3( _currentDirection ).magnitude > 0.1f )
				{
					// In touch mode the player character turns at rate 10 and others at 4; other
					// control modes always use 4.
					if( ControlModeManager.main.controlMode == ControlMode.Touch )
					{
						if( PlayerCharacter.main != null && _actorRef.actorName == PlayerCharacter.main.actorName )
						{
							animator.transform.rotation = Quaternion.Slerp( animator.transform.rotation, Quaternion.LookRotation( MathExtensions.xz3( _currentDirection ) ), Time.deltaTime * 10.0f );
						}
						else
						{
							animator.transform.rotation = Quaternion.Slerp( animator.transform.rotation, Quaternion.LookRotation( MathExtensions.xz3( _currentDirection ) ), Time.deltaTime * 4.0f );
						}
					}
					else
					{
						animator.transform.rotation = Quaternion.Slerp( animator.transform.rotation, Quaternion.LookRotation( MathExtensions.xz3( _currentDirection ) ), deltaTime * 4.0f );
					}
				}
			}
			
		}
		else if( controlRotation )
		{
			// With no input, a two-node interp and speed under 0.5, the character turns toward its
			// direction shifted 0.75 toward -Z, then skips the regular turn below.
			if( _currentValidSurface != NavMeshSurfaceType.Climb && _currentValidSurface != NavMeshSurfaceType.RootAnimation )
			{
				if( _actorRef.agentRef.currentInterp.Count == 2 && curVelocityMagnitude < 0.5f )
				{	// drive towards a slope if we are in an interp and barely moving
				
				
					animator.transform.rotation = Quaternion.Slerp( animator.transform.rotation, Quaternion.LookRotation( MathExtensions.xz3( _currentDirection ) - Vector3.forward * 0.75f ), deltaTime * 6.0f );
					
					goto skipRotation;
				}	
			}
			// LookRotation needs a nonzero vector, so a purely vertical direction leaves the
			// rotation unchanged.
			if( MathExtensions.xz3( _currentDirection ).sqrMagnitude > Mathf.Epsilon )
			{
				animator.transform.rotation = Quaternion.Slerp( animator.transform.rotation, Quaternion.LookRotation( MathExtensions.xz3( _currentDirection ) ), deltaTime * 10.0f );
			}
		}
		
		skipRotation: ;
		
		if( _animator != null )
		{
			// Crawling on a surface other than this state's own sets only InputSpeed, always to 4.
			if( !crawl || _currentValidSurface == viableSurface )
			{
				_animator.SetFloat( inputSpeedHash, curVelocityMagnitude );
				_animator.SetFloat( xDirHash, animatorVelocity.x );
				_animator.SetFloat( yDirHash, animatorVelocity.y );
				_animator.SetFloat( zDirHash, animatorVelocity.z );
			}
			else
			{	// unless otherwise specified, dragging
				_animator.SetFloat( inputSpeedHash, 4.0f );
			}
		}
		
		// Foot incline setup
		NavMesh2DConstruct constr = _actorRef.agentRef.navMesh.GetConstructForNodes( _actorRef.agentRef.currentInterp );
		// FootIncline is 0 on stair constructs and 1 on any other construct; without a construct
		// it keeps its value.
		if( constr != null )
		{
			_animator.SetFloat( footInclineHash, constr.isStairs ? 0.0f : 1.0f );
		}
		
		// Turn-around fires on a two-node interp when the dot product of facing and raw input is
		// below -0.25 (for full-length input, more than about 104 degrees apart), horizontal speed
		// is above 3 and |Incline| is below 0.5.
		if( controlRotation && _actorRef.isControllable && !_used && !crawl )
		{
			if( _actorRef.agentRef.currentInterp.Count == 2 )
			{
				if( Vector3.Dot( animator.transform.forward.normalized, _curInputDirection ) < -0.25f )
				{
					if( MathExtensions.xz3( _currentVelocity ).magnitude > 3.0f && Mathf.Abs( animator.GetFloat( "Incline" ) ) < 0.50f )
					{
						_savedVelocity = curVelocityMagnitude * _curInputDirection.normalized;
						_animator.SetTrigger( "TurnAround" );
						_used = true;
					}
				}
			}
		}
		
		// Root-motion positioning, incline and probes are all skipped while the layer is in a
		// transition.
		if( !animator.IsInTransition( layerIndex ) )
		{
			float movementSpeed = 1.0f;
			
			// With a single-node interp the position is set with the AIOnly surface type;
			// otherwise the current valid surface is used.
			if( _actorRef.agentRef.currentInterp.Count == 1 )
			{
				_actorRef.agentRef.SetPositionFromCurrent( animator.rootPosition,
										NavMeshSurfaceType.AIOnly,
										false,
										true,
										movementSpeed,
										true
										);
			}
			else
			{	// jank :(
				_actorRef.agentRef.SetPositionFromCurrent( animator.rootPosition,
											_currentValidSurface,
											false,
											true,
											movementSpeed,
											true
											);
			}

			Vector3 adjustedPos = _actorRef.agentRef.currentPos;
			
			// Calculate foot incline;
			Vector3 footDif = adjustedPos - _lastAdjustedPos;
			footDif.y = Mathf.MoveTowards( footDif.y, 0.0f, Mathf.Abs( footDif.z ) / 4.0f );
			
			// Uses this frame's nav-mesh-limited step, not the root-motion position just applied.
			float moveLength = adjustedPositionDif.magnitude;

			// Incline eases back to 0 on flat constructs or when the step is shorter than 0.001.
			if( ( constr != null && constr.isFlat ) || moveLength < 0.001f )
			{
				float incline = Mathf.Lerp( animator.GetFloat( inclineHash ), 0.0f, deltaTime * 15.0f );
				
				animator.SetFloat( inclineHash, Mathf.Clamp( incline, -1.0f, 1.0f ) );
		
			}
			else
			{
				// Slope angle divided by 45 degrees: rising 0.5 over a length of 1 gives asin 0.5
				// = 30 degrees, so 0.67, which the parameter then approaches at rate 12.
				float ang = Mathf.Clamp( Mathf.Asin( adjustedPositionDif.y / moveLength ) / ( Mathf.PI * 0.25f ), -1.0f, 1.0f );
				
				float incline = Mathf.Lerp( animator.GetFloat( inclineHash ), ang, deltaTime * 12.0f );
				
				animator.SetFloat( inclineHash, Mathf.Clamp( incline, -1.0f, 1.0f ) );
			}
			
			_lastAdjustedPos = _actorRef.agentRef.currentPos;
			
			// Do probe testing
			if( probes.Count > 0 )
			{
				// The index advances before use and is not reset on enter; with three probes the
				// order runs 1, 2, 0, 1 and so on.
				_probeIndex++;
				if( _probeIndex >= probes.Count ) {_probeIndex = 0;}
				
				Nav2DProbe probe = probes[_probeIndex];
				
				// The AI offset applies only to non-controllable actors whose probe has
				// useAIOffset set.
				Vector3 offset = ( !_actorRef.isControllable && probe.useAIOffset ) ? probe.aiOffset : probe.offset;
				
				// The probe point is converted to world space and sampled from the current
				// position on any surface type.
				NavMeshPositionData surface = _actorRef.agentRef.navMesh.SamplePositionFromOldPosition( ref _probeCache2, _actorRef.agentRef.currentPosData, _actorRef.transform.TransformPoint( offset ), NavMeshSurfaceType.Any , Vector3.zero, true, true, false );
				// A hit needs more than one node and a surface type equal to the probe's.
				if( surface.Count > 1 && _actorRef.agentRef.navMesh.EvaluateSurfaceType( surface ) == probe.surfaceType )
				{
					// The nodes shared by the probe surface and the current interp, which the
					// transition would cross.
					List<NavMesh2DNode> connections = NavMesh2D.GetNodesInCommon( _nodeCache, surface, _actorRef.agentRef.currentInterp );
					
					bool validTarget = true;
					
					// Forward checks apply only when the Actor has no destination. With two shared
					// nodes the input must be nearly perpendicular to the shared edge (|dot| below
					// 0.25), point toward the target construct and exceed 0.5.
					if( probe.requireForward && !_actorRef.hasDestination )
					{
						if( connections.Count == 2 )
						{
							Vector3 dif = ( connections[0].position - connections[1].position ).normalized;
							
							
							validTarget = validTarget && Mathf.Abs( Vector3.Dot( _curInputDirection.normalized, dif ) ) < 0.25f && Vector3.Dot( _curInputDirection.normalized, _actorRef.agentRef.navMesh.GetConstructForNodes( surface ).position - animator.transform.position ) > 0.0f && inputMagnitude > 0.5f;
							
						}
						else if( connections.Count == 1 )
						{
							// With one shared node and a two-node surface or interp, input above
							// 0.5 must be within about 32 degrees (dot above 0.85) of the
							// direction from the current construct to the shared node or of its
							// horizontal part; any other count rejects the probe.
							if( surface.Count == 2 || _actorRef.agentRef.currentInterp.Count == 2 ) // slope/slope
							{	
								NavMesh2DConstruct constr2 = _actorRef.agentRef.navMesh.GetConstructForNodes( _actorRef.agentRef.currentInterp );
								
								// Without a construct for the current interp these checks are
								// skipped and validTarget stays true.
								if( constr2 == null ) goto skipConstructCheck;
								
								
								Vector3 position = constr2.position;
							
								Vector3 dir = ( connections[0].position - position ).normalized;
								
								Vector3 aniForward = dir.xz3().normalized;
								
								if( ControlModeManager.main.controlMode == ControlMode.Touch )
								{
									
										// Touch control needs only input magnitude above 0.4,
										// without the direction test.
										validTarget = validTarget && ( inputMagnitude > 0.4f );
									
									goto skipConstructCheck;
								}
								
								
								validTarget = validTarget && ( Vector3.Dot( _curInputDirection.normalized, dir ) > 0.85f || Vector3.Dot( _curInputDirection.normalized, aniForward ) > 0.85f ) && inputMagnitude > 0.5f;
								

							}
							else
							{
								validTarget = false;
							}
							
						}
						else
						{
							validTarget = false;
						}
					}
					
					skipConstructCheck: ;
					
					// Surface-specific gates: AIOnly only for non-controllable actors,
					// RootAnimation only when traverse-ready, and Climb needs traverse-ready only
					// for non-players.
					if( probe.surfaceType == NavMeshSurfaceType.AIOnly )
					{
						validTarget = validTarget && !_actorRef.isControllable;
					}
					
					if( probe.surfaceType == NavMeshSurfaceType.RootAnimation )
					{
						validTarget = validTarget && _actorRef.isTraverseReady;
					}
					
					if( probe.surfaceType == NavMeshSurfaceType.Climb )
					{
						if( !_actorRef.isPlayer )
						{
							validTarget = validTarget && _actorRef.isTraverseReady;
						}
					}
					
					if( validTarget )
					{
						NavMeshTransitionData newData = new NavMeshTransitionData();
						
						newData.newNodes = surface;
						newData.direction = _currentDirection;
						newData.nodesCrossed = connections;
						newData.newSurface = _actorRef.agentRef.navMesh.EvaluateSurfaceType( surface );
						newData.newPos = surface.position;
						
						// A valid probe on the surface type already in use starts nothing.
						if( newData.newSurface != _currentValidSurface )
						{
							OnSurfaceTypeTransition( newData );
						}
					}
				}
				
			}
			
			// In touch mode the player's navigator is stopped once there is no step, no input and
			// no climb.
			if( ControlModeManager.main.controlMode == ControlMode.Touch && PlayerCharacter.main != null && PlayerCharacter.main.actorName == _actorRef.actorName && adjustedPositionDif == Vector3.zero && _curInputDirection == Vector3.zero && _currentValidSurface != NavMeshSurfaceType.Climb )
			{
				PlayerCharacter.main.StopNavigator(false);
			}

		}
		

		
		// Normal input is cleared so it must be sent again next frame; stagger mode instead saves
		// a velocity along the input for the next enter.
		if( !staggerInput )
		{
			_curInputDirection = Vector3.zero;
		}
		else
		{
			_savedVelocity = curVelocityMagnitude * _curInputDirection.normalized;
		}
	}
	
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if( _actorRef == null ) return;

		_actorRef.onMove -= OnMove;
		_actorRef.onFaceDirection -= OnFaceDirection;
		_actorRef.onClearMovementBuffer -= OnClearMovementBuffer;
	}
	
	/// <summary>
	/// The new surface type matches at most one of the blocks below. Normal, AIOnly and Climb
	/// blocks update the allowed surface; Climb and RootAnimation blocks can set _used.
	/// </summary>
	void OnSurfaceTypeTransition( NavMeshTransitionData transition )
	{
		NavMesh2DAgent agent = _actorRef.agentRef;
		// Back to normal: projection points down and speed is reset to 1. Leaving AIOnly sets the
		// current surface to Normal; leaving Climb aims MatchTargetAnimState at the new position
		// and changes the current surface only when crawling. AnimIndex takes the current
		// construct's out index and Climb is cleared.
		if( transition.newSurface == NavMeshSurfaceType.Normal )
		{
			agent.currentSurfaceTypeAllowed = NavMeshSurfaceType.Normal;
			_animator.speed = 1.0f;
			agent.SetProjectionDir( Vector3.down );
			
			int transitionIndex = 0;
			
			if( _currentValidSurface == NavMeshSurfaceType.AIOnly )
			{
				_currentValidSurface = NavMeshSurfaceType.Normal;
			}			
			
			if( _currentValidSurface == NavMeshSurfaceType.Climb )
			{
				foreach( var matchState in _animator.GetBehaviours<MatchTargetAnimState>() )
				{
					matchState.SetTargetPos( transition.newPos );
				}
				
				if( crawl ) _currentValidSurface = transition.newSurface;
			}
				
			NavMesh2DConstruct constr = agent.navMesh.GetConstructForNodes( agent.currentInterp );
			if( constr != null )
			{
				transitionIndex = constr.transitionAnimationIndexOut;
				
				_animator.SetInteger( "AnimIndex", transitionIndex );
				_animator.SetBool( "Climb", false );
			}
		}
		
		if( transition.newSurface == NavMeshSurfaceType.AIOnly )
		{
			// Only non-controllable actors take AIOnly surfaces.
			if( !_actorRef.isControllable )
			{
				_currentValidSurface = NavMeshSurfaceType.AIOnly;
				agent.currentSurfaceTypeAllowed = NavMeshSurfaceType.AIOnly;
			}

		}
		
		if( transition.newSurface == NavMeshSurfaceType.Climb )
		{
			// Climb start: AnimIndex takes the target construct's in index, driving stops,
			// matchers face horizontally toward the construct, and the agent is placed at the new
			// position on the Climb surface.
			agent.currentSurfaceTypeAllowed = NavMeshSurfaceType.Climb;
			
			int transitionIndex = 0;
			
			NavMesh2DConstruct newConstr = agent.navMesh.GetConstructForNodes( transition.newNodes );
			
			transitionIndex = newConstr.transitionAnimationIndexIn;
			
			_animator.SetInteger( "AnimIndex", transitionIndex );
			
			

			_animator.SetBool( "Climb", true );
			
			_used = true;
			
			Quaternion rotation = Quaternion.LookRotation( MathExtensions.xz3( ( newConstr.position ) - _actorRef.transform.position ) );
			
			foreach( var matchState in _animator.GetBehaviours<MatchTargetAnimState>() )
			{
				matchState.SetTargetRot( rotation );
			}
			
			agent.SetPositionFromCurrent( transition.newPos, NavMeshSurfaceType.Climb, true, false, 1.0f, true ); 
		}
		
		if( transition.newSurface == NavMeshSurfaceType.RootAnimation )
		{
			// Projection is switched off. With one crossed node, exit is that node and entry sits
			// 0.25 beyond the next root-animation node toward its closest connection, or on that
			// node when it has none.
			Vector3 exitPos = Vector3.zero;
			Vector3 enterPos = Vector3.zero;
			Quaternion rot = Quaternion.identity;
			
			agent.SetProjectionDir( Vector3.zero );
			
			if( transition.nodesCrossed.Count == 1 )
			{
			
				NavMesh2DNode crossedNode = transition.nodesCrossed[0];
				
				exitPos = crossedNode.position;
				
				NavMesh2DNode nextNode = NavMesh2D.GetConnectionClosestToAngle( crossedNode, transition.direction, NavMeshSurfaceType.RootAnimation );
				
				if( NavMesh2D.GetConnectionClosestToAngle( nextNode, transition.direction, NavMeshSurfaceType.Any ) != null )
				{
					enterPos = nextNode.position + ( NavMesh2D.GetConnectionClosestToAngle( nextNode, transition.direction, NavMeshSurfaceType.Any ).position - nextNode.position ).normalized * 0.25f;
				}
				else
				{
					enterPos = nextNode.position;
				}
				
				rot = Quaternion.LookRotation( MathExtensions.xz3( ( enterPos - exitPos ) ) );
			}
			else if( transition.nodesCrossed.Count >= 1 )
			{
				// Two or more crossed nodes start no transition.
				return;
			}
			
			int transitionIndex = -1;
			
			// Crossing the link's higher node uses its out animation index, crossing from the
			// other end its in index.
			if( transition.newNodes.Count == 2 && transition.nodesCrossed.Count > 0 )
			{	// enter between two root animated nodes
			
				NavMesh2DNodeLink link = transition.newNodes[0].GetLinkTo( transition.newNodes[1] );
				
				if( transition.nodesCrossed[0] == link.higherNode )
				{
					transitionIndex = link.transitionAnimationIndexOut;
				}
				else
				{
					transitionIndex = link.transitionAnimationIndexIn;
				}
			}
			
			// Without a crossed node the index stays -1, and no trigger is sent.
			if( transitionIndex > -1 )
			{
				foreach( var matchState in _animator.GetBehaviours<MatchTargetAnimState>() )
				{
					matchState.SetTargetPosRot( enterPos, rot );
				}
				
				_animator.SetInteger( "AnimIndex", transitionIndex );
				_animator.SetTrigger( "AnimTransition" );
				
				_used = true;
			}
		}
	}
}
