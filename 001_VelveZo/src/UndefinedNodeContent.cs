using System.Collections.Generic;

/// <summary>
/// Stands for a node whose content could not be loaded. It keeps the raw node data and saves it back
/// unchanged, so the node is not lost; it has no ports and does nothing when run.
/// </summary>
public class UndefinedNodeContent : GraphNodeContent
{
    private Dictionary<string, object> _rawNodeData;

    public UndefinedNodeContent() {
        _rawNodeData = new Dictionary<string, object>();
    }

    public UndefinedNodeContent(Dictionary<string, object> rawNodeData) {
        _rawNodeData = rawNodeData ?? new Dictionary<string, object>();
    }

    public override Dictionary<string, object> ToDict() {
        return _rawNodeData;
    }

    /// <summary>
    /// A node saved as undefined loads its kept data back as it was.
    /// </summary>
    protected override void LoadFromDict(Dictionary<string, object> dict) {
        _rawNodeData = dict;
    }
}
