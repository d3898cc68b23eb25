/*
 * Input-side graph port drawn as a 14x14 icon; it accepts a connection only when the other port is
 * a NextPort or derives from it.
 */
using UnityEngine;

public class LastPort : GraphNodePort
{
    public override string icon {
        get {
            return "port_in.psd";
        }
    }

    public override Vector2 size {
        get {
            return new Vector2(14, 14);
        }
    }

    public LastPort(GraphNode node, string portName, Vector2 offst) : base(node, portName, offst) {

    }

    public override bool IsConnectionValidTo(GraphNodePort port) {
        return typeof(NextPort).IsAssignableFrom(port.GetType());
    }
}
