/*
 * Holds a serialized list of dialog lines as a Unity asset and loads or unloads them together for
 * one language. Lookups by ID scan the list in order, and GetNewKeyForCharacter uses that lookup
 * to find the first unused key. Load and Unload run at once, while LoadAsync and UnloadAsync run
 * coroutines through YieldHelper in play mode and fall back to the blocking versions otherwise.
 * The shared _loadingState makes repeat load or unload calls return early, and AddLine uses it
 * together with _loadedLanguage to load lines added after loading has begun.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Oxenfree;

public class DialogPackage : ScriptableObject, IEnumerable
{
    [SerializeField]
    List<DialogLine> _lines = new List<DialogLine>();
    /// <summary>
    /// Set when a load starts and read by AddLine, so late-added lines load in the same language as
    /// the rest.
    /// </summary>
    SystemLanguage _loadedLanguage = SystemLanguage.Unknown;
    LoadingState _loadingState;

    public List<DialogLine> lines
    {
        get { return _lines; }
    }

    public LoadingState loadingState
    {
        get { return _loadingState; }
    }

    public bool isLoaded
    {
        get { return _loadingState == LoadingState.Loaded; }
    }

    public int lineCount
    {
        get { return _lines.Count; }
    }

    /// <summary>
    /// Walks every line on each read, so the cost grows with the list size.
    /// </summary>
    public int loadedLineCount
    {
        get
        {
            int count = 0;
            foreach (DialogLine line in _lines)
            {
                if (line.isLoaded) count++;
            }

            return count;
        }
    }

    /// <summary>
    /// Builds a new list on each read; changing it does not change the package.
    /// </summary>
    public List<string> lineKeys
    {
        get
        {
            List<string> lns = new List<string>();
            foreach (DialogLine line in _lines)
            {
                lns.Add(line.lineID);
            }

            return lns;
        }
    }

    /// <summary>
    /// Find a specific line.
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public DialogLine this[string id]
    {
        get
        {
            foreach (DialogLine line in _lines)
            {
                // The first line with a matching ID wins, so a later duplicate can't be reached by
                // ID; no match gives null.
                if (line.lineID == id)
                {
                    return line;
                }
            }

            return null;
        }
    }
    /// <summary>
    /// Allow for iteration over lines.
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public DialogLine this[int index]
    {
        get
        {
            if (index < 0 || index >= _lines.Count)
            {
                throw new System.ArgumentOutOfRangeException();
            }
            return _lines[index];
        }
    }
    public IEnumerator GetEnumerator()
    {
        return _lines.GetEnumerator();
    }
    /// <summary>
    /// Gets a new key for every character
    /// </summary>
    /// <param name="chr"></param>
    /// <returns></returns>
    public string GetNewKeyForCharacter(string chr)
    {
        // Counts up from 1 until the key is unused. With chr "A" and keys A_0001 and A_0002 taken,
        // it returns A_0003. D4 pads to four digits, and past 9999 the number just grows longer.
        // Each probe is a full list scan.
        int lineIdNum = 1;
        string newKey = chr + "_" + lineIdNum.ToString("D4");

        while (this[newKey] != null)
        {
            lineIdNum++;
            newKey = chr + "_" + lineIdNum.ToString("D4");
        }

        return newKey;
    }
    /// <summary>
    /// Add a <see cref="DialogLine"/> to this instance.
    /// </summary>
    /// <param name="line"></param>
    public void AddLine(DialogLine line)
    {
        _lines.Add(line);
        // Lines added while loading or loaded are loaded at once with the stored language.
        if (_loadingState == LoadingState.Loaded || _loadingState == LoadingState.Loading)
        {
            line.Load(_loadedLanguage, true);
        }
    }
    /// <summary>
    /// Remove a <see cref="DialogLine"/> from this instance.
    /// </summary>
    /// <param name="line"></param>
    public void RemoveLine(DialogLine line)
    {
        _lines.Remove(line);
    }

    /// <summary>
    /// Loads this package, blocking game loading.
    /// </summary>
    /// <param name="lang"></param>
    public void Load(SystemLanguage lang = SystemLanguage.Unknown)
    {
        Debug.Log("Loading package: "+name);
        // An already loaded package returns here even for a different language, so switching
        // language needs Unload first.
        if (_loadingState == LoadingState.Loading || _loadingState == LoadingState.Loaded)
        {
            return;
        }

        foreach (DialogLine line in _lines)
        {
            line.Load(lang, false);
        }

        // The language and state are set only after every line has loaded; this path never sets
        // Loading.
        _loadedLanguage = lang;
        _loadingState = LoadingState.Loaded;
        Debug.Log("Done Loading package: "+name);
    }

    /// <summary>
    /// Unloads this package, blocking game loading.
    /// </summary>
    public void Unload()
    {
        // Only None and Unloading are skipped, so this also unloads a package that is still
        // loading.
        if (_loadingState == LoadingState.None || _loadingState == LoadingState.Unloading)
        {
            return;
        }

        foreach (DialogLine line in _lines)
        {
            line.Unload();
        }

        _loadingState = LoadingState.None;
    }

    /// <summary>
    /// Loads this package in the background, yielding/spreading CPU usage over several frames using the method below.
    /// </summary>
    /// <param name="lang"></param>
    /// <returns></returns>
    public Coroutine LoadAsync(SystemLanguage lang = SystemLanguage.Unknown)
    {
        // Outside play mode the blocking Load runs and null is returned, so callers must accept a
        // null Coroutine.
        if (Application.isPlaying)
            return YieldHelper.StartCoroutine(_LoadAsync(lang));
        else
        {
            Load(lang);
            return null;
        }
    }

    private IEnumerator _LoadAsync(SystemLanguage lang = SystemLanguage.Unknown)
    {
        if (_loadingState == LoadingState.Loading || _loadingState == LoadingState.Loaded)
        {
            yield break;
        }

        // Set before the first yield so a second LoadAsync during this load stops at the check
        // above.
        _loadingState = LoadingState.Loading;
        _loadedLanguage = lang;

        for (int i = 0; i < _lines.Count; i += 3)
        {
            if (i + 4 < _lines.Count)
            {
                _lines[i+1].Load(lang, true);
                _lines[i+2].Load(lang, true);
            }
            else if (i + 1 < _lines.Count)
            {
                yield return _lines[i+1].Load(lang, true);
                if (i + 2 < _lines.Count)
                {
                    yield return _lines[i+2].Load(lang, true);
                }
            }
            yield return _lines[i].Load(lang, true);
        }

        // Loaded is set only after the last awaited load has finished.
        _loadingState = LoadingState.Loaded;
    }

    /// <summary>
    /// Unloads this package in the background, yielding/spreading CPU usage over several frames using the method below.
    /// </summary>
    /// <returns></returns>
    public Coroutine UnloadAsync()
    {
        if (Application.isPlaying)
            return  YieldHelper.StartCoroutine(_UnloadAsync());
        else
        {
            Unload();
            return null;
        }
    }

    private IEnumerator _UnloadAsync()
    {
        if (_loadingState == LoadingState.None || _loadingState == LoadingState.Unloading)
        {
            yield break;
        }

        // Marks the work as under way so repeat UnloadAsync calls return early.
        _loadingState = LoadingState.Unloading;

        // Unloads two lines per frame. With 5 lines, the frames unload (0,1), (2,3), then (4).
        for (int i = 0; i < _lines.Count; i += 2)
        {
            _lines[i].Unload();

            // Guards the second line when the count is odd.
            if (i < _lines.Count - 1)
            {
                _lines[i+1].Unload();
            }

            yield return null;
        }

        _loadingState = LoadingState.None;
    }
}
