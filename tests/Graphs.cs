/*
 * Test helpers that assemble a Script's node graph from hand-written JSON fragments and load it
 * the way the component loads its own saved graph. Node, Port, Link, Command and Param each return
 * one fragment, and nesting their calls gives a complete node list. Build writes that list into
 * the graph's private field and deserializes it, and Chain wires an entry node to a run of command
 * nodes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Tests
{
    // Builds a Script's graph as the list of node JSON strings that GraphNode writes, then deserializes it as Unity would.
    public static class Graphs
    {
        public static string Node(int id, string type, string content, params string[] ports) =>
            "{\"_id\":" + id + ",\"_position_x\":0,\"_position_y\":0,\"_type\":\"" + type + "\",\"_content\":" + content + ",\"_ports\":[" + string.Join(",", ports) + "]}";

        public static string Port(string name, params string[] links) => "{\"name\":\"" + name + "\",\"connections\":[" + string.Join(",", links) + "]}";

        public static string Link(int node, string port) => "{\"nodeID\":" + node + ",\"portName\":\"" + port + "\"}";

        public static string Command(string name, params string[] parameters) =>
            "{\"commandName\":\"" + name + "\",\"active\":true,\"parameters\":[" + string.Join(",", parameters) + "]}";

        /// <summary>
        /// Values go through MiniJSON, so a string comes out quoted and a number bare:
        /// Param("increment", 1) gives {"name":"increment","value":1}.
        /// </summary>
        public static string Param(string name, object value) => "{\"name\":\"" + name + "\",\"value\":" + MiniJSON.Json.Serialize(value) + "}";

        public static Script Build(GameObject owner, int entryId, params string[] nodes)
        {
            // A Script already on the owner is reused, so building twice on one object replaces
            // that Script's graph but keeps the rest of its fields.
            var script = owner.GetComponent<Script>() ?? owner.AddComponent<Script>();
            // The list must be in place before OnAfterDeserialize turns it into nodes. Calling
            // that method directly does the step Unity's serialization callback would do.
            typeof(SerializableGraph).GetField("_serializedGraphList", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(script.graph, nodes.ToList());
            script.graph.OnAfterDeserialize();
            typeof(Script).GetField("entryNodeID", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(script, entryId);
            return script;
        }

        // Entry node 1, then one command node per command (ids 2, 3, ...) linked Next to Last.
        public static Script Chain(GameObject owner, params string[] commands)
        {
            var nodes = new List<string> { Node(1, "EntryNodeContent", "{}", Port("Next", Link(2, "Last"))) };
            for (int i = 0; i < commands.Length; i++)
            {
                int id = i + 2;
                var ports = new List<string> { Port("Last", Link(id - 1, "Next")) };
                // Only the last command lacks a Next port. With three commands the nodes run
                // 1→2→3→4, each Next pointing at the following node's Last, and node 4 ends the
                // chain.
                if (i < commands.Length - 1) ports.Add(Port("Next", Link(id + 1, "Last")));
                nodes.Add(Node(id, "ScriptCommandNodeContent", commands[i], ports.ToArray()));
            }
            return Build(owner, 1, nodes.ToArray());
        }
    }
}
