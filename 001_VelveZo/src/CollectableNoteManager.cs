using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lazily created singleton saved under the key "CollectableNoteManager"; it registers itself the
/// first time it is accessed.
/// </summary>
public class CollectableNoteManager : ISaveable
{
    private static CollectableNoteManager _main = null;

    public static CollectableNoteManager main
    {
        get
        {
            if (_main == null)
            {
                _main = new CollectableNoteManager();
                SaveUtility.RegisterSaveable("CollectableNoteManager", _main);
            }

            return _main;
        }
    }

    private List<string> _unlockedNotes = new List<string>();

    public void UnlockNote(string noteID)
    {
        // Each note is kept once, however often it is picked up.
        if (_unlockedNotes.Contains(noteID) == false)
        {
            _unlockedNotes.Add(noteID);
        }
    }

    public bool IsNoteUnlocked(string noteID)
    {
        return _unlockedNotes.Contains(noteID);
    }

    #region ISaveable Implementation

    public string SaveStateToJSON()
    {
        DataHelper settings = new DataHelper();

        settings.SetList<string>("unlockedNotes", _unlockedNotes);

        Debug.Log("Saved notes. " + _unlockedNotes.Count);

        return settings.ToJSON();
    }

    public void LoadStateFromJSON(string json)
    {
        DataHelper settings = new DataHelper(json);

        _unlockedNotes = settings.GetList<string>("unlockedNotes");

        Debug.Log("Loaded notes. " + _unlockedNotes.Count);
    }

    public void ResetState()
    {
        _unlockedNotes.Clear();
    }

    #endregion
}
