using System.Collections.Generic;

/// <summary>
/// Per-thread state handed to commands: keyed values that survive a re-run on Resume (such as
/// "choicePath" and "lineAt"), the cancel flag, and the parallel-branch trigger.
/// </summary>
public class ScriptThreadMetaData
{
    //-----Delegates-----
    public delegate void ParallelThreadDelegate(string parallelID);
    //-----Events-----
    public event ParallelThreadDelegate onParallelThreadTrigger;
    public event MessageDelegate onHardCancelled;

    //-----Variables-----
    private ScriptThread _threadRef;
    private bool _isCancelled = false;
    private Dictionary<string, object> _metaData = new Dictionary<string, object>();

    //-----Properties-----
    public ScriptThread threadRef { get { return _threadRef; } }
    public bool isCancelled { get { return _isCancelled; } }

    //-----Constructors-----
    public ScriptThreadMetaData(ScriptThread thread)
    {
        _threadRef = thread;
    }

    //-----Public Methods-----
    public bool HasMetaData<T>(string key)
    {
        return _metaData.ContainsKey(key) && _metaData[key] is T;
    }

    /// <summary>
    /// A missing key, or a value of another type, gives default(T).
    /// </summary>
    public T GetMetaData<T>(string key)
    {
        if (HasMetaData<T>(key))
        {
            return (T)_metaData[key];
        }
        return default(T);
    }

    public void SetMetaData<T>(string key, T value)
    {
        _metaData[key] = value;
    }

    /// <summary>
    /// Starts the branch on the node's parallel port of that id ("Any", "Answer 2", ...).
    /// </summary>
    public void TriggerParallelThread(string parallelID)
    {
        if (onParallelThreadTrigger != null)
        {
            onParallelThreadTrigger(parallelID);
        }
    }

    /// <summary>
    /// The index form, used per list item (PlayLines' line index), is the same id as text.
    /// </summary>
    public void TriggerParallelThread(int index)
    {
        TriggerParallelThread(index.ToString());
    }

    /// <summary>
    /// Called each time the thread (re)starts, so a thread resumed after a cancel runs normally.
    /// </summary>
    public void TriggerResume()
    {
        _isCancelled = false;
    }

    /// <summary>
    /// Soft only raises the flag the command polls; hard also tells listeners to stop at once.
    /// </summary>
    public void TriggerCancel(bool soft = false)
    {
        _isCancelled = true;

        if (!soft && onHardCancelled != null)
        {
            onHardCancelled();
        }
    }
}
