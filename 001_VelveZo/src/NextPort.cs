/*
 * Output-side graph port with a 14x14 icon; it connects only to a LastPort or a subclass of it,
 * and clicking a connection does nothing.
 */
using UnityEngine;

public class NextPort : GraphNodePort
{
    public override string icon {
        get {
            return "port_out.psd";
        }
    }

    public override Vector2 size {
        get {
            return new Vector2(14, 14);
        }
    }

    public NextPort(GraphNode node, string portName, Vector2 offst) : base(node, portName, offst) {

    }

    public override bool IsConnectionValidTo(GraphNodePort port) {
        return typeof(LastPort).IsAssignableFrom(port.GetType());
    }

    public override void OnConnectionClick(GraphNodePort port) {

    }

}
