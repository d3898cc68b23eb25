/*
 * A MonoBehaviour that groups the Scripts which register on it while running, so they can be
 * stopped, paused, resumed or checked for busyness together. It joins ScriptChannelSystem.main on
 * Start and leaves it on destroy. Its Update drops scripts that are destroyed or no longer busy.
 * It can also bookmark one script entry point, which is mirrored into the nested
 * ScriptChannelManager. That manager is a lazily created singleton holding bookmark records keyed
 * by scene and object name, saved and loaded as JSON through DataHelper.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;


public class ScriptChannel : MonoBehaviour
{
    /// <summary>
    /// Scripts add themselves through RegisterScript when they start or resume, and the Contains
    /// check keeps each one listed once.
    /// </summary>
    private List<Script> _currentScriptsRunning = new List<Script>();

    private Script _bookmarkedScript;
    private string _bookmarkedEntry;

    void Start()
    {
        // A channel that starts before any ScriptChannelSystem exists is never added to it, so the
        // system's busy checks won't see it.
        if(ScriptChannelSystem.main != null)
        {
            ScriptChannelSystem.main.AddChannel(this);
        }
    }

    private void OnDestroy()
    {
        if(ScriptChannelSystem.main != null)
        {
            ScriptChannelSystem.main.RemoveChannel(this);
        }
    }

    private void Update()
    {
        for(int i=0; i < _currentScriptsRunning.Count; i++)
        {
            // Unity's overloaded == also treats destroyed scripts as null, so they are pruned here
            // too.
            if(_currentScriptsRunning[i] == null || !_currentScriptsRunning[i].isBusy )
            {
                _currentScriptsRunning.RemoveAt(i);
                // Stepping back re-checks the element that RemoveAt shifted into slot i.
                i--;
            }
        }
    }

    public void RegisterScript(Script script)
    {
        if(!_currentScriptsRunning.Contains(script))
        {
            _currentScriptsRunning.Add(script);
        }
    }

    /// <summary>
    /// soft is passed to Script.Stop. A soft stop lets threads wind down; a hard stop stops them
    /// and clears them at once.
    /// </summary>
    public void StopChannel(bool soft, Script except= null)
    {
        for (int i = 0; i < _currentScriptsRunning.Count; i++)
        {
            if(_currentScriptsRunning[i] != null && _currentScriptsRunning[i] != except)
            {
                _currentScriptsRunning[i].Stop(soft);
            }
        }

        //if the exception script persists, then keep it running, otherwise clear entirely
        if (except != null && _currentScriptsRunning.Contains(except))
        {
            _currentScriptsRunning.Clear();
            _currentScriptsRunning.Add(except);
        }
        else
        {
            _currentScriptsRunning.Clear();
        }
    }

    /// <summary>
    /// The list is left as is, so ResumeChannel reaches the same scripts. Script.Pause only acts on
    /// scripts that are Running.
    /// </summary>
    public void PauseChannel(bool soft, Script except = null)
    {
        for (int i = 0; i < _currentScriptsRunning.Count; i++)
        {
            if (_currentScriptsRunning[i] != null && _currentScriptsRunning[i] != except)
            {
                _currentScriptsRunning[i].Pause(soft);
            }
        }
    }

    public void ResumeChannel()
    {
        for (int i = 0; i < _currentScriptsRunning.Count; i++)
        {
            if (_currentScriptsRunning[i] != null)
            {
                // A resumed script may call RegisterScript on this channel again, but the Contains
                // check stops it from being added a second time.
                _currentScriptsRunning[i].Resume();
            }
        }
    }

    //is this channel full
    public bool IsChannelBusy()
    {
        for (int i = 0; i < _currentScriptsRunning.Count; i++)
        {
            if (_currentScriptsRunning[i] != null && _currentScriptsRunning[i].isBusy)
            {
                return true;
            }
        }
        return false;
    }

    public bool IsChannelBusy(List<string> skipScripts) {
        for (int i = 0; i < _currentScriptsRunning.Count; i++) {

            // Names are compared exactly against the GameObject name. With busy scripts A and B,
            // skipping ["A"] still returns true, while skipping ["A","B"] returns false.
            if(_currentScriptsRunning[i] != null && skipScripts.Contains(_currentScriptsRunning[i].name)) {
                continue;
            }

            if (_currentScriptsRunning[i] != null && _currentScriptsRunning[i].isBusy) {
                return true;
            }
        }
        return false;
    }

    public void Bookmark(Script script, string entryPoint)
    {
        _bookmarkedScript = script;
        _bookmarkedEntry = entryPoint;
        // Clearing every record first, across all channels and scenes, leaves the manager holding
        // at most this one bookmark.
        ScriptChannelManager.main.ClearAllStates();
        ScriptChannelManager.main.SaveState(SceneManager.GetActiveScene().name, gameObject.name, script, entryPoint);
    }

    public void RunBookmark()
    {
        if (_bookmarkedScript != null)
        {
            // This uses the in-memory reference, not the saved record. It runs the first custom
            // entry node whose key matches, subject to the script's own busy check.
            if (!_bookmarkedScript.RunFromEntryPoint(_bookmarkedEntry))
            {
                Debug.LogWarning("Entry point '" + _bookmarkedEntry + "' not found on script '" + _bookmarkedScript + "'.", _bookmarkedScript.gameObject);
            }
        }
    }

    public bool HasBookmark()
    {
        return _bookmarkedScript != null;
    }

    public void ClearBookmark()
    {
        _bookmarkedScript = null;
        _bookmarkedEntry = "";
        // Only the record for this channel's GameObject in the active scene is removed.
        ScriptChannelManager.main.ClearState(SceneManager.GetActiveScene().name, gameObject.name);
    }

    public class ScriptChannelManager : ISaveable
    {
        /// <summary>
        /// The instance is created on first access to main, and its constructor registers it with
        /// SaveUtility.
        /// </summary>
        private static ScriptChannelManager _main;
        public static ScriptChannelManager main
        {
            get
            {
                if (_main == null)
                {
                    _main = new ScriptChannelManager();
                }
                return _main;
            }
        }

        // dictionary of scriptchannel name, to savable script info
        private Dictionary<string, ScriptChannelState> _savedStates = new Dictionary<string, ScriptChannelState>();


        //empty constructor registers the save key "ScriptChannelManager if it doesn't already exist
        public ScriptChannelManager()
        {
            SaveUtility.RegisterSaveable("ScriptChannelManager", this);
        }

        //save state to a temporary variable
        public void SaveState(string scene, string gameObjectName, Script script, string entryPoint)
        {
            // For example, scene "Town" and object "Channel1" give the key "Town_Channel1".
            string key = scene + "_" + gameObjectName;

            ScriptChannelState state = new ScriptChannelState();
            // Only the script's GameObject name is recorded, not a reference to the script.
            state.scriptObject = script.gameObject.name;
            state.entryPoint = entryPoint;

            if (_savedStates.ContainsKey(key)) {
                _savedStates[key] = state;
            }
            else
            {
                _savedStates.Add(key, state);
            }
        }

        //clear state from the temporary variable
        public void ClearState(string scene, string gameObjectName)
        {
            string key = scene + "_" + gameObjectName;

            if (_savedStates.ContainsKey(key))
            {
                _savedStates.Remove(key);
            }
        }

        public void ClearAllStates()
        {
            _savedStates.Clear();
        }

        public ScriptChannelState RetrieveBookmark(string scene, string gameObjectName)
        {
            string key = scene + "_" + gameObjectName;

            if (_savedStates.ContainsKey(key)) {
                return _savedStates[key];
            }

            // A missing key yields a fresh state with empty strings, never null.
            return new ScriptChannelState();
        }

        //saveable interface
        public string SaveStateToJSON()
        {

            DataHelper data = new DataHelper();

            foreach(string channelName in _savedStates.Keys)
            {
                DataHelper helper = new DataHelper();

                // The "scriptChannel" field holds the scene_object key, not a channel name.
                helper.SetValue("scriptChannel", channelName);
                helper.SetValue("scriptObject", _savedStates[channelName].scriptObject);
                helper.SetValue("entryPoint", _savedStates[channelName].entryPoint);

                data.AddToList("bookmarks", helper.data);

            }

            return data.ToJSON();
        }

        //saveable interface
        public void LoadStateFromJSON(string json)
        {
            DataHelper data = new DataHelper(json);

            // Entries are added on top of any already held. Dictionary.Add throws if a key is
            // already present, and missing fields default to "".
            foreach( object entry in data.GetList("bookmarks"))
            {
                DataHelper helper = new DataHelper(entry);

                ScriptChannelState state = new ScriptChannelState();
                state.scriptObject = helper.GetValue("scriptObject", "");
                state.entryPoint = helper.GetValue("entryPoint", "");

                _savedStates.Add(helper.GetValue("scriptChannel", ""), state);
            }

        }

        //saveable interface
        public void ResetState()
        {
            _savedStates.Clear();
        }

    }

    /// <summary>
    /// A plain record of a bookmarked script's GameObject name and its entry key, both defaulting
    /// to empty strings.
    /// </summary>
    public class ScriptChannelState
    {
        public string scriptObject = "";
        public string entryPoint = "";
    }
}
