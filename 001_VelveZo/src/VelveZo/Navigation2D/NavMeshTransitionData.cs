using System.Collections.Generic;
using UnityEngine;

namespace VelveZo.Navigation2D
{
public struct NavMeshTransitionData
{
    //New surface type
    public NavMeshSurfaceType newSurface;
    //nodes that were crossed in a list
    public List<NavMesh2DNode> nodesCrossed;
    //Direction over the path
    public Vector3 direction;
    //The new node data
    public NavMeshPositionData newNodes;

    public Vector3 newPos;
    /// <summary>
    /// Average position of the new nodes; with no nodes it divides by zero.
    /// </summary>
    public Vector3 newMidPos
    {
        get {
            Vector3 pos = Vector3.zero;
            for (int i = 0; i < newNodes.Count; i++)
            {
                pos += newNodes[i].position;
            }

            return pos / newNodes.Count;
        }
    }
}
}
