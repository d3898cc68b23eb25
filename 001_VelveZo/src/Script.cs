using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Runs a node graph from an entry node, turning each active command node into a ScriptThread and
/// following next ports as threads finish.
/// </summary>
public class Script : Triggerable {

    public event MessageDelegate onStarted;
    public event MessageDelegate onComplete;

    public LocalSerializedObjectReference serializedObjects{
        get{
            if(_serializedObjectRef == null){
                _serializedObjectRef = new LocalSerializedObjectReference();
            }

            return _serializedObjectRef;
        }
    }

    public ScriptChannel channel;

    /// <summary>
    /// Cancelling still counts as busy so channels keep the script until its soft-stopped threads
    /// report in.
    /// </summary>
    public override bool isBusy{ get { return (_scriptState == ScriptState.Running || _scriptState == ScriptState.Cancelling || _scriptState == ScriptState.Paused); } }
    public bool isCancelling {  get { return _scriptState == ScriptState.Cancelling; } }
    public bool hasEntryNode { get { return (entryNodeID >= 0 && graph.GetNode(entryNodeID) != null && graph.GetNode(entryNodeID).content.GetType() == typeof(EntryNodeContent)); } }

    public Script referenceScriptPrefab;
    public bool editOnPrefabOnly { get { return referenceScriptPrefab != null; } }
    public bool allowMultipleCalls = false;

    private ScriptState _scriptState = ScriptState.Idle;
    private bool _isSoftPaused = false;

    [HideInInspector]
    public SerializableGraph graph = new SerializableGraph();
    
    [SerializeField]
    [HideInInspector]
    private int entryNodeID = -1;

    [HideInInspector]
    public Rect currentCameraPos = Rect.MinMaxRect(0,0,0,0);

    private List<ScriptThread> _currentThreads = new List<ScriptThread>();
    private Queue<ScriptThread> _threadQueue = new Queue<ScriptThread>();
    private List<GraphNode> _nodeQueue = new List<GraphNode>();
    
    public bool debug;

    public EntryNodeContent entryNodeContent{
        get{
            GraphNode node = graph.GetNode(entryNodeID);
            if(node != null){
                return (EntryNodeContent)node.content;
            }
            return null;
        }
    }

    public GraphNode entryNode {
        get {
            if (entryNodeContent != null) {
                return entryNodeContent.nodeRef;
            }
            return null;
        }
    }

    [SerializeField][HideInInspector]
    private LocalSerializedObjectReference _serializedObjectRef;
    private bool _hasStayedEvent = false;

    //when we first get created, set the internal graph reference object to ourselves
    public Script(){
        // Ties the graph back to this script before any serialized data is applied.
        graph.SetReferenceObject(this);
    }

    private void Awake(){

        //if we have a ScriptChannelSystem then ask it to process the Script
        //does any logic to assign certain scripts to certain channels if so they are routed before onenable
        if(ScriptChannelSystem.main != null){
            // Must happen before OnEnable so the channel rule is in place before the script can
            // run.
            ScriptChannelSystem.main.ProcessScript(this);
        }

        //Use preset script data if we are a prefab
        if(referenceScriptPrefab != null && Application.isPlaying){
            // Shares the prefab's graph object rather than this instance's own.
            graph = referenceScriptPrefab.graph;
        }

        // Cached so Stayed triggers, which fire repeatedly, skip the graph scan when no node
        // listens for them.
        foreach(GraphNode node in graph){

            if(typeof(OnTriggerTypeEntryNodeContent).IsAssignableFrom(node.content.GetType())){
                if(((OnTriggerTypeEntryNodeContent)node.content).entryType == (int)TriggerState.Stayed){
                    _hasStayedEvent = true;
                    break;
                }
            }
        }
    }

    public void CreateEntryNode(){
        if(!hasEntryNode){
            EntryNodeContent content = new EntryNodeContent();
            GraphNode node = new GraphNode(graph, content);
            node.position = new Vector2(20,20);
            entryNodeID = node.id;
            graph.AddNode(node);
        }
    }

    /// <summary>
    /// Runs the first custom entry whose key matches; returns false if none does, so callers can
    /// report it.
    /// </summary>
    public bool RunFromEntryPoint(string entryKey){

        foreach(GraphNode node in graph){
            if(typeof(CustomEntryNodeContent).IsAssignableFrom(node.content.GetType())){
                if(((CustomEntryNodeContent)node.content).entryKey == entryKey){
                    RunFromNode(node);
                    return true;
                }
            }
        }

        return false;
    }

    public bool RunFromTriggerType(TriggerState type){

        //If the Trigger is in a state of Stayed then we need to check if we have an Stayed event, if not this check is useless
        if(type != TriggerState.Stayed || _hasStayedEvent){
            foreach(GraphNode node in graph){
                if(typeof(OnTriggerTypeEntryNodeContent).IsAssignableFrom(node.content.GetType())){
                    if(((OnTriggerTypeEntryNodeContent)node.content).entryType == (int)type){
                        RunFromNode(node);
                        return true;
                    }
                }
            }
        }

        return false;
    }

    public void Run(){
        RunFromNode(entryNode);
    }

    /// <summary>
    /// A second call while busy is dropped unless allowMultipleCalls is set; then threads no longer
    /// running are dropped and the new run starts alongside, and tracks, any threads still working.
    /// </summary>
    private void RunFromNode(GraphNode node){

        if(node == null){
            Debug.LogWarning("Tried to run a script without an entry node! " + gameObject.name, gameObject);
            return;
        }
        if(isBusy && !allowMultipleCalls){
            Debug.LogWarning("Tried to run a script that was already running! " + gameObject.name, gameObject);
            return;
        }

        // Registered before starting so the channel sees this script as busy from its first frame.
        RegisterOnChannel();

        _currentThreads.RemoveAll(thread => !thread.isRunning);

        _scriptState = ScriptState.Running;

        if(onStarted != null){
            onStarted();
        }

        ExecuteNode(node);
    }

    /// <summary>
    /// Soft stop lets threads end themselves and report in; hard stop ends them at once and drops
    /// the list, so the script can go idle immediately.
    /// </summary>
    public void Stop(bool soft = true){

        if(_scriptState == ScriptState.Idle){
            return;
        }

        // Threads stopped by a hard pause, or finished during a soft one, will not report in.
        if(_scriptState == ScriptState.Paused){
            _currentThreads.RemoveAll(thread => !thread.isRunning);
        }

        _scriptState = ScriptState.Cancelling;

        if(debug){
            Debug.Log("stopping script " + gameObject.name);
        }

        if(soft){
            foreach(ScriptThread thread in _currentThreads){
                thread.SoftStop();
            }
        }
        else{

            foreach(ScriptThread thread in _currentThreads){
                thread.Stop();
            }
            _currentThreads.Clear();
        }
        _nodeQueue.Clear();
        TryFinishScript();
    }

    /// <summary>
    /// Soft pause leaves threads running; one that finishes while paused stays in the list and goes
    /// on to its next nodes on Resume. Hard pause stops them, to be run again on Resume.
    /// </summary>
    public void Pause(bool soft = true){
        if(_scriptState == ScriptState.Running){
            _scriptState = ScriptState.Paused;
            _isSoftPaused = soft;

            if(!soft){
                foreach(ScriptThread thread in _currentThreads){
                    thread.Stop();
                }
            }
        }
    }

    public void Resume(){
        if(_scriptState == ScriptState.Paused){
            _scriptState = ScriptState.Running;

            RegisterOnChannel();

            // Copied because a thread may finish inside Run and remove itself from the list.
            ScriptThread[] threadsCopy = _currentThreads.ToArray();

            for(int i=0; i < threadsCopy.Length; i++){
                if(threadsCopy[i] != null){
                    if(!_isSoftPaused){
                        threadsCopy[i].Run();
                    }
                    else if(!threadsCopy[i].isRunning){
                        OnThreadFinished(threadsCopy[i]);
                    }
                }
            }
        }
    }

    private void RegisterOnChannel(){
        if(channel != null){
            channel.RegisterScript(this);
        }
    }

    /// <summary>
    /// A trigger with no matching trigger entry node falls back to the main entry, but only on
    /// Entered.
    /// </summary>
    protected override void OnTriggered(TriggerState state){
        if( !RunFromTriggerType(state) ){
            if(state == TriggerState.Entered){
                Run();
            }
        }
    }

    //recursive method for navigating and executing a node structure
    private void ExecuteNode(GraphNode node){

        if(debug){
            Debug.Log("EXECUTING: " + node.content.GetType() + " " + node.id + " " + (node.content.GetType().IsAssignableFrom(typeof(ScriptCommandNodeContent)) ? ((ScriptCommandNodeContent)node.content).commandName : "" ) );
        }

        //entry nodes dont do anything, just proceed
        if(node.content.GetType() == typeof(EntryNodeContent)){
            ProgressFromPort(node.content.next);
        }
        else if(node.content.GetType() == typeof(ScriptCommandNodeContent)){

            if(((ScriptCommandNodeContent)node.content).active){
                LoadThread((ScriptCommandNodeContent)node.content);
            }
            else{
                ProgressFromPort(node.content.next);
            }
        }
        else if( node != null) {

            ProgressFromPort(node.content.next);
        }
        else{
            TryFinishScript();
        }

        // Finishes the script once no threads or pending nodes remain, e.g. when a branch ends in
        // an inactive node.
        TryFinishScript();
    }

    private void ProgressFromPort(GraphNodePort port){

        if(port ==null){
            return;
        }

        if(debug){
            Debug.Log("Progressing from port: " + port.name + " from " + port.selfNode.content.GetType() + "  connections: " + port.connectionCount);
        }

        //track all the connections
        //this is important because any thread could try to execute next so whichever runs first, and finishes executing should be the first thread to finish execution
        for(int i=0; i < port.connectionCount; i++){
            _nodeQueue.Add(port.GetConnection(i).selfNode);
        }

        //go through each connection
        for(int i=0; i < port.connectionCount; i++){
            ExecuteNode( port.GetConnection(i).selfNode );
            _nodeQueue.Remove(port.GetConnection(i).selfNode);
        }

        // Threads start only after all branches are queued; see RunLoadedThreads.
        RunLoadedThreads();
    }

    //for commands that need parallel nodes, call this to step through it
    public void RunParallelNode(NextPort port){
        ProgressFromPort(port);
    }

    //This will create and add the thread onto the queue
    private void LoadThread(ScriptCommandNodeContent content){

        if(debug){
            Debug.Log("loading thread on " + gameObject.name + ": " + content.commandName);
        }

        ScriptThread thread = new ScriptThread(this, content);
        thread.onThreadComplete += OnThreadFinished;
        _currentThreads.Add(thread);
        _threadQueue.Enqueue(thread);
    }

    //by running the threads in a following loop, we don't have to worry about
    //the first thread to complete being an issue, as all threads are delayed by 1 frame from being started and ended immediately.
    private void RunLoadedThreads(){
        while(_threadQueue.Count > 0){

            if(debug){
                Debug.Log("RUNNING thread on " + gameObject.name + ": " + _threadQueue.Peek().nodeContentRef.commandName);
            }

            _threadQueue.Dequeue().Run();
        }

        TryFinishScript();
    }

    /// <summary>
    /// While paused the finished thread stays in the list, so Resume goes on from it.
    /// </summary>
    private void OnThreadFinished(ScriptThread thread){

        if(_scriptState == ScriptState.Paused){
            return;
        }

        _currentThreads.Remove(thread);

        if(debug){
            Debug.Log("thead finished on " + gameObject.name + ": " + thread.nodeContentRef.commandName + "  CURRENT THREADS: " + _currentThreads.Count);
        }

        thread.onThreadComplete -= OnThreadFinished;

        // Branches continue only when running; during cancel the thread is just removed.
        if(_scriptState == ScriptState.Running){
            ProgressFromPort(thread.GetNext());
        }

        TryFinishScript();
    }

    /// <summary>
    /// Paused scripts never finish here, even with nothing left to run.
    /// </summary>
    private void TryFinishScript(){
        if(_currentThreads.Count == 0 && _nodeQueue.Count == 0 && _scriptState != ScriptState.Paused && _scriptState != ScriptState.Idle){

            _scriptState = ScriptState.Idle;

            if(debug){
                Debug.Log("successfully finished script " + gameObject.name);
            }

            if(onComplete != null){
                onComplete();
            }
        }
    }
}
