/*
 * Holds a graph's nodes by id and plugs into Unity serialization. The saved form is one JSON
 * string per node, written in OnBeforeSerialize and read back in OnAfterDeserialize. Loading runs
 * in two passes, first recreating every node and then restoring port links, because links name
 * their peer nodes by id. A failed load sets a flag that blocks saving.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using MiniJSON;

[UnityEngine.Scripting.Preserve]
[Serializable]
public class SerializableGraph : ISerializationCallbackReceiver, IEnumerable
{
    [HideInInspector]
    [SerializeField]
    private List<string> _serializedGraphList = new List<string>();
    /// <summary>
    /// Keyed by node id; AddNode keeps the ids unique within the graph.
    /// </summary>
    private Dictionary<int, GraphNode> _nodeLibrary = new Dictionary<int, GraphNode>();
    private bool _deserializeFailed = false;

    private UnityEngine.Object _referenceObject;
    public UnityEngine.Object referenceObject { get { return _referenceObject; } }
    
    public SerializableGraph()
    {
        
    }

    public SerializableGraph(UnityEngine.Object refObj)
    {
        _referenceObject = refObj;
    }

    public IEnumerator GetEnumerator()
    {
        return _nodeLibrary.Values.GetEnumerator();
    }

    public IEnumerable GetValue()
    {
        return _nodeLibrary.Values;
    }

    public void SetReferenceObject(UnityEngine.Object obj)
    {
        _referenceObject = obj;
    }

    public void Serialize()
    {
        OnBeforeSerialize();
    }

    /// <summary>
    /// Rebuilds the string list from the live nodes; the order follows the dictionary. After a
    /// failed load the loaded list is kept.
    /// </summary>
    public void OnBeforeSerialize()
    {
        if (_deserializeFailed)
        {
            return;
        }

        List<string> serializedList = new List<string>();

        foreach (GraphNode node in _nodeLibrary.Values)
        {
            serializedList.Add(node.Serialize());
        }

        this._serializedGraphList = serializedList;
    }

    public void OnAfterDeserialize()
    {
        try
        {
            // The flag is reset first, so a later successful load allows saving again.
            _deserializeFailed = false;
            _nodeLibrary.Clear();

            foreach (string serializedNode in _serializedGraphList)
            {
                // Nodes start with id -1, so Deserialize adopts their stored ids.
                GraphNode node = new GraphNode(this);
                node.Deserialize(serializedNode);
                AddNode(node);
            }

            // Every node must be in the library before this pass, since peer lookups go through
            // GetNode.
            foreach (GraphNode node in _nodeLibrary.Values)
            {
                node.DeserializePortConnections();
            }
        }
        catch (Exception e)
        {
            // The list is left as loaded, and OnBeforeSerialize keeps it until a load succeeds.
            _deserializeFailed = true;
            Debug.LogError("Error deserializing graph. Graph will not be saved until correctly deserialized.\n\n" + e.Message + "\n\n" + e.StackTrace);
        }
    }

    public int GetNewNodeID()
    {
        // Random.Range with int arguments excludes the maximum, so ids fall between 1 and 9999998;
        // draws repeat until one is unused in the library.
        int id = UnityEngine.Random.Range(1, 9999999);
        while (_nodeLibrary.ContainsKey(id))
        {
            id = UnityEngine.Random.Range(1, 9999999);
        }
        return id;
    }

    public GraphNode GetNode(int id)
    {
        if (!_nodeLibrary.ContainsKey(id))
        {
            return null;
        }
        return _nodeLibrary[id];
    }

    public void AddNode(GraphNode node)
    {
        if (_nodeLibrary.ContainsKey(node.id))
        {
            // A duplicate id is logged and the node is dropped, for example when two saved strings
            // carry the same id.
            Debug.LogError("Node with id " + node.id.ToString() + " already exists! Node not added.", _referenceObject);
            return;
        }
        _nodeLibrary.Add(node.id, node);
    }

    public void RemoveNode(GraphNode node)
    {
        // Links are cleared first so that no other node's ports keep a reference to the removed
        // node.
        node.ClearAllPortConnections();
        _nodeLibrary.Remove(node.id);
    }
}
