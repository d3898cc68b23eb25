/*
 * Entry node content that adds one string key to the base fields, written to and read from
 * "entryKey".
 */
using System.Collections.Generic;

/// <summary>
/// Named entry, run by Script.RunFromEntryPoint with its key.
/// </summary>
public class CustomEntryNodeContent : EntryNodeContent
{
    private string _entryKey = "";

    public string entryKey { get { return _entryKey; } }

    public CustomEntryNodeContent() {
    }

    public override Dictionary<string, object> ToDict() {
        Dictionary<string, object> conDict = base.ToDict();
        // Add throws if the base dictionary already has an "entryKey" entry.
        conDict.Add("entryKey", _entryKey);
        return conDict;
    }

    protected override void LoadFromDict(Dictionary<string, object> dict) {
        base.LoadFromDict(dict);
        // A dictionary without "entryKey" makes this indexer throw.
        _entryKey = (string)dict["entryKey"];
    }
}
