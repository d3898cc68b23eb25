using UnityEngine;

/// <summary>
/// Start of a script: does nothing itself and leads on through its "Next" port.
/// </summary>
public class EntryNodeContent : GraphNodeContent
{
    public EntryNodeContent() {
    }

    public override void InitializePorts() {
        nodeRef.RegisterPort(new NextPort(nodeRef, "Next", new Vector2(nodeSize.x + 4, nodeSize.y / 2)));
    }
}
