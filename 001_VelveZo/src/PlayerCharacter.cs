/*
 * Turns player input from keyboard, mouse, gamepad and touch into control of a character built on
 * the non-player character base. Each frame it handles direct stick or key movement,
 * click-or-tap-to-move pathing through the navigator, radio tuning, tape-player steering and
 * three-way dialogue choices. Awake registers the instance as the static main. Start then binds
 * default inputs, spawns the hidden radio and map UI, and reports the character's scene location.
 * Radio and map toggles are guarded by animation flags so presses during a transition are ignored,
 * and the map and pause both freeze time and audio until closed. Changes to what the player may
 * control raise the static ControllEnabeleChanged event.
 */
using System.Collections;
using InControl;
using UnityEngine;
using UnityEngine.Audio;
using Oxenfree.Shared;
using VelveZo.Navigation2D;
using UnityEngine.SceneManagement;
using Oxenfree;

public class PlayerCharacter : NonPlayerCharacter
{
    /// <summary>
    /// When false, Update runs the base character update instead of reading movement input, and
    /// isControllable reports false.
    /// </summary>
    private bool _playerInputEnabled = true;
    /// <summary>
    /// When false, tuning input is ignored and Update instead drives the radio toward _tuneTarget,
    /// if one is set.
    /// </summary>
    private bool _radioInputEnabled = true;
    private bool _mapInputEnabled = true;

    /// <summary>
    /// Set in Awake, so the last instance to wake becomes main.
    /// </summary>
    private static PlayerCharacter _main;

    /// <summary>
    /// The live dialogue choice UI, or null. InitiateChoice replaces it and CancelChoice clears it.
    /// </summary>
    private TalkSelection _currentSelection;

    /// <summary>
    /// Raised with no arguments after any change to input, radio, map, pause or tape state, so
    /// listeners have to re-query the properties they care about.
    /// </summary>
    public static System.Action ControllEnabeleChanged;

    private Radio _radio;
    private CanvasGroup _radioObj;
    private GameObject _mapObj;

    public float runMaxSpeed = 6;

    public Transform pivotPoint;

    /// <summary>
    /// The click or tap target marker. It is detached from the player in Awake, shown at the
    /// navigator target after a click, and hidden whenever no path is set.
    /// </summary>
    public GameObject navigationPoint;
    public CanvasGroup radioPrefab;
    public CanvasGroup superRadioPrefab;
    public GameObject mapPrefab;
    /// <summary>
    /// Its active flag is the single test for whether the radio is raised, used by toggling, click
    /// filtering and choice layout.
    /// </summary>
    public GameObject actualRadio;

    /// <summary>
    /// A frequency the radio is driven toward while radio input is disabled. A value of 0 or below
    /// means no target.
    /// </summary>
    private float _tuneTarget;

    /// <summary>
    /// A smoothed mouse position that moves 5% of the way toward the pointer each frame. The
    /// pointer minus this value gives a drag direction that fades when the pointer holds still.
    /// </summary>
    private Vector3 _avgMousePos = Vector3.zero;
    /// <summary>
    /// Vector3.zero means no position has been recorded yet, so distance tracking skips that frame.
    /// </summary>
    private Vector3 _lastPos = Vector3.zero;
    private int radioTuningHash = Animator.StringToHash("RadioTuning");
    /// <summary>
    /// The pointer position from the previous frame, used for touch tuning deltas.
    /// </summary>
    private Vector2 _lastMousePos = Vector2.zero;

    private TalkSelection _talkSelectionPrefab;

    #region cloud
    protected readonly FrequencyCloudMessage _freqCloudMessage = new FrequencyCloudMessage();
    protected readonly RadioEnabledMessage _radioEnabledMessage = new RadioEnabledMessage();
    protected readonly MapInputEnabledCloudMessage _mapInputEnabledMessage = new MapInputEnabledCloudMessage();
    #endregion

    [SerializeField]
    private AudioClip _click;
    [SerializeField]
    private AudioSource _audioSource;

    /// <summary>
    /// Created in Awake. Default bindings are added in Start.
    /// </summary>
    private PlayerActions _playerActions;

    /// <summary>
    /// Screen position of a mouse-down that may become a move. Vector3.zero means no click is
    /// pending.
    /// </summary>
    private Vector3 _lastMouseClickPos;
    private Vector3 _lastClickPos;

    public AudioMixerGroup chan;

    /// <summary>
    /// Set while the radio opens (0.25 s) or closes (0.5 s). While set, TurnOnRadio and
    /// TurnOffRadio do nothing.
    /// </summary>
    private bool _radioAnimating;

    /// <summary>
    /// The tape player being steered. While set, radio toggling by input is blocked and pointer or
    /// stick input feeds the tape player.
    /// </summary>
    private TapePlayer _currentTapePlayer;

    private bool _isPaused;
    public bool isPause
    {
        get
        {
            return _isPaused;
        }
    }

    /// <summary>
    /// After _Resume destroys the menu, Unity's overloaded == reports this field as null, which
    /// lets Pause open a new menu.
    /// </summary>
    private PauseMenu _pauseMenu;

    private bool _mapAction;

    public bool isMapShowed
    {
        get
        {
            return _mapObj != null && _mapObj.activeSelf;
        }
    }

    /// <summary>
    /// The event fires only when the value actually changes.
    /// </summary>
    public bool MapAction
    {
        set
        {
            if (_mapAction != value)
            {
                _mapAction = value;
                if (ControllEnabeleChanged != null)
                    ControllEnabeleChanged();
            }
        }
        get
        {
            return _mapAction;
        }
    }

    public static PlayerCharacter main
    {
        get
        {
            return _main;
        }
    }

    public TalkSelection CurrentSelection
    {
        get { return _currentSelection; }
    }

    public override bool isPlayer { get { return true; } }

    public override bool isControllable
    {
        get
        {
            return _playerInputEnabled;
        }
    }

    /// <summary>
    /// Under player control, traversal is ready while interact is held or a click path is set.
    /// Otherwise the base character logic decides.
    /// </summary>
    public override bool isTraverseReady
    {
        get
        {
            if (!isControllable)
                return base.isTraverseReady;
            return _playerActions.interact.State || _navigator.isPathSet;
        }
    }

    /// <summary>
    /// Fast-forward toggle used only in touch mode in debug builds.
    /// </summary>
    private bool _speedUp;

    public bool radioInputEnabled
    {
        get
        {
            return _radioInputEnabled;
        }
        set
        {
            if (_radioInputEnabled != value)
            {
                _radioInputEnabled = value;
                if (ControllEnabeleChanged != null)
                    ControllEnabeleChanged();
            }
        }
    }

    public bool mapInputEnabled
    {
        get { return _mapInputEnabled; }
        set
        {
            if (_mapInputEnabled != value)
            {
                _mapInputEnabled = value;
                if (ControllEnabeleChanged != null)
                    ControllEnabeleChanged();
            }
        }
    }

    public bool isTapePlayerEngaged
    {
        // Unity's implicit bool conversion of the component yields true only while a live tape
        // player is set.
        get { return _currentTapePlayer; }
    }

    /// <summary>
    /// Hides the held radio, detaches the marker, announces the initial control state and
    /// subscribes to control-mode changes. OnDestroy removes that subscription.
    /// </summary>
    protected override void Awake()
    {
        _playerActions = new PlayerActions();
        base.Awake();
        _main = this;
        if (actualRadio != null)
            actualRadio.SetActive(false);
        // With no parent and identity rotation, the marker stays where it is placed instead of
        // moving and turning with the player.
        navigationPoint.transform.SetParent(null);
        navigationPoint.transform.rotation = Quaternion.identity;
        navigationPoint.SetActive(false);

        if (ControllEnabeleChanged != null)
            ControllEnabeleChanged();

        ControlModeManager.onModeChanged += OnControlModeChanged;

        // Cached for the loading check that gates the pause input in Update.
        _levelLoader = LevelLoader.main;
    }

    private void OnDestroy()
    {
        ControlModeManager.onModeChanged -= OnControlModeChanged;
    }

    void OnControlModeChanged(ControlMode mode)
    {
        // The marker is only meaningful for touch, so switching to another mode hides it.
        if (mode != ControlMode.Touch && navigationPoint != null)
            navigationPoint.SetActive(false);
    }

    private void SpeedUp()
    {
        // Acts only while time runs normally (scale above 0.5), so a paused scale of 0 is left
        // alone. Holding interact gives 20x, otherwise 5x.
        if (Time.timeScale > 0.5f)
        {
            if (_playerActions.interact.State)
                Time.timeScale = 20;
            else
                Time.timeScale = 5;
        }
    }

    private void SlowDown()
    {
        // Resets only a fast-forwarded scale, so 0 for pause or map stays unchanged.
        if (Time.timeScale > 1.5f)
            Time.timeScale = 1f;
    }

    public void Start()
    {
        // Creates an input manager if the scene lacks one, so the action set has a manager to read
        // devices from.
        if (FindObjectOfType<InControlManager>() == null)
        {
            GameObject inputMan = new GameObject("InputManager");
            inputMan.AddComponent<InControlManager>();
        }

        // Movement: WASD, arrow keys and the left stick.
        _playerActions.moveLeft.AddDefaultBinding(Key.A);
        _playerActions.moveRight.AddDefaultBinding(Key.D);
        _playerActions.moveLeft.AddDefaultBinding(Key.LeftArrow);
        _playerActions.moveForward.AddDefaultBinding(Key.W);
        _playerActions.moveForward.AddDefaultBinding(Key.UpArrow);
        _playerActions.moveRight.AddDefaultBinding(Key.RightArrow);
        _playerActions.moveBackward.AddDefaultBinding(Key.S);
        _playerActions.moveBackward.AddDefaultBinding(Key.DownArrow);
        _playerActions.moveLeft.AddDefaultBinding(InputControlType.LeftStickLeft);
        _playerActions.moveRight.AddDefaultBinding(InputControlType.LeftStickRight);
        _playerActions.moveForward.AddDefaultBinding(InputControlType.LeftStickUp);
        _playerActions.moveBackward.AddDefaultBinding(InputControlType.LeftStickDown);

        // Scroll wheel values are clamped and scaled in Update before reaching the radio.
        _playerActions.tuneScrollDown.AddDefaultBinding(Mouse.NegativeScrollWheel);
        _playerActions.tuneScrollUp.AddDefaultBinding(Mouse.PositiveScrollWheel);

        _playerActions.toggleRadio.AddDefaultBinding(Key.LeftShift);
        _playerActions.toggleRadio.AddDefaultBinding(Key.RightShift);
        _playerActions.toggleRadio.AddDefaultBinding(Key.R);
        _playerActions.toggleRadio.AddDefaultBinding(Mouse.RightButton);

        // Mouse axes feed the tune actions. Update only forwards them while the left button is
        // held.
        _playerActions.tuneLeft.AddDefaultBinding(Mouse.NegativeX);
        _playerActions.tuneRight.AddDefaultBinding(Mouse.PositiveX);
        _playerActions.tuneUp.AddDefaultBinding(Mouse.PositiveY);
        _playerActions.tuneDown.AddDefaultBinding(Mouse.NegativeY);

        _playerActions.toggleRadio.AddDefaultBinding(InputControlType.RightTrigger);
        _playerActions.tuneDown.AddDefaultBinding(InputControlType.RightStickDown);
        _playerActions.tuneUp.AddDefaultBinding(InputControlType.RightStickUp);
        _playerActions.tuneRight.AddDefaultBinding(InputControlType.RightStickRight);
        _playerActions.tuneLeft.AddDefaultBinding(InputControlType.RightStickLeft);

        _playerActions.toggleMap.AddDefaultBinding(Key.LeftControl);
        _playerActions.toggleMap.AddDefaultBinding(Key.RightControl);
        _playerActions.toggleMap.AddDefaultBinding(Key.E);
        _playerActions.toggleMap.AddDefaultBinding(Mouse.MiddleButton);
        _playerActions.toggleMap.AddDefaultBinding(InputControlType.LeftTrigger);
        _playerActions.toggleMap.AddDefaultBinding(InputControlType.LeftBumper);

        // Face buttons pick dialogue choices. Action1 stays bound to interact.
        _playerActions.chooseLeft.AddDefaultBinding(InputControlType.Action3);
        _playerActions.chooseRight.AddDefaultBinding(InputControlType.Action2);
        _playerActions.chooseTop.AddDefaultBinding(InputControlType.Action4);

        _playerActions.interact.AddDefaultBinding(Key.Space);
        _playerActions.interact.AddDefaultBinding(Key.Return);
        _playerActions.interact.AddDefaultBinding(InputControlType.Action1);

        _playerActions.pause.AddDefaultBinding(InputControlType.Start);
        _playerActions.pause.AddDefaultBinding(Key.Escape);
        _playerActions.pause.AddDefaultBinding(InputControlType.Options);
        _playerActions.pause.AddDefaultBinding(InputControlType.Pause);
        _playerActions.pause.AddDefaultBinding(InputControlType.Menu);
        // On-screen touch buttons are bound by the enum member's name string.
        _playerActions.pause.AddDefaultBinding(new TouchInputCnSource(TouchInputControlType.Pause.ToString()));
        _playerActions.toggleRadio.AddDefaultBinding(new TouchInputCnSource(TouchInputControlType.ToggleRadio.ToString()));
        _playerActions.toggleMap.AddDefaultBinding(new TouchInputCnSource(TouchInputControlType.ToggleMap.ToString()));
        // Right bumper is fast-forward in debug or editor builds and a second radio toggle
        // otherwise.
        if (Debug.isDebugBuild || Application.isEditor)
        {
            _playerActions.debugFF.AddDefaultBinding(InputControlType.RightBumper);
            _playerActions.debugFF.AddDefaultBinding(Key.RightBracket);
        }
        else
        {
            _playerActions.toggleRadio.AddDefaultBinding(InputControlType.RightBumper);
        }

        // CreateRadio reads the head bone from _anim, which the base character is expected to have
        // set up.
        CreateRadio();
            
        // The map is instantiated once and starts hidden. ShowMap and HideMap only toggle it.
        _mapObj = Instantiate(mapPrefab);
        if (_mapObj != null)
        {
            _mapObj.gameObject.SetActive(false);
        }

        MapInitializer.SetCharacterLocation(CharacterDatabase.main.GetCharacterIDFromRuntimeActor(this), SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// Rebuilds the radio UI, destroying any previous one. The super radio prefab is used when the
    /// global flag is set, which defaults to false, so calling this mid-game swaps the radio model.
    /// The new radio starts inactive, anchored to the player and head bone, and TurnOffRadio lowers
    /// the held radio if it was up.
    /// </summary>
    public void CreateRadio()
    {
        if (_radioObj != null)
        {
            Destroy(_radioObj.gameObject);
        }

        var prefab = (GlobalVariableManager.main.Get<bool>("global_hassuperradio", false)) ? superRadioPrefab : radioPrefab;

        _radioObj = Instantiate(prefab);
        if (_radioObj != null)
        {
            _radio = _radioObj.GetComponentInChildren<Radio>();
            _radioObj.gameObject.SetActive(false);

            _radio.radioLocator = transform;
            _radio.pivotPoint = _anim.GetBoneTransform(HumanBodyBones.Head);
        }

        TurnOffRadio();
    }

    public void SetController(InputDevice device)
    {
    }

    public void InteractWasPressed()
    {
        // Examines the nearest interactable. Clearing the pending click stops the same press from
        // also starting a move.
        if (Interactable.currentClose != null)
        {
            TurnOffRadio();
            _lastMouseClickPos = Vector3.zero;
            Interactable.currentClose.OnExamined();
        }
    }

    /// <summary>
    /// Static, so the unload throttle is shared by all instances.
    /// </summary>
    public static float lastTimeUnloadedAssets;

    protected override void Update()
    {
        // Only on every 5011th frame, and only if more than 30 × 60 = 1800 seconds have passed
        // since the last unload.
        if (Time.frameCount % 5011 == 0 && Time.time - lastTimeUnloadedAssets > 30 * 60)
        {
            Resources.UnloadUnusedAssets();
            lastTimeUnloadedAssets = Time.time;
        }
        if (Time.frameCount % 1002 == 0)
            System.GC.Collect();

        // On tvOS the pause input is ignored while paused, so a press cannot resume from here.
        if (Application.platform != RuntimePlatform.tvOS || !_isPaused)
        {
            if (_playerActions.pause.WasPressed && !_levelLoader.isLoading)
            {
                // Opening needs a time scale above 0.1, so the game cannot be paused over the
                // frozen map, but resuming is always allowed.
                if (_isPaused || Time.timeScale > 0.1f)
                    OnPause();
            }
        }

        if (!_playerInputEnabled)
        {
            base.Update();
        }
        else {
            UpdateMovement();
            OnDirectionUpdate(_playerActions.move.Value);
        }

        // Movement above has already run. Tuning, choices and toggles below are skipped while
        // paused or while the notes screen is up.
        if (_isPaused || NotesScreen.isScreenUp)
            return;
        if (ControlModeManager.main.controlMode == ControlMode.KeyboardMouse)
        {
            if (Input.GetMouseButton(0))
                OnTuneRaw(new Vector2(_playerActions.tune/100f, 0));

            // Each scroll direction is clamped to [-5, 5] and divided by 50, so one frame gives at
            // most ±0.1. For example, up 2 and down 0 gives 0.04.
            var val = Mathf.Clamp(_playerActions.tuneScrollUp.Value, -5, 5) / 50f - Mathf.Clamp(_playerActions.tuneScrollDown.Value, -5, 5) / 50f;
            OnTuneScroll(new Vector2(val, 0));
        }
        else if (ControlModeManager.main.controlMode == ControlMode.Touch)
        {
            // Drag since the previous frame as a share of half the screen width. On a 1920-wide
            // screen, moving 96 px gives 96 / 960 = 0.1. The press frame is skipped because
            // _lastMousePos is stale then.
            if (Input.GetMouseButton(0) && !Input.GetMouseButtonDown(0))
            {
                OnTuneRaw(new Vector2((Input.mousePosition.x - _lastMousePos.x) / (Screen.width / 2f), 0));
            }
            else
            {
                OnTune(new Vector2(0, 0));
            }
        }
        else
        {
            OnTune(new Vector2(_playerActions.tune, 0));
        }
        // Recorded every frame in all modes, so the next touch delta is measured from here.
        _lastMousePos = Input.mousePosition;

        if (_currentTapePlayer != null)
        {
            var dir = Vector3.zero;
            if (ControlModeManager.main.controlMode == ControlMode.KeyboardMouse)
            {
                if (Input.GetMouseButton(0))
                {
                    // Steering follows the pointer's offset from the smoothed position, so only
                    // recent motion produces a direction.
                    _avgMousePos = Vector3.Lerp(_avgMousePos, Input.mousePosition, 0.05f);
                    dir = Input.mousePosition - _avgMousePos;
                    _currentTapePlayer.SetInputDirection(dir);
                }
                else {
                    _currentTapePlayer.SetInputDirection(Vector2.zero);
                }
            }
            else if (ControlModeManager.main.controlMode == ControlMode.Controller)
            {
                _currentTapePlayer.SetInputDirection(_playerActions.tapePlayerDir);
            }

            // Releasing interact disengages. In touch mode, steering continues on every frame
            // without a release.
            if (_playerActions.interact.WasReleased)
            {
                _currentTapePlayer.DisengagePlayer(true);
            }
            else if (ControlModeManager.main.controlMode == ControlMode.Touch)
            {
                _avgMousePos = Vector3.Lerp(_avgMousePos, Input.mousePosition, 0.05f);
                
                dir = Input.mousePosition - _avgMousePos;
                _currentTapePlayer.SetInputDirection(dir);
            }
        }

        if (_currentSelection != null)
        {
            if (_playerActions.chooseLeft.WasPressed)
            {
                _currentSelection.SelectLeft();
            }
            if (_playerActions.chooseRight.WasPressed)
            {
                _currentSelection.SelectRight();
            }
            if (_playerActions.chooseTop.WasPressed)
            {
                _currentSelection.SelectTop();
            }
        }

        // Interact acts on release. The radio is lowered before the interactable is examined.
        if (_playerActions.interact.WasReleased && Interactable.currentClose != null)
        {
            TurnOffRadio();
            Interactable.currentClose.OnExamined();
        }
        // Radio and map toggle on release, not on press.
        if (_playerActions.toggleRadio.WasReleased)
        {
            InputToggleRadio();
        }
        if (_playerActions.toggleMap.WasReleased)
        {
            InputToggleMap();
        }
        if (Debug.isDebugBuild)
        {
            // Touch toggles fast-forward on a third finger's touch or the debug key. Other modes
            // fast-forward only while the key is held.
            if (ControlModeManager.main.controlMode == ControlMode.Touch)
            {
                if (_playerActions.debugFF.WasPressed ||
                    (Input.touchCount == 3 && Input.touches[2].phase == TouchPhase.Began))
                {
                    _speedUp = !_speedUp;
                }

                if (_speedUp)
                    SpeedUp();

                if (!_speedUp)
                    SlowDown();
            }
            else
            {
                if (_playerActions.debugFF.WasPressed)
                    SpeedUp();
                if (_playerActions.debugFF.WasReleased)
                    SlowDown();
            }
        }
        _anim.SetBool(radioTuningHash, _radio != null && _radio.isTuning);
        // While the player cannot tune, a positive target is approached at rate 2 each frame.
        if (_radio != null && !_radioInputEnabled)
        {
            if (_tuneTarget > 0)
            {
                _radio.TuneTowards(_tuneTarget, 2f);
            }
        }

        // More than a second after the last look, each frame has a 5% chance to turn toward the
        // head of another character who is currently speaking.
        if (_lookAtCurrentSpeaker && Time.time - _lastTimeLooked > 1f)
        {
            if (Speaker.latestSpeaker != null && Speaker.latestSpeaker.isPlaying )
            {
                if (Speaker.latestSpeaker != GetComponent<Speaker>())
                {
                    var animator = Speaker.latestSpeaker.GetComponent<Animator>();
                    if (animator != null && Random.value >= .95f)
                    {
                        LookAt(animator.GetBoneTransform(HumanBodyBones.Head));
                    }
                }
            }
        }

        // Click and tap movement runs in touch or keyboard-mouse mode, or whenever touches are
        // present.
        if (ControlModeManager.main.controlMode == ControlMode.Touch || Input.touchCount > 0 || ControlModeManager.main.controlMode == ControlMode.KeyboardMouse)
        {
            // A mouse-down is recorded as a pending click only with player input enabled, no
            // on-screen button held, and a hit inside the touch rect if one exists. It is not
            // recorded while a choice is highlighted.
            if (Input.GetMouseButtonDown(0) && _playerInputEnabled && !CnControls.CnInputManager.GetAnyButton() && (TouchRectController.Controller == null || TouchRectController.Controller.HitInRect(Camera.main.ScreenToWorldPoint(Input.mousePosition))))
            {
                if (_currentSelection == null || !_currentSelection.IsAnySelected())
                {
                    _lastMouseClickPos = Input.mousePosition;
                }
            }
            
            // A held on-screen button or highlighted choice cancels any pending click.
            if (CnControls.CnInputManager.GetAnyButton() || (_currentSelection != null && _currentSelection.IsAnySelected()))
            {
                _lastMouseClickPos = Vector3.zero;
            }

            // A click path stops when stick or key input appears, or when the next node is AI-only
            // or blocked and lies within _minDist.
            if (isControllable && _navigator.isPathSet && _playerInputEnabled)
            {
                if (_playerActions.move.Value != Vector2.zero || (_navigator.GetNextNode() != null &&
                    (_navigator.GetNextNode().surfaceType == NavMeshSurfaceType.AIOnly || _navigator.GetNextNode().surfaceType == NavMeshSurfaceType.Blocked) &&
                    Vector3.Distance(_navigator.GetNextNode().position, transform.position) <= _minDist))
                {
                    Stop();
                }
            }
            // With the radio down, any pending click becomes a move. With the radio up, the
            // pointer must have moved under 6 px since the press, so tuning drags don't move the
            // player. CalculateMovement checks the conditions again.
            if (isControllable && Input.GetMouseButtonUp(0) && 
                ((!actualRadio.activeSelf && _lastMouseClickPos != Vector3.zero) || (actualRadio.activeSelf && (_lastMouseClickPos - Input.mousePosition).magnitude < 6)))
            {
                if (!CnControls.CnInputManager.GetAnyButton() && (_currentSelection == null || !_currentSelection.IsAnySelected()))
                {
                    StartCoroutine(CalculateMovement());
                }
            }

            if (!_navigator.isPathSet)
                navigationPoint.SetActive(false);

            if (_lastPos != Vector3.zero)
            {
                // Adds walked distance for achievements. Steps with squared length of 1 or more in
                // a frame are not counted.
                if ((_lastPos - transform.position).sqrMagnitude < 1f)
                    AchievementRecords.main.AddDistance((_lastPos - transform.position).magnitude);
            }

            _lastPos = transform.position;
            var distToDest = (_currentDestination - transform.position).magnitude;

            // Within 5 units of the destination for more than 3 s, the player stops. A start time
            // of 0 or in the future restarts the timer. Leaving the radius does not reset it.
            if (distToDest < 5)
            {
                if (_destTimeoutStart <= 0 || _destTimeoutStart > Time.time)
                    _destTimeoutStart = Time.time;
                else if (Time.time - _destTimeoutStart > 3)
                {
                    _isMoving = false;
                    _destTimeoutStart = 0;
                    Stop();
                }
            }

            if (distToDest < _minDist)
            {
                _isMoving = false;
                _destTimeoutStart = 0;
                Stop();
            }
            // Close arrival only clears the moving flag, without calling Stop.
            if ((agentRef.transform.position - GetDestination()).magnitude < 0.15f)
                _isMoving = false;

            if (_navigator.isPathSet && _isMoving && isControllable)
            {
                // Follows the click path one node at a time while moving under player control.
                _navigator.UpdatePathHead(agentRef.currentPosData);

                Vector3 moveDir;

                if (_navigator.GetNextNode() != null)
                {
                    // Within 0.05 of the next node, the path advances and the agent is placed 0.01
                    // past that node toward the following position before moving on.
                    if ((_navigator.GetNextNode().position - transform.position).magnitude < 0.05f)
                    {
                        var pos = _navigator.GetNextNode().position;
                        _navigator.AdvanceNode();
                        agentRef.Place(pos + (_navigator.GetNextPosition() - pos).normalized * 0.01f);
                        moveDir = _navigator.GetCurrentDirection();
                        if (IsPlayerLeavingFrame(moveDir))
                            Stop();
                        else
                            MoveInDirection(moveDir);
                    }
                    else
                    {
                        moveDir = _navigator.GetCurrentDirection();
                        if (IsPlayerLeavingFrame(moveDir))
                            Stop();
                        else
                            MoveInDirection(moveDir);
                    }
                }
                else
                {
                    // With no nodes left, the player heads straight for the target and stops
                    // within 0.35 or at the frame edge.
                    var diff = _navigator.GetTargetPos().position - agentRef.currentPos;
                    if (diff.magnitude < 0.35f || IsPlayerLeavingFrame(diff))
                        Stop();
                    else
                        MoveInDirection(diff.normalized);
                }
            }
        }
    }

    /// <summary>
    /// After the frame ends, re-checks the click conditions from Update and also requires the touch
    /// rect, if any, to report a hit before setting a destination.
    /// </summary>
    IEnumerator CalculateMovement()
    {
        yield return new WaitForEndOfFrame();
        if (isControllable)
        {
            if (((!actualRadio.activeSelf && _lastMouseClickPos != Vector3.zero) || (actualRadio.activeSelf && (_lastMouseClickPos - Input.mousePosition).magnitude < 6)) &&
               !CnControls.CnInputManager.GetAnyButton() && (_currentSelection == null || !_currentSelection.IsAnySelected()) && (TouchRectController.Controller == null || TouchRectController.Controller.IsHit))
            {
                // If the hit rect supplies depth, the destination is the clicked world point at
                // the rect's z. Otherwise it is the nav mesh position closest to the screen ray.
                if (TouchRectController.Controller != null && TouchRectController.Controller.HitRect.UseZFromRect)
                {
                    var pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    _lastClickPos = new Vector3(pos.x, pos.y, TouchRectController.Controller.HitRect.transform.position.z);
                    SetDestination(_lastClickPos);
                }
                else
                {
                    var pos = agentRef.navMesh.FindClosestConstructPositionInScreenSpace(Camera.main.ScreenToWorldPoint(Input.mousePosition), Camera.main.ScreenPointToRay(Input.mousePosition));
                    SetDestination(pos);
                    _lastClickPos = pos;
                }

                // If the path's last node is missing, or lies on a surface other than Normal or
                // Climb, the target is moved to the closest normal node unless the hit rect opts
                // out.
                if (_navigator.LastNode == null || (_navigator.LastNode.surfaceType != NavMeshSurfaceType.Normal && _navigator.LastNode.surfaceType != NavMeshSurfaceType.Climb))
                    if ((TouchRectController.Controller == null || !TouchRectController.Controller.HitRect.IgnorPathValidate))
                        GetClosestNormalNode(_navigator.GetTargetPos().position);

                // The marker goes to the navigator's current target, which GetClosestNormalNode
                // may have moved, and a click sound plays.
                navigationPoint.SetActive(true);
                navigationPoint.transform.position = _navigator.currentTarget;

                StartCoroutine(StaticScriptCommands.PlaySoundOnce(_click, chan));
            }
        }
    }

    public void StopNavigator(bool withoutNavigator = false)
    {
        // Stops only while the marker is showing, unless withoutNavigator forces it. The
        // non-short-circuit | gives the same result here.
        if (isControllable && navigationPoint.activeSelf | withoutNavigator)
        {
            _lastMouseClickPos = Vector3.zero;
            Stop();
        }
    }

    /// <summary>
    /// Read by Update only while radio input is disabled. StopTuneTarget sets 0, which ends the
    /// pursuit.
    /// </summary>
    public void SetTuneTarget(float target)
    {
        _tuneTarget = target;
    }

    public void StopTuneTarget()
    {
        _tuneTarget = 0;
    }

    private void OnTune(Vector2 dir)
    {
        // All three tune paths are ignored without a radio or with radio input disabled.
        if (_radio != null && _radioInputEnabled)
        {
            _radio.Tune(dir);
        }
    }

    private void OnTuneScroll(Vector2 dir)
    {
        if (_radio != null && _radioInputEnabled)
        {
            _radio.TuneScroll(dir);
        }
    }

    private void OnTuneRaw(Vector2 dir)
    {
        if (_radio != null && _radioInputEnabled)
        {
            _radio.TuneRaw(dir);
        }
    }

    private void OnDirectionUpdate(Vector2 direction)
    {
        if (_playerInputEnabled)
        {
            // Stick or key input with squared length above 0.1 cancels any click path.
            if (direction.sqrMagnitude > 0.1f)
                _navigator.ClearPath();

            Vector3 dir;
            // On climb surfaces, input y maps to world y and is ignored while a path is set.
            // Elsewhere, input y maps to world z.
            if (agentRef.currentSurfaceTypeAllowed == NavMeshSurfaceType.Climb)
            {
                if (_navigator.isPathSet)
                    return;
                dir = new Vector3(direction.x, direction.y, 0);
            }
            else
            {
                dir = new Vector3(direction.x, 0, direction.y);
            }

            // When the agent interpolates between exactly two points, input is snapped to that
            // segment: dot above 0.25 moves along it, below -0.25 moves against it, otherwise not
            // at all. For example, on an x-aligned segment, (0.3, 0, 0.9) has dot about 0.32 and
            // becomes (0.95, 0, 0).
            if (agentRef.currentInterp.Count == 2)
            {
                var proj = Vector3.Project(dir, (agentRef.currentInterp[0].position - agentRef.currentInterp[1].position).normalized);
                var dot = Vector3.Dot(proj.normalized, dir.normalized);
                if (dot > 0.25f)
                    proj = proj.normalized * dir.magnitude;
                else if (dot < -0.25f)
                    proj = -proj.normalized * dir.magnitude;
                else proj = Vector3.zero;
                dir = proj;
            }

            if (IsPlayerLeavingFrame(dir))
            {
                MoveInDirection(Vector3.zero);
                return;
            }

            MoveInDirection(dir);
        }
    }

    /// <summary>
    /// Sets the run speed and current maximum. Walk speed is capped at 2, so 6 gives 2 and 1.5
    /// gives 1.5.
    /// </summary>
    public override void SetMaxSpeed(float speed)
    {
        _curMaxSpeed = runMaxSpeed = speed;
        initMaxSpeed = Mathf.Min(speed, 2);
    }

    public override float curMaxSpeed
    {
        get
        {
            // During conversations the player moves at walk speed.
            if (ConversationMode.isConversationHappening)
                return initMaxSpeed;
            return runMaxSpeed;
        }
    }

    /// <summary>
    /// Tests one unit step along the direction against the camera's 2D bounds. A Vector3 argument
    /// is implicitly reduced to x and y. In touch mode a step out only counts if the player is
    /// inside the frame, not controllable, or targeting outside it.
    /// </summary>
    private bool IsPlayerLeavingFrame(Vector2 direction)
    {
        var rect = MathExtensions.Get2DBounds(Camera.main);
        if (!rect.Contains(transform.position.xy() + direction.normalized))
            if (ControlModeManager.main.controlMode == ControlMode.Touch)
                if (rect.Contains(transform.position.xy()) || !isControllable || !rect.Contains(_navigator.currentTarget))
                    return true;
                else
                    return false;
            else
                return true;
        return false;
    }

    /// <summary>
    /// Disabling pins the destination to the current position and clears buffered movement, so
    /// nothing resumes afterwards.
    /// </summary>
    public void SetEnabled(bool enable)
    {
        _playerInputEnabled = enable;

        if (ControllEnabeleChanged != null)
            ControllEnabeleChanged();

        if (!enable)
        {
            SetDestination(transform.position);
            ClearMovementBuffer();
        }
    }

    private void InputToggleRadio()
    {
        // Radio input is blocked while a tape player is engaged.
        if (_radioInputEnabled && _currentTapePlayer == null)
            ToggleRadio();
    }

    public void ToggleRadio()
    {
        if (actualRadio.activeSelf)
            TurnOffRadio();
        else
            TurnOnRadio();
    }

    public void TurnOnRadio()
    {
        // Opens the radio UI, cancels a pending radio TurnOff, turns the radio on after 0.4 s,
        // raises the character's radio pose and moves any choice UI aside. Further toggles are
        // locked for 0.25 s.
        if (_radioObj != null && !actualRadio.activeSelf && !_radioAnimating)
        {
            _radioObj.gameObject.SetActive(true);
            _radioAnimating = true;
            _radio.GetComponent<Animator>().SetTrigger("Open");
            _radio.CancelInvoke("TurnOff");
            _radio.Invoke("TurnOn", 0.4f);
            _anim.SetBool("RadioUp", true);
            if (_currentSelection != null)
                _currentSelection.Disperse();
            actualRadio.SetActive(true);
            Invoke("FinishRadioOn", 0.25f);

            StaticScriptCommands.ControllerPulse(0.2f, 0.2f, 0.1f);
        }
    }

    void FinishRadioOn()
    {
        _radioAnimating = false;
    }

    public void TurnOffRadio()
    {
        // Mirrors opening: the radio turns off at once, choices regroup and toggles are locked for
        // 0.5 s. The radio UI root stays active.
        if (_radioObj != null && actualRadio.activeSelf && !_radioAnimating)
        {
            _radioAnimating = true;
            _radio.GetComponent<Animator>().SetTrigger("Close");
            _radio.CancelInvoke("TurnOn");
            _radio.Invoke("TurnOff", 0.00f);
            _anim.SetBool("RadioUp", false);
            if (_currentSelection != null)
                _currentSelection.Condense();
            actualRadio.SetActive(false);
            Invoke("FinishRadioOff", 0.5f);

            StaticScriptCommands.ControllerPulse(0.2f, 0.2f, 0.1f);
        }
    }

    void FinishRadioOff()
    {
        _radioAnimating = false;
    }

    bool _mapAnimating;

    public void ToggleMap()
    {
        // Presses during a map animation are ignored.
        if (_mapObj != null && !_mapAnimating)
        {
            if (_mapObj.gameObject.activeSelf)
            {
                HideMap();
            }
            else
            {
                ShowMap();
            }
        }
    }

    public void InputToggleMap()
    {
        // Requires map input enabled and no pause.
        if (_mapInputEnabled && !_isPaused)
        {
            ToggleMap();
        }
    }

    public void ShowMap()
    {
        // Freezes time, pauses audio and disables the action set. The unlock uses unscaled time
        // because time scale is 0.
        if (_mapObj != null && !_mapObj.gameObject.activeSelf)
        {
            _mapAnimating = true;
            _mapObj.gameObject.SetActive(true);

            _mapObj.GetComponentInChildren<Animator>().SetBool("Open", true);

            Time.timeScale = 0;
            AudioListener.pause = true;
            _playerActions.Enabled = false;

            this.InvokeUnscaled("FinishShowMap", .35f);

            if (ControllEnabeleChanged != null)
                ControllEnabeleChanged();
        }
    }

    void FinishShowMap()
    {
        _mapAnimating = false;
    }

    public void HideMap()
    {
        // Starts the close animation only. Deactivation and unfreezing happen in FinishHideMap 0.5
        // s later, in unscaled time.
        if (_mapObj != null && _mapObj.gameObject.activeSelf)
        {
            _mapAnimating = true;

            _mapObj.GetComponentInChildren<Animator>().SetBool("Open", false);
            
            this.InvokeUnscaled("FinishHideMap", 0.5f);
        }
    }

    void FinishHideMap()
    {
        _mapObj.gameObject.SetActive(false);

        // Time scale is restored to 1 whatever it was before the map opened.
        Time.timeScale = 1;
        AudioListener.pause = false;
        _playerActions.Enabled = true;

        _mapAnimating = false;
        if (ControllEnabeleChanged != null)
            ControllEnabeleChanged();
    }

    void OnApplicationFocus(bool status)
    {
    }

    LevelLoader _levelLoader;

    /// <summary>
    /// Toggles pause. It is also subscribed to the menu's onResume, so the menu can resume through
    /// the same path.
    /// </summary>
    public void OnPause()
    {
        if (!_isPaused && _pauseMenu == null)
        {
            Pause();
        }
        else if (_isPaused)
        {
            StartCoroutine(_Resume());
        }
    }

    public void Pause(float delay)
    {
        // Uses a scaled-time Invoke, so the delay only elapses while time runs.
        Invoke("Pause", delay);
    }

    public void Pause()
    {
        // Freezes time, audio and actions, then creates the pause menu, restores volume settings
        // and fades the menu in over 0.25 s of unscaled time.
        if (!_isPaused && _pauseMenu == null)
        {
            _isPaused = true;
            Time.timeScale = 0;
            AudioListener.pause = true;
            _playerActions.Enabled = false;

            _pauseMenu = Instantiate(GlobalValueManager.main.pauseMenu);

            MasterVolumeManager.main.RestoreVolumeSettings();

            _pauseMenu.transform.position = new Vector3(10000, 10000, 0);

            _pauseMenu.onResume += OnPause;
            _pauseMenu.GetComponent<CanvasGroup>().alpha = 0;
            StartCoroutine( _pauseMenu.GetComponent<CanvasGroup>().FadeUnscaled( 1f, 0.25f));

            if (ControllEnabeleChanged != null)
                ControllEnabeleChanged();
        }
    }

    IEnumerator _Resume()
    {
        // Clearing the flag first means OnPause does nothing during the 0.5 s fade, because the
        // menu still exists and blocks Pause.
        _isPaused = false;

        var menu = _pauseMenu;
        StartCoroutine(_pauseMenu.GetComponent<CanvasGroup>().FadeUnscaled(0f, 0.45f));
        yield return WaitForUnscaledSeconds.Wait(0.5f);
        Time.timeScale = 1;
        AudioListener.pause = false;
        _playerActions.Enabled = true;

        if (ControllEnabeleChanged != null)
            ControllEnabeleChanged();
        // The field keeps the destroyed menu. Unity's == then treats it as null.
        Destroy(menu.gameObject);
    }

    #region Tape player engage

    /// <summary>
    /// Listeners are notified before the tape player turns on.
    /// </summary>
    public void EngageTapePlayer(TapePlayer tape)
    {
        _currentTapePlayer = tape;
        if (ControllEnabeleChanged != null)
            ControllEnabeleChanged();
        tape.TurnOn();
    }

    public void DisengageTapePlayer(TapePlayer tape)
    {
        // Ignores calls for any tape player that isn't the engaged one.
        if (_currentTapePlayer == tape)
        {
            _currentTapePlayer = null;
            if (ControllEnabeleChanged != null)
                ControllEnabeleChanged();
            tape.TurnOff();
        }
    }

    public bool IsActiveTapePlayer(TapePlayer tapePlayer)
    {
        return _currentTapePlayer == tapePlayer;
    }

    #endregion

    public void SetTalkSelectionPrefab(TalkSelection prefab)
    {
        _talkSelectionPrefab = prefab;
    }

    /// <summary>
    /// Falls back to the global default prefab, cancels any existing choice, anchors the new one to
    /// the head and moves it aside if the radio is up. The time limit is passed through unchanged,
    /// with -1 as its default.
    /// </summary>
    public TalkSelection InitiateChoice(string left, string right, string top, float timeLimit = -1)
    {
        if (_talkSelectionPrefab == null)
            _talkSelectionPrefab = GlobalValueManager.main.defaultChoiceUI;
        if (_currentSelection != null)
        {
            _currentSelection.Cancel();
            _currentSelection = null;
        }
        _currentSelection = Instantiate(_talkSelectionPrefab);
        _currentSelection.pivotPoint = _anim.GetBoneTransform(HumanBodyBones.Head);
        _currentSelection.InitiateChoice(left, right, top, timeLimit);
        if (actualRadio.activeSelf)
            _currentSelection.Disperse();

        return _currentSelection;
    }
    
    public void CancelChoice()
    {
        // Cancels the live choice UI, if any, and clears the reference.
        if (_currentSelection != null)
        {
            _currentSelection.Cancel();
            _currentSelection = null;
        }
    }
}
