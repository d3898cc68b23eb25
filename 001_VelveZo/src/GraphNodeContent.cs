/*
 * This is the base class for a node's payload. GraphNode binds it with SetNode, then calls
 * InitWithData (which defaults to LoadFromDict) and InitializePorts, and it saves whatever ToDict
 * returns. Subclasses override the ToDict/LoadFromDict pair, port setup and the post-connection
 * hook; the base versions do nothing or return fixed defaults.
 */
using System.Collections.Generic;
using UnityEngine;

public class GraphNodeContent
{
    private GraphNode _nodeRef;

    /// <summary>
    /// This is null when the node has no port named Next.
    /// </summary>
    public virtual GraphNodePort next { get { return nodeRef.GetPort("Next"); } }
    public GraphNode nodeRef { get { return _nodeRef; } }
    public virtual Vector2 nodeSize { get { return new Vector2(260, 100); } }

    public GraphNodeContent()
    {
        
    }

    public virtual void InitWithData(Dictionary<string, object> data)
    {
        LoadFromDict(data);
    }
    
    public void SetNode(GraphNode nd)
    {
        _nodeRef = nd;
    }

    public virtual object GetValue()
    {
        return null;
    }
    
    public virtual string GetPainterType()
    {
        return "NodeContentPainter";
    }

    public virtual Dictionary<string, object> ToDict()
    {
        return new Dictionary<string, object>();
    }
    protected virtual void LoadFromDict(Dictionary<string, object> dict)
    {

    }
    
    public virtual void InitializePorts()
    {
    }

    public virtual void OnPostDeserializePortConnections()
    {
    }
}
