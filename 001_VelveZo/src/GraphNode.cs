/*
 * A graph node owns an id, an integer-truncated position, one GraphNodeContent and a set of named
 * ports, and round-trips all of it through a MiniJSON string. Loading happens in two phases.
 * Deserialize rebuilds the id, position and content, and the content's InitializePorts registers
 * the ports. Only after every node of the graph exists does DeserializePortConnections reconnect
 * ports, looking up peer nodes by id. The JSON is kept in _serializedJSON between the two phases,
 * and the copy constructor reuses the same path to clone a node under a fresh id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MiniJSON;

[UnityEngine.Scripting.Preserve]
public class GraphNode
{
    private int _id = -1;
    private Vector2 _position = Vector2.zero;
    private SerializableGraph _graphRef;
    private GraphNodeContent _content;
    /// <summary>
    /// Ports are stored twice: the dictionary gives lookup by name, and _portList keeps
    /// registration order for GetPort(int). RegisterPort and RemovePort keep both in step.
    /// </summary>
    private Dictionary<string, GraphNodePort> _ports = new Dictionary<string, GraphNodePort>();
    private List<GraphNodePort> _portList = new List<GraphNodePort>();

    private static System.Random _rand;

    private string _serializedJSON = "";

    public SerializableGraph graphRef { get { return _graphRef; } }
    public GraphNodeContent content { get { return _content; } }
    public int id { get { return _id; } }
    public Vector2 position { get { return _position; } set { _position = value; } }
    public int portCount { get { return _ports.Count; } }

    public GraphNode(SerializableGraph graph, GraphNodeContent content)
    {
        _ports = new Dictionary<string, GraphNodePort>();

        _graphRef = graph;

        // The id is drawn from the graph, which draws again until it finds an id not already in
        // its library.
        if (_id <= 0)
        {
            _id = _graphRef.GetNewNodeID();
        }

        _content = content;
        // SetNode comes before InitializePorts so that overrides of InitializePorts can reach this
        // node through nodeRef.
        _content.SetNode(this);
        _content.InitializePorts();
    }

    /// <summary>
    /// This leaves _id at -1 and no content, so Deserialize must follow; the -1 lets it adopt the
    /// stored id.
    /// </summary>
    public GraphNode(SerializableGraph graph)
    {
        _ports = new Dictionary<string, GraphNodePort>();
        _graphRef = graph;
    }

    public GraphNode(GraphNode otherNode)
    {
        _ports = new Dictionary<string, GraphNodePort>();

        // The source is serialized afresh so the clone reflects its current state; the string is
        // also kept on the source.
        otherNode._serializedJSON = otherNode.Serialize();

        _graphRef = otherNode._graphRef;
        _serializedJSON = otherNode._serializedJSON;
        // The new id is set before Deserialize, whose _id < 0 check then keeps it instead of the
        // copied one. Links are not restored here; content and ports come only from the stored
        // type and content data.
        _id = _graphRef.GetNewNodeID();

        Deserialize(_serializedJSON);
        Serialize();
    }

    public GraphNodePort RegisterPort(GraphNodePort port)
    {
        // A port whose name is already registered is ignored, yet the argument is still returned,
        // so the result does not tell the caller whether it was added.
        if (!_ports.ContainsKey(port.name))
        {
            _ports.Add(port.name, port);
            _portList.Add(port);
        }
        return port;
    }

    public void RemovePort(string portName)
    {
        if (_ports.ContainsKey(portName))
        {
            _portList.Remove(_ports[portName]);
            // Links are cleared on both sides before the port leaves the dictionary, so no peer
            // port keeps a link to a detached port.
            _ports[portName].ClearAllConnections();
            _ports.Remove(portName);
        }
    }

    public void ClearAllPortConnections()
    {
        foreach (GraphNodePort port in _ports.Values)
        {
            port.ClearAllConnections();
        }
    }

    public GraphNodePort GetPort(string name)
    {
        if (_ports.ContainsKey(name))
        {
            return _ports[name];
        }
        return null;
    }

    public GraphNodePort GetPort(int index)
    {
        if (index >= 0 && index < _portList.Count)
        {
            return _portList[index];
        }
        return null;
    }

    public string Serialize()
    {
        var data = new Dictionary<string, object>();

        data.Add("_id", _id);

        // Position is truncated toward zero; for example, (12.7, -3.4) is stored as 12 and -3.
        data.Add("_position_x", (int)_position.x);
        data.Add("_position_y", (int)_position.y);

        // The content's runtime type name is stored so that Deserialize can recreate it with
        // Activator.CreateInstance.
        data.Add("_type", _content.GetType().ToString());

        data.Add("_content", _content.ToDict());

        var portConns = new List<object>();

        if (_ports == null)
        {
            _ports = new Dictionary<string, GraphNodePort>();
        }

        foreach (string key in _ports.Keys)
        {
            GraphNodePort port = _ports[key];
            var portConnData = new Dictionary<string, object>();

            portConnData.Add("name", key);

            var conns = new List<object>();

            // Each link is written as the peer's node id and port name. Both ends of a link write
            // it; on reload the second AddConnection is rejected as already present, so no
            // duplicate forms.
            for (int i = 0; i < port.connectionCount; i++)
            {
                var conn = new Dictionary<string, object>();
                conn.Add("nodeID", port.GetConnection(i).selfNode.id);
                conn.Add("portName", port.GetConnection(i).name);

                conns.Add(conn);
            }

            portConnData.Add("connections", conns);

            portConns.Add(portConnData);
        }

        data.Add("_ports", portConns);

        return Json.Serialize(data);
    }

    public void Deserialize(string json)
    {
        if (json == null || json == "")
        {
            json = "{}";
        }

        _serializedJSON = json;

        try
        {
            var data = (Dictionary<string, object>)Json.Deserialize(json);

            // Only a node whose id is still -1, as built by GraphNode(SerializableGraph), takes
            // the stored id; a node that already has one keeps it.
            if (this._id < 0)
            {
                this._id = (int)data["_id"];
            }

            int posX = (int)data["_position_x"];
            int posY = (int)data["_position_y"];

            _position = new Vector2(posX, posY);

            Type type = Type.GetType((string)data["_type"]);

            var contentData = (Dictionary<string, object>)data["_content"];
            // The content type needs a public parameterless constructor for
            // Activator.CreateInstance.
            _content = (GraphNodeContent)Activator.CreateInstance(type);

            if (_rand == null)
            {
                _rand = new System.Random();
            }

            _content.SetNode(this);
            _content.InitWithData(contentData);
            _content.InitializePorts();

        }
        catch (Exception e)
        {
            Debug.LogError("Error deserializing SerializableGraphNode on " + this.graphRef.referenceObject.name + ".\n\n" + e.Message + "\n\n" + e.StackTrace, graphRef.referenceObject);
            // On failure the parsed JSON is handed to an UndefinedNodeContent so the node still
            // has content; fields assigned before the failure, such as the position, stay as set.
            _content = new UndefinedNodeContent((Dictionary<string, object>)Json.Deserialize(json));
            _content.SetNode(this);
        }
    }

    public void DeserializePortConnections()
    {
        // This reads the JSON stored by the last Deserialize, so it must come after it. It must
        // also run only once every node of the graph is in the library, because peers are found by
        // id.
        Dictionary<string, object> dict = (Dictionary<string, object>)Json.Deserialize(_serializedJSON);
        List<object> ports = (List<object>)dict["_ports"];
        foreach (Dictionary<string, object> portConn in ports)
        {
            string portName = (string)portConn["name"];
            // Saved port names with no port registered now are skipped silently, as are peers
            // whose node or port no longer exists.
            if (_ports.ContainsKey(portName))
            {
                List<object> conns = (List<object>)portConn["connections"];
                foreach (Dictionary<string, object> conn in conns)
                {
                    int nodeID = (int)conn["nodeID"];
                    string otherPortName = (string)conn["portName"];

                    GraphNode node = _graphRef.GetNode(nodeID);
                    if (node != null)
                    {
                        GraphNodePort otherPort = node.GetPort(otherPortName);
                        if (otherPort != null)
                        {
                            _ports[portName].AddConnection(otherPort);
                        }

                    }
                }
            }
        }

        // The content hook runs after this node's own saved links are restored.
        _content.OnPostDeserializePortConnections();
    }
}
