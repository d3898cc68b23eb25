/*
 * A named port on a node, holding a list of links to other ports. Links are kept symmetric:
 * AddConnection and RemoveConnection update both ports' lists, so a port is in a peer's list
 * exactly when the peer is in its own.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GraphNodePort
{
    private GraphNode _selfNode;
    private string _name = "";
    private Vector2 _offset = Vector2.zero;
    private List<GraphNodePort> _connections = new List<GraphNodePort>();

    public Vector2 offset { get { return _offset; } set { _offset = value; } }
    public int connectionCount { get { return _connections.Count; } }
    public GraphNode selfNode { get { return _selfNode; } }
    public string name { get { return _name; } }
    public virtual string icon { get { return "port_default.png"; } }

    public virtual Vector2 size { get { return new Vector2(24, 24); } }

    /// <summary>
    /// This is the first link, or null when the port has none.
    /// </summary>
    public GraphNodePort mainConnection { get { return GetConnection(0); } }

    public GraphNodePort(GraphNode node, string portName, Vector2 offst)
    {
        _selfNode = node;
        _offset = offst;
        _name = portName;
    }

    public GraphNodePort GetConnection(int i)
    {
        if (i < 0 || i >= _connections.Count)
        {
            return null;
        }

        return _connections[i];
    }

    public virtual Color GetConnectionColor(int i)
    {
        return new Color(0.6f, 0.6f, 0.6f);
    }

    public virtual Texture GetConnectionIcon(int i)
    {
        return null;
    }

    public virtual void OnConnectionClick(GraphNodePort port)
    {
    }

    /// <summary>
    /// Override this to restrict linking; AddConnection asks both ends, so either port can veto a
    /// link.
    /// </summary>
    public virtual bool IsConnectionValidTo(GraphNodePort port)
    {
        return true;
    }

    private bool IsConnectionEverValidTo(GraphNodePort port)
    {
        // This rejects a port on the same node, the port itself, and a link that is already
        // present.
        return port._selfNode != _selfNode && port != this && !_connections.Contains(port);
    }

    public void AddConnection(GraphNodePort port)
    {
        // All four checks must pass: both ports' overridable rules and both fixed rules. Because
        // the fixed rule rejects an existing link, adding an already linked pair again does
        // nothing.
        if (IsConnectionValidTo(port) && IsConnectionEverValidTo(port) && port.IsConnectionValidTo(this) && port.IsConnectionEverValidTo(this))
        {
            if (!_connections.Contains(port))
            {
                _connections.Add(port);
            }

            if (!port._connections.Contains(this))
            {
                port._connections.Add(this);
            }
        }
    }

    public void RemoveConnection(GraphNodePort port)
    {
        if (_connections.Contains(port))
        {
            _connections.Remove(port);
        }

        if (port._connections.Contains(this))
        {
            port._connections.Remove(this);
        }
    }

    public void ClearAllConnections()
    {
        // Each pass, RemoveConnection drops index 0 from both lists, so the loop ends once the
        // list is empty.
        while (_connections.Count > 0)
        {
            RemoveConnection(_connections[0]);
        }
    }
}
