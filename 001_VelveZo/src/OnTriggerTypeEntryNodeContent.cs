using System.Collections.Generic;

/// <summary>
/// Entry run when the script is triggered with the matching TriggerState.
/// </summary>
public class OnTriggerTypeEntryNodeContent : EntryNodeContent
{
    private int _entryType = (int)TriggerState.Entered;

    /// <summary>
    /// The TriggerState as an int, the form it is saved in.
    /// </summary>
    public int entryType { get { return _entryType; } }

    public OnTriggerTypeEntryNodeContent() {
    }

    public override Dictionary<string, object> ToDict() {
        Dictionary<string, object> conDict = base.ToDict();
        conDict.Add("entryType", _entryType);
        return conDict;
    }

    protected override void LoadFromDict(Dictionary<string, object> dict) {
        base.LoadFromDict(dict);
        _entryType = (int)dict["entryType"];
    }
}
