/*
 * Runs one command node. Run loads the node's parameters, hands the thread's metadata to them, and
 * starts a coroutine on the owning Script that executes the command. An IEnumerator result is
 * itself run as a coroutine and awaited; any other result is stored on the node's return port.
 * onThreadComplete fires when the coroutine finishes, and parallel triggers from the metadata
 * start other nodes only while the thread is still continuing.
 */
using System.Collections.Generic;
using System.Collections;

public class ScriptThread
{
    //-----Delegates-----
    public delegate void ThreadDelegate(ScriptThread thread);
    //-----Events-----
    public event ThreadDelegate onThreadComplete;

    //-----Variables-----
    private ScriptCommandNodeContent _nodeContentRef;
    private bool _isRunning = false;
    /// <summary>
    /// Stop and SoftStop clear this flag; while it is false, parallel triggers are ignored.
    /// </summary>
    private bool _isContinuing = false;

    protected ScriptThreadMetaData _metaData;

    private UnityEngine.Coroutine _coroutine;
    private Script _scriptRef;

    //-----Properties-----
    public bool isRunning { get { return _isRunning; } }
    public Script scriptRef { get { return _scriptRef; } }
    public ScriptCommandNodeContent nodeContentRef { get { return _nodeContentRef; } }

    //-----Constructors-----
    public ScriptThread(Script script, ScriptCommandNodeContent nodeContent)
    {
        _scriptRef = script;
        _nodeContentRef = nodeContent;
        _metaData = new ScriptThreadMetaData(this);
        _metaData.onParallelThreadTrigger += OnParallelThreadTrigger;
    }
    private void OnParallelThreadTrigger(string parallelID)
    {
        if(_isContinuing)
        {
            _scriptRef.RunParallelNode(_nodeContentRef.GetParallelPort(parallelID));
        }
    }

    //-----Public Methods-----
    public void Run()
    {
        _nodeContentRef.LoadParameters();
        _nodeContentRef.command.UpdateMetaDataRef(_metaData);

        _metaData.TriggerResume();

        _isRunning = true;
        _isContinuing = true;
        _coroutine = _scriptRef.StartCoroutine(RunCoroutine());
    }

    public GraphNodePort GetNext() // Next path based on meta
    {
        if (_metaData.HasMetaData<string>("choicePath"))
        {
            // A choicePath of "A" selects the port "Next_A"; if that port is missing the result is
            // null rather than a fallback to Next.
            return nodeContentRef.nodeRef.GetPort("Next_" + _metaData.GetMetaData<string>("choicePath"));
        }

        return nodeContentRef.nodeRef.GetPort("Next");
    }

    public void Stop()
    {
        _isContinuing = false;
        _isRunning = false;

        _metaData.TriggerCancel();

        if (_coroutine != null)
        {
            // Once stopped, the coroutine never reaches the completion event.
            _scriptRef.StopCoroutine(_coroutine);
        }
    }

    public void SoftStop()
    {
        // Unlike Stop, this leaves the coroutine running and isRunning set until the coroutine
        // ends, so onThreadComplete still fires.
        _isContinuing = false;

        _metaData.TriggerCancel(true);
    }

    //-----Private Methods-----
    private IEnumerator RunCoroutine()
    {
        object result = null;
        result = _nodeContentRef.command.Execute();
        if(result != null && typeof(IEnumerator).IsAssignableFrom(result.GetType()))
        {
            UnityEngine.Coroutine routine = _scriptRef.StartCoroutine((IEnumerator)result);
            yield return routine;
        }
        else
        {
            // Only a result that is not an IEnumerator is stored on the return port.
            if (_nodeContentRef.returnPort != null)
            {
                _nodeContentRef.returnPort.SetStoredValue(result);
            }
        }

        _isRunning = false;

        if (onThreadComplete != null)
        {
            onThreadComplete(this);
        }
    }
}
