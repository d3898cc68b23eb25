/*
 * Keeps a 2D navigation mesh of nodes, links between nodes and triangular faces, and answers where
 * a point or a movement lands on it. Unity serialization goes through three lists of JSON strings.
 * OnBeforeSerialize writes nodes, then each link once, then faces. OnAfterDeserialize rebuilds
 * them in that same order and registers each face in its three nodes' bakedFaces, which the face
 * lookups depend on. SamplePosition and SampleMovementFromPosition both end in
 * SamplePositionFromOldPosition. It snaps a target to a nearest node, then widens the result to an
 * edge and then a triangle, and may resample once. Static helpers reuse static scratch fields, so
 * each call overwrites what the previous call left there.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VelveZo.Navigation2D
{
public class NavMesh2D : MonoBehaviour, ISerializationCallbackReceiver {
    
    /// <summary>
    /// JSON for every node, in _nodes order. OnBeforeSerialize fills it and OnAfterDeserialize
    /// reads it, so a node's position here matches its index in _nodes.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    private List<string> _serializedNodes = new List<string>();
    /// <summary>
    /// JSON for each distinct link. A link reached from both of its end nodes is written only once.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    private List<string> _serializedLinks = new List<string>();
    /// <summary>
    /// JSON for each face. On load, a face whose three nodes already have a face is dropped.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    private List<string> _serializedFaces = new List<string>();

    /// <summary>
    /// The runtime node list. A node's index here is also its vertex index in the mesh that
    /// CreateMesh builds.
    /// </summary>
    private List<NavMesh2DNode> _nodes = new List<NavMesh2DNode>();
    /// <summary>
    /// The runtime face list. The full scans in GetFaceForNodes and FindClosestConstruct walk it.
    /// </summary>
    private List<NavMesh2DFace> _faces = new List<NavMesh2DFace>();

    public int nodeCount { get { return _nodes.Count; } }
    public int faceCount { get { return _faces.Count; } }

    //Cached variables
    private List<NavMesh2DNode> possible = new List<NavMesh2DNode>();

    public NavMesh2DNode GetNode(int i)
    {
        return _nodes[i];
    }

    public NavMesh2DFace GetFace(int i)
    {
        return _faces[i];
    }

    /// <summary>
    /// Returns -1 when the node is not in the mesh, as List.IndexOf does.
    /// </summary>
    public int IndexOfNode(NavMesh2DNode node)
    {
        return _nodes.IndexOf(node);
    }
	
	void FixedUpdate () {
		
	}

    /// <summary>
    /// Builds a render mesh with one vertex per node, in _nodes order. Each face becomes one
    /// triangle, indexed by the face nodes' positions in _nodes.
    /// </summary>
    public void CreateMesh()
    {
        List<Vector3> verts = new List<Vector3>();
        List<int> tris = new List<int>();
        List<Vector2> uvs = new List<Vector2>();
        List<Color> colors = new List<Color>();


        foreach (NavMesh2DNode node in _nodes)
        {
            verts.Add(node.localPosition);
            uvs.Add(node.localPosition.xy());
            colors.Add(node.vertexColor);
        }

        foreach (NavMesh2DFace face in _faces)
        {
            // Unity's three-point Plane takes its normal from the cross product of (node2 - node1)
            // and (node3 - node1), so the normal follows the face's winding.
            Plane normalCheck = new Plane(face.node1.localPosition, face.node2.localPosition, face.node3.localPosition);

            // Faces whose normal already points toward -Z keep their node order. The others swap
            // node2 and node3, which flips their normal, so every triangle ends up facing -Z. A
            // degenerate face has a zero normal and a dot of 0, so it keeps its order.
            if (Vector3.Dot(normalCheck.normal, -Vector3.forward) >= 0f)
            {
                tris.Add(_nodes.IndexOf(face.node1));
                tris.Add(_nodes.IndexOf(face.node2));
                tris.Add(_nodes.IndexOf(face.node3));
            }
            else
            {
                tris.Add(_nodes.IndexOf(face.node1));
                tris.Add(_nodes.IndexOf(face.node3));
                tris.Add(_nodes.IndexOf(face.node2));
            }
        }

        Mesh m = new Mesh();
        m.vertices = verts.ToArray();
        m.triangles = tris.ToArray();
        m.colors = colors.ToArray();
        
        m.uv = uvs.ToArray();
        // Normals are rebuilt only after the triangles are set, so they follow the corrected
        // winding.
        m.RecalculateNormals();

        // GetComponentInChildren also checks this object itself. A new child is made only when
        // neither this object nor any child has a MeshFilter.
        MeshFilter mf = GetComponentInChildren<MeshFilter>();

        if (mf == null)
        {
            GameObject child = new GameObject("testMesh");
            child.transform.SetParent(this.transform);
            // The child gets an identity local transform so the mesh, built from node local
            // positions, lines up with this object.
            child.transform.localPosition = Vector3.zero;
            child.transform.localRotation = Quaternion.identity;
            child.transform.localScale = Vector3.one;
            mf = child.AddComponent<MeshFilter>();
            child.AddComponent<MeshRenderer>();
        }

        mf.mesh = m;
    }

    //Pathfinding

    NavMeshPositionData cachedAlloc2;

    //Resolves off mesh movement.
    public NavMeshPositionData SamplePosition(ref NavMeshPositionData allocPos, Vector3 sourcePos, NavMeshSurfaceType surfaceTypeAllowed, Vector3 projectionDir, bool allowRecurse = true) {
        allocPos.position = sourcePos;
        allocPos.Clear();
        // Passes the same data as both the destination and the starting point, with zero movement.
        // The target position is therefore sourcePos itself.
        return SampleMovementFromPosition(ref allocPos, allocPos, Vector3.zero, surfaceTypeAllowed, projectionDir, allowRecurse, true);
    }

    public NavMeshPositionData SampleMovementFromPosition(ref NavMeshPositionData allocPos, NavMeshPositionData oldPosData, Vector3 movement, NavMeshSurfaceType surfaceTypeAllowed, Vector3 projectionDir, bool allowRecurse = true, bool allowAdjust = true, bool fast = false) {
        // The target is the old position plus the movement. Projection onto the old edge or face
        // happens later, in SamplePositionFromOldPosition.
        Vector3 newPosition = oldPosData.position + movement;
        allocPos.Clear();
        return SamplePositionFromOldPosition(ref allocPos, oldPosData, newPosition, surfaceTypeAllowed, projectionDir, allowRecurse, allowAdjust, fast);
    }

    /// <summary>
    /// Finds where newPosition lands and fills allocPos with one, two or three nodes plus a
    /// position. It snaps to a closest node, adds the linked node facing the target, then adds a
    /// face's third node. When the point falls off the triangle or past an edge end, it shrinks to
    /// an edge or node and runs itself once more.
    /// </summary>
    public NavMeshPositionData SamplePositionFromOldPosition(ref NavMeshPositionData allocPos, NavMeshPositionData oldPosData, Vector3 newPosition, NavMeshSurfaceType surfaceTypeAllowed, Vector3 projectionDir, bool allowRecurse = true, bool allowAdjust = true, bool fast = false) {

        allocPos.Clear();

        // The movement is measured from the old position so it can be bent onto the old edge or
        // face before use.
        Vector3 movement = newPosition - oldPosData.position;

        //Project the movement vector onto the expected surface, correcting the position.
        Vector3 projectedMovement = (projectionDir == Vector3.zero || !allowAdjust) ? movement : AdjustMovementVector(oldPosData, movement, projectionDir.normalized);
        // This adjusted target drives every later step, including the recursive call.
        Vector3 adjustedPosition = oldPosData.position + projectedMovement;

        NavMesh2DNode closestNode = null;

        //Handle different resulting surface cases
        if (oldPosData.node1 != null)
        {
            // With old nodes available, the search stays local. Fast mode takes the nearest old
            // node. Otherwise it takes the nearer end of the nearest allowed edge among the old
            // nodes.
            if (fast)
            {
                closestNode = WhichNodeIsClosest(adjustedPosition, oldPosData);
            }
            else {
                closestNode = WhichNodeIsClosestOnClosestEdge(adjustedPosition, oldPosData, surfaceTypeAllowed);
            }
        }

        //If not then find closest one
        if (closestNode == null) {
            // Falls back to a scan over every node. This happens when there were no old nodes, or
            // when no local candidate was found.
            closestNode = ClosestNodeTo(adjustedPosition);
        }

        if (closestNode != null)
        {
            // When ClosestNodeTo returns null too, none of these slots is set and allocPos is
            // returned as cleared.
            allocPos[0] = closestNode;

            // Starts from the closest node's position. Later steps move it onto an edge or
            // triangle when one is found.
            allocPos.position = closestNode.position;

            Vector3 closestDir = adjustedPosition - closestNode.position;

            //Now get position in triangle between closest and node closest to the direction.
            NavMesh2DNode node2 = GetConnectionClosestToAngle(closestNode, closestDir, surfaceTypeAllowed);

            if (node2 != null)
            {
                bool onLine = true;

                allocPos[1] = node2;

                if (fast)
                {
                    // Fast mode takes the edge midpoint. For nodes at (0,0) and (4,0) that gives
                    // (2,0).
                    allocPos.position += node2.position;
                    allocPos.position /= 2f;
                }
                else {
                    // Otherwise the target is projected onto the edge and clamped to its ends.
                    // onLine turns false when the clamp took an endpoint.
                    allocPos.position = GetPointOnLine(adjustedPosition, out onLine, allocPos);
                }

                // The direction runs from the point on the edge toward the target, so the third
                // node chosen is the one on the target's side.
                NavMesh2DNode node3 = FindThirdNode(closestNode, node2, allocPos.position, adjustedPosition - allocPos.position, surfaceTypeAllowed);

                if (node3 != null)
                {
                    bool insideT = true;

                    allocPos[2] = node3;
                    if (fast)
                    {
                        // The midpoint of a and b is (a+b)/2. Doubling it, adding c and dividing
                        // by 3 gives the centroid (a+b+c)/3. For (0,0), (4,0) and (2,3) that is
                        // (2,1).
                        allocPos.position *= 2f;
                        allocPos.position += node3.position;
                        allocPos.position /= 3f;
                    }
                    else {
                        // insideT turns false when the projected point lay outside the triangle
                        // and was moved onto an edge or corner.
                        allocPos.position = GetPointOnTriangle(adjustedPosition, out insideT, allocPos);
                    }

                    //If it was a triangle but ends up on a line then calculate the position again
                    if (!insideT && allowRecurse) {
                        // Narrows the result to the triangle edge nearest the clamped point, then
                        // resamples from that edge.
                        NavMesh2DNodeLink bestLink = WhichEdgeIsClosest(allocPos.position, allocPos, surfaceTypeAllowed);
                        allocPos[0] = bestLink.node1;
                        allocPos[1] = bestLink.node2;
                        allocPos[2] = null;
                        // The resample writes into cachedAlloc2, not allocPos, and the positional
                        // false is allowRecurse, so this recursion runs only once. allowAdjust and
                        // fast take their defaults, true and false. The movement is recomputed
                        // from the edge position and projected along that edge.
                        return SamplePositionFromOldPosition(ref cachedAlloc2, allocPos, adjustedPosition, surfaceTypeAllowed, projectionDir, false);
                    }
                }
                else if (!onLine && allowRecurse) {
                    // With no third node and the point clamped past an edge end, the result
                    // shrinks to that end node and resamples once. With one node,
                    // AdjustMovementVector leaves the movement unchanged.
                    NavMesh2DNode bestNode = WhichNodeIsClosest(allocPos.position, allocPos);
                    allocPos[0] = bestNode;
                    allocPos[1] = null;
                    return SamplePositionFromOldPosition(ref cachedAlloc2, allocPos, adjustedPosition, surfaceTypeAllowed, projectionDir, false);
                }
            }
        }

        // Returns one node and that node's position, two nodes and a point on the edge, or three
        // nodes and a point on the face.
        return allocPos;
    }

    //Returns the surface type for the three nodes
    public NavMeshSurfaceType EvaluateFaceSurfaceType(NavMesh2DNode node1, NavMesh2DNode node2, NavMesh2DNode node3)
    {
        // Looks the face up through node1's bakedFaces only.
        return GetFaceForNodes(node1, node2, node3).surfaceType;
    }

    //Pass in an NavMeshPositonData and evaluate the surface type for the inputted nodes
    public NavMeshSurfaceType EvaluateSurfaceType(NavMeshPositionData data) {
        // Two nodes give the link's type, and three or more give the face's type. Zero or one node
        // gives Normal.
        if (data.Count == 2)
        {
            return data[0].GetLinkTo(data[1]).surfaceType;
        }
        else if (data.Count >= 3)
        {
            return GetFaceForNodes(data.node1, data.node2, data.node3).surfaceType;
        }
        return NavMeshSurfaceType.Normal;
    }

    //returns the surface type for the face using a set of 2 or 3 inputted nodes
    public NavMeshSurfaceType EvaluateFaceSurfaceType(List<NavMesh2DNode> currentInterp)
    {
        if (currentInterp.Count == 2)
        {
            return currentInterp[0].GetLinkTo(currentInterp[1]).surfaceType;
        }
        else if (currentInterp.Count >= 3)
        {
            return EvaluateFaceSurfaceType(currentInterp[0], currentInterp[1], currentInterp[2]);
        }
        return NavMeshSurfaceType.Normal;
    }

    /// <summary>
    /// Fills outList, or a new list when it is null, with pos1's nodes that pos2 also holds. The
    /// list keeps pos1's order. The list is cleared first, so a reused list holds only this call's
    /// result.
    /// </summary>
    public static List<NavMesh2DNode> GetNodesInCommon(List<NavMesh2DNode> outList, NavMeshPositionData pos1, NavMeshPositionData pos2)
    {
        if (outList == null)
        {
            outList = new List<NavMesh2DNode>();
        }
        outList.Clear();

        for (int i = 0; i < pos1.Count; i++)
        {
            NavMesh2DNode n = pos1[i];
            if (pos2.Contains(n))
            {
                outList.Add(n);
            }
        }
        return outList;
    }

    public static List<NavMesh2DNode> GetNodesInCommon(List<NavMesh2DNode> outList, NavMeshPositionData pos1, List<NavMesh2DNode> pos2)
    {
        if (outList == null)
        {
            outList = new List<NavMesh2DNode>();
        }
        outList.Clear();

        for (int i = 0; i < pos1.Count; i++)
        {
            NavMesh2DNode n = pos1[i];
            if (pos2.Contains(n))
            {
                outList.Add(n);
            }
        }
        return outList;
    }

    /// <summary>
    /// Unlike the other overloads, this one allocates a new list on every call.
    /// </summary>
    public static List<NavMesh2DNode> GetNodesInCommon(List<NavMesh2DNode> list1, List<NavMesh2DNode> list2)
    {
        List<NavMesh2DNode> returnList = new List<NavMesh2DNode>();

        for (int i = 0; i < list1.Count; i++)
        {
            NavMesh2DNode n = list1[i];
            if (list2.Contains(n))
            {
                returnList.Add(n);
            }
        }
        return returnList;
    }

    /// <summary>
    /// Bends movement onto the edge or face given by oldPosData and keeps its length. With zero or
    /// one node, the movement comes back unchanged.
    /// </summary>
    public static Vector3 AdjustMovementVector(NavMeshPositionData oldPosData, Vector3 movement, Vector3 projectionDir)
    {
        Vector3 projectedMovement = movement;

        if (oldPosData.Count == 2)
        {
            // Takes the part of the movement that lies along the old edge.
            projectedMovement = Vector3.Project(movement, oldPosData[0].position - oldPosData[1].position);

            float dot = Vector3.Dot(projectedMovement, movement);

            // The projection of a vector never points against that vector. Movement (3,4,0) along
            // an x-axis edge projects to (3,0,0), with a dot of 9. It is then rescaled to length
            // 5, giving (5,0,0). Movement perpendicular to the edge projects to zero and stays
            // zero after normalizing.
            if (dot > 0f)
            {
                projectedMovement = projectedMovement.normalized * movement.magnitude;
            }
            else if (dot <= 0f) {
                projectedMovement = projectedMovement.normalized * -movement.magnitude;
            }
            else {
                projectedMovement = Vector3.zero;
            }
        }
        else if (oldPosData.Count >= 3)
        {
            // The plane goes through the first three node positions and reuses the static _plane.
            _plane.Set3Points(oldPosData[0].position, oldPosData[1].position, oldPosData[2].position);
            float distance = 0f;
            // The ray starts 10 units back against projectionDir from the unadjusted target, so a
            // plane up to 10 units behind that target can still be hit.
            _ray.origin = (oldPosData.position + movement) - (projectionDir * 10f);
            _ray.direction = projectionDir;
            // When Plane.Raycast reports no hit, for example with a ray parallel to the plane, the
            // raw movement is kept.
            if (_plane.Raycast(_ray, out distance))
            {
                projectedMovement = (_ray.GetPoint(distance) - oldPosData.position);
                // The direction comes from the point hit on the plane. The length is the original
                // movement's.
                projectedMovement = projectedMovement.normalized * movement.magnitude;
            }
        }

        return projectedMovement;
    }


    //The closest node to the current direction
    static Ray _ray = new Ray();
    /// <summary>
    /// Reusable scratch for AdjustMovementVector, shared by every caller.
    /// </summary>
    static Plane _plane = new Plane();

    /// <summary>
    /// Picks the linked node whose link direction gives the largest dot product with direction.
    /// Links of other surface types are skipped unless Any is allowed. Ties keep the earlier link.
    /// Returns null when no link qualifies.
    /// </summary>
    public static NavMesh2DNode GetConnectionClosestToAngle(NavMesh2DNode node, Vector3 direction, NavMeshSurfaceType allowedSurfaceType = NavMeshSurfaceType.Any)
    {
        NavMesh2DNode closestDirection = null;
        float closestAngle = -999f;

        NavMesh2DNode checkNode = null;

        Vector3 sanitisedDirection = direction;
        int linkCount = node.linkCount;
        for (int i = 0; i < linkCount; i++)
        {
            NavMesh2DNodeLink link = node.GetLink(i);
            if (link.surfaceType == allowedSurfaceType || allowedSurfaceType == NavMeshSurfaceType.Any)
            {
                checkNode = node.GetLinkedNode(i);
                // Divides the link vector by the link's cachedMagnitude rather than normalizing it
                // again.
                float dot = Vector3.Dot(sanitisedDirection, (checkNode.position - node.position) / link.cachedMagnitude);
                if (dot > closestAngle)
                {
                    closestDirection = checkNode;
                    closestAngle = dot;
                }
            }
        }

        return closestDirection;
    }

    /// <summary>
    /// Looks through node1's faces for ones that also hold node2. Of their third nodes, it takes
    /// the one whose direction from sourcePos best matches direction. Returns null when no allowed
    /// face holds both nodes.
    /// </summary>
    public NavMesh2DNode FindThirdNode(NavMesh2DNode node1, NavMesh2DNode node2, Vector3 sourcePos, Vector3 direction, NavMeshSurfaceType allowedSurfaceType = NavMeshSurfaceType.Any) {
        NavMesh2DNode closestNode = null;
        float maxAngle = -999f;

        for (int i = 0; i < node1.bakedFaces.Count; i++)
        {
            NavMesh2DFace face = node1.bakedFaces[i];
            if (allowedSurfaceType == NavMeshSurfaceType.Any || face.surfaceType == allowedSurfaceType)
            {
                NavMesh2DNode node3 = face.GetThirdNode(node1, node2);
                // The null check skips faces that do not hold both node1 and node2.
                if (node3 != null) {
                    // If direction is zero, every dot is 0, so the first qualifying face wins.
                    float dot = Vector3.Dot((node3.position - sourcePos).normalized, direction.normalized);
                    if (dot > maxAngle)
                    {
                        closestNode = node3;
                        maxAngle = dot;
                    }
                }
            }
        }

        return closestNode;
    }

    /// <summary>
    /// Returns the shared possible list. The next call clears and refills it, so a caller keeping
    /// the result must copy it.
    /// </summary>
    public List<NavMesh2DNode> GetPossibleThirdNodes(NavMesh2DNode node1, NavMesh2DNode node2, NavMeshSurfaceType allowedSurfaceType = NavMeshSurfaceType.Any) {
        possible.Clear();
        for (int i = 0; i < node1.linkCount; i++) {
            NavMesh2DNode node3 = node1.GetLinkedNode(i);
            // A triangle of links with no face gives no third node, so its links stay bare links.
            if (node3.IsLinkedTo(node2) && GetFaceForNodes(node1, node2, node3) != null)
            {
                if (allowedSurfaceType == NavMeshSurfaceType.Any || this.EvaluateFaceSurfaceType(node1, node2, node3) == allowedSurfaceType)
                {
                    // A neighbour can appear more than once among node1's links. This check keeps
                    // each node once.
                    if (!possible.Contains(node3))
                    {
                        possible.Add(node3);
                    }
                }
            }
        }

        return possible;
    }

    //Returns the closest node in the navmesh to the position provided
    public NavMesh2DNode ClosestNodeTo(Vector3 pos) {
        return WhichNodeIsClosest(pos, _nodes);
    }

    /// <summary>
    /// Membership is tested as a set, so node order does not matter and extra nodes are allowed.
    /// The fast path checks the first node's bakedFaces when there are more than two nodes. The
    /// fallback scans every face.
    /// </summary>
    public NavMesh2DFace GetFaceForNodes(NavMeshPositionData nodes) {
        if (nodes.Count > 2) {
            NavMesh2DNode node = nodes[0];
            for (int i = 0; i < node.bakedFaces.Count; i++)
            {
                NavMesh2DFace face = node.bakedFaces[i];
                if (face != null && nodes.Contains(face.node1) && nodes.Contains(face.node2) && nodes.Contains(face.node3)) {
                    return face;
                }
            }
        }

        for (int i = 0; i < _faces.Count; i++)
        {
            NavMesh2DFace face = _faces[i];
            if (nodes.Contains(face.node1) && nodes.Contains(face.node2) && nodes.Contains(face.node3))
            {
                return face;
            }
        }
        return null;
    }

    /// <summary>
    /// Same lookup for a plain list. OnAfterDeserialize uses it to drop duplicate faces.
    /// </summary>
    public NavMesh2DFace GetFaceForNodes(List<NavMesh2DNode> nodes)
    {
        if (nodes.Count > 2)
        {
            NavMesh2DNode node = nodes[0];
            for (int i = 0; i < node.bakedFaces.Count; i++)
            {
                NavMesh2DFace face = node.bakedFaces[i];
                if (face != null && nodes.Contains(face.node1) && nodes.Contains(face.node2) && nodes.Contains(face.node3))
                {
                    return face;
                }
            }
        }

        for (int i = 0; i < _faces.Count; i++)
        {
            NavMesh2DFace face = _faces[i];
            if (nodes.Contains(face.node1) && nodes.Contains(face.node2) && nodes.Contains(face.node3))
            {
                return face;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns a face for three or more nodes, which can be null if none exists, and the connecting
    /// link for two. Fewer nodes give null. Faces and links are both handled as NavMesh2DConstruct.
    /// </summary>
    public NavMesh2DConstruct GetConstructForNodes(List<NavMesh2DNode> nodes)
    {
        if (nodes.Count >= 3)
        {
            return GetFaceForNodes(nodes);
        }
        else if (nodes.Count >= 2)
        {
            return nodes[0].GetLinkTo(nodes[1]);
        }
        return null;
    }

    public NavMesh2DConstruct GetConstructForNodes(NavMeshPositionData nodes)
    {
        if (nodes.Count >= 3)
        {
            return GetFaceForNodes(nodes);
        }
        else if (nodes.Count >= 2)
        {
            return nodes[0].GetLinkTo(nodes[1]);
        }
        return null;
    }

    /// <summary>
    /// Only node1's bakedFaces are searched, so this finds faces only after they have been
    /// registered with their nodes, as OnAfterDeserialize does.
    /// </summary>
    public NavMesh2DFace GetFaceForNodes(NavMesh2DNode node1, NavMesh2DNode node2, NavMesh2DNode node3) {
        for (int i = 0; i < node1.bakedFaces.Count; i++)
        {
            NavMesh2DFace face = node1.bakedFaces[i];
            if (face != null && face.HasNodes(node1, node2, node3))
            {
                return face;
            }
        }
        return null;
    }

    /// <summary>
    /// Static scratch reused by the edge helpers to avoid allocating on each call.
    /// </summary>
    static NavMesh2DNodeLink _calcLink = null;
    static List<NavMesh2DNodeLink> _links = new List<NavMesh2DNodeLink>();
    /// <summary>
    /// A one-element array lets the single-type overload of WhichEdgeIsClosest call the array
    /// overload without allocating.
    /// </summary>
    static NavMeshSurfaceType[] _cachedTypes = new NavMeshSurfaceType[1];

    /// <summary>
    /// If no allowed edge exists, for example with fewer than two nodes, it falls back to the
    /// nearest of the given nodes.
    /// </summary>
    private static NavMesh2DNode WhichNodeIsClosestOnClosestEdge(Vector3 pos, NavMeshPositionData possibleNodes, NavMeshSurfaceType surfaceAllowed = NavMeshSurfaceType.Any)
    {
        _calcLink = WhichEdgeIsClosest(pos, possibleNodes, surfaceAllowed);
       if (_calcLink == null) {
         return WhichNodeIsClosest(pos, possibleNodes);
        }
        return WhichNodeIsClosest(pos, _calcLink);
    }

    public static NavMesh2DNode WhichNodeIsClosest(Vector3 pos, NavMesh2DNodeLink link)
    {
        // On equal distances, node2 is returned.
        if ((link.node1.position - pos).sqrMagnitude < (link.node2.position - pos).sqrMagnitude)
            return link.node1;
        else
            return link.node2;
    }

    /// <summary>
    /// Find the closest node and return it from the list provided.
    /// </summary>
    private static NavMesh2DNode WhichNodeIsClosest(Vector3 pos, NavMeshPositionData possibleNodes)
    {
        // The start value caps the search at a squared distance of 999999, about 1000 units.
        // Beyond that, null is returned.
        float shortestDist = 999999f;
        NavMesh2DNode closestNode = null;
        NavMesh2DNode checkNode = null;
        for (int i = 0; i < possibleNodes.Count; i++)
        {
            checkNode = possibleNodes[i];
            float calcDist = (checkNode.position - pos).sqrMagnitude;
            if (calcDist < shortestDist)
            {
                closestNode = checkNode;
                shortestDist = calcDist;
            }
        }

        return closestNode;
    }

    private static NavMesh2DNode WhichNodeIsClosest(Vector3 pos, List<NavMesh2DNode> possibleNodes)
    {
        float shortestDist = 999999f;
        NavMesh2DNode closestNode = null;
        NavMesh2DNode checkNode = null;
        for (int i = 0; i < possibleNodes.Count; i++)
        {
            checkNode = possibleNodes[i];
            float calcDist = (checkNode.position - pos).sqrMagnitude;
            if (calcDist < shortestDist)
            {
                closestNode = checkNode;
                shortestDist = calcDist;
            }
        }

        return closestNode;
    }

    /// <summary>
    /// Compares the position of every link and face against pos. Each link is reached once from
    /// each node that holds it. Faces need a strictly smaller distance, so a link wins a tie. Nodes
    /// themselves are not candidates.
    /// </summary>
    public NavMesh2DConstruct FindClosestConstruct(Vector3 pos) {
        float shortestDist = 999999f;
        NavMesh2DConstruct closestConstruct = null;

        NavMesh2DNodeLink checkLink = null;
        NavMesh2DFace checkFace = null;

        NavMesh2DNode testNode = null;

        for (int i = 0; i < _nodes.Count; i++)
        {
            testNode = _nodes[i];
            for (int j = 0; j < testNode.linkCount; j++)
            {
                checkLink = testNode.GetLink(j);
                if ((checkLink.position - pos).sqrMagnitude < shortestDist)
                {
                    closestConstruct = checkLink;
                    shortestDist = (checkLink.position - pos).sqrMagnitude;
                }
            }
        }

        for (int i = 0; i < _faces.Count; i++)
        {
            checkFace = _faces[i];
            if ((checkFace.position - pos).sqrMagnitude < shortestDist)
            {
                closestConstruct = checkFace;
                shortestDist = (checkFace.position - pos).sqrMagnitude;
            }
        }

        return closestConstruct;
    }

    //Finds the closest col to the position but in object screen space instead of world space
    public Vector3 FindClosestConstructPositionInScreenSpace(Vector3 pos, Ray ray) {
        float closestLink = 999999f;
        float closestLine = 999999f;

        NavMesh2DConstruct checkConstruct = null;
        NavMesh2DConstruct secondConstruct = null;
        NavMesh2DNodeLink checkLink = null;
        NavMesh2DFace checkFace = null;

        NavMesh2DFace checkSurface = null;
        float shortestSurfaceDistance = 999999f;

        NavMesh2DNode testNode = null;

        for (int i = 0; i < _faces.Count; i++) {
            checkFace = _faces[i];
            // Distances in this method use xy3() of each position, so the faces and links compete
            // on the same measure.
            if ((checkFace.position.xy3() - pos.xy3()).sqrMagnitude < shortestSurfaceDistance) {
                checkSurface = checkFace;
                shortestSurfaceDistance = (checkFace.position.xy3() - pos.xy3()).sqrMagnitude;
            }
        }

        for (int i = 0; i < _nodes.Count; i++)
        {
            testNode = _nodes[i];
            for (int j = 0; j < testNode.linkCount; j++)
            {
                checkLink = testNode.GetLink(j);
                float checkDis = (checkLink.position.xy3() - pos.xy3()).sqrMagnitude;

                if (checkLink.surfaceType != NavMeshSurfaceType.AIOnly) {
                    if (checkDis < closestLink)
                    {
                        // The replaced best becomes the second. Each link is met twice (once per end), so
                        // the best is never taken as its own second.
                        secondConstruct = checkConstruct;
                        closestLine = closestLink;
                        checkConstruct = checkLink;
                        closestLink = (checkLink.position.xy3() - pos.xy3()).sqrMagnitude;
                    }
                    else if (checkDis < closestLine && checkLink != checkConstruct)
                    {
                        secondConstruct = checkLink;
                        closestLine = (checkLink.position.xy3() - pos.xy3()).sqrMagnitude;
                    }
                }
            }
        }

        //If a surface is closer than a single line and a link
        if (checkSurface != null && shortestSurfaceDistance < closestLink ) {
            Plane p = new Plane(checkSurface.node1.position, checkSurface.node2.position, checkSurface.node3.position);
            float m;
            // Plane.Raycast sets m to the distance along the ray, and GetPoint turns that distance
            // into the returned point.
            p.Raycast(ray, out m);
            return ray.GetPoint(m);
        }

        // With a single link, the depth is that link's own.
        if (secondConstruct == null) secondConstruct = checkConstruct;

        float distInLink = Vector2.Distance(checkConstruct.position, pos);
        float distInLine = Vector2.Distance(secondConstruct.position, pos);

        float totalDepth = secondConstruct.position.z - checkConstruct.position.z;
        // Interpolates z by how far pos is from each link. A best link at z 0 and distance 1, with
        // a second at z 4 and distance 3, gives 0 + 4 × 1/(1+3) = 1.
        float finalDepth = checkConstruct.position.z + (totalDepth * (distInLink / (distInLink + distInLine)));

        return new Vector3(pos.x, pos.y, finalDepth);
    }

    public static NavMesh2DNodeLink WhichEdgeIsClosest(Vector3 pos, NavMeshPositionData possibleNodes, NavMeshSurfaceType surfaceAllowed, bool fast = false) {
        _cachedTypes[0] = surfaceAllowed;
        return WhichEdgeIsClosest(pos, possibleNodes, _cachedTypes, fast);
    }

    /// <summary>
    /// Returns a link in the provided list closest to the position specified
    /// </summary>
    public static NavMesh2DNodeLink WhichEdgeIsClosest(Vector3 pos, NavMeshPositionData possibleNodes, NavMeshSurfaceType[] surfaceAllowed, bool fast = false) {
        float shortestDist = 999999f;
        NavMesh2DNodeLink closedLink = null;

        float count = possibleNodes.Count;
        if (count < 2) {
            return null;
        }
        else if (count < 3)
        {
            return possibleNodes[0].GetLinkTo(possibleNodes[1]);
        }


        NavMesh2DNode node0 = possibleNodes[0];
        NavMesh2DNode node1 = possibleNodes[1];
        NavMesh2DNode node2 = possibleNodes[2];

        //Interpolated nodes count 3
        _links.Clear();

        _links.Add(node0.GetLinkTo(node1));
        _links.Add(node1.GetLinkTo(node2));
        _links.Add(node2.GetLinkTo(node0));

        for (int i = 0; i < _links.Count; i++)
        {
            NavMesh2DNodeLink newLink = _links[i];
            float sqrDist = SqrDistanceToEdge(pos, newLink, fast);

            // The distance test comes first and the type test second. A nearer edge of a
            // disallowed type does not lower shortestDist, so a farther allowed edge can still
            // win. Ties keep the earlier edge.
            if (sqrDist < shortestDist) {
                //We've confirmed its closest, now check the surface allowed
                for (int j = 0; j < surfaceAllowed.Length; j++)
                {
                    NavMeshSurfaceType allowed = surfaceAllowed[j];
                    if (allowed == newLink.surfaceType || allowed == NavMeshSurfaceType.Any)
                    {
                        closedLink = newLink;
                        shortestDist = sqrDist;
                        break;
                    }
                }
            }
        }

        return closedLink;
    }

    /// <summary>
    /// Same as the overload above but with no surface filter, so among three or more nodes the
    /// nearest of the three edges always wins.
    /// </summary>
    public static NavMesh2DNodeLink WhichEdgeIsClosest(Vector3 pos, NavMeshPositionData possibleNodes, bool fast = false)
    {
        float shortestDist = 999999f;
        NavMesh2DNodeLink closedLink = null;

        if (possibleNodes.Count < 2)
        {
            return null;
        }
        else if (possibleNodes.Count < 3)
        {
            return possibleNodes[0].GetLinkTo(possibleNodes[1]);
        }

        NavMesh2DNode node0 = possibleNodes[0];
        NavMesh2DNode node1 = possibleNodes[1];
        NavMesh2DNode node2 = possibleNodes[2];

        //Interpolated nodes count 3
        _links.Clear();

        _links.Add(node0.GetLinkTo(node1));
        _links.Add(node1.GetLinkTo(node2));
        _links.Add(node2.GetLinkTo(node0));

        for (int i = 0, count = _links.Count; i < count; i++)
        {
            NavMesh2DNodeLink newLink = _links[i];
            float sqrDis = SqrDistanceToEdge(pos, newLink, fast);

            if (sqrDis < shortestDist)
            {
                closedLink = newLink;
                shortestDist = sqrDis;
            }
        }

        return closedLink;
    }

    /// <summary>
    /// Fast mode measures to the link's position. Otherwise it measures to the infinite line
    /// through the two nodes, with no clamping. For an edge from (0,0) to (1,0), the point (5,0)
    /// therefore measures 0.
    /// </summary>
    private static float SqrDistanceToEdge(Vector3 pos, NavMesh2DNodeLink link, bool fast = false) {
        if (fast)
        {
            return (pos - link.position).sqrMagnitude;
        }

        Vector3 interPos = link.node1.position + Vector3.Project(pos - link.node1.position, link.node2.position - link.node1.position);
        return (pos - interPos).sqrMagnitude;
    }

    /// <summary>
    /// Projects position onto the edge from node1 to node2. It clamps to the start when the
    /// projection points backwards and to the end when the projection is longer than the edge. For
    /// ends (0,0,0) and (2,0,0) with position (3,1,0), the projection (3,0,0) has a squared length
    /// of 9, which exceeds 4, so node2 is returned and isOnLine is false.
    /// </summary>
    private Vector3 GetPointOnLine(Vector3 position, out bool isOnLine, NavMeshPositionData interpPoints) {
        isOnLine = true;
        //Calculate point on face or nearest line or nearest point
        NavMesh2DNode node1 = interpPoints[0];
        // With one node, the edge vector is zero. The projection is then zero, neither clamp
        // fires, and node1's position comes back with isOnLine still true.
        NavMesh2DNode node2 = interpPoints.Count > 1 ? interpPoints[1] : node1;

        Vector3 origin1 = node2.position - node1.position;

        Vector3 point1 = Vector3.Project(position - node1.position, origin1);

        if (Vector3.Dot(point1, origin1) < 0f) {
            isOnLine = false;
            return node1.position;
        }
        else if (point1.sqrMagnitude > origin1.sqrMagnitude) {
            isOnLine = false;
            return node2.position;
        }
        return node1.position + point1;
    }

    /// <summary>
    /// Returns the point's projection onto the triangle's plane if it lies inside. Otherwise it
    /// returns the nearest point on the edge the point lies beyond, clamped to that edge's ends.
    /// </summary>
    private Vector3 GetPointOnTriangle(Vector3 position, out bool isInside, NavMeshPositionData interpPoints)
    {
        //Calculate point on face or nearest line or nearest point
        NavMesh2DNode node1 = interpPoints[0];
        NavMesh2DNode node2 = interpPoints.Count > 1 ? interpPoints[1] : node1;
        NavMesh2DNode node3 = interpPoints.Count > 2 ? interpPoints[2] : node2;

        //newFixedPosition
        Vector3 p = position;
        Vector3 a = node1.position;
        Vector3 b = node2.position;
        Vector3 c = node3.position;

        //Face normal? : Used to find intersecting point
        Vector3 normal = Vector3.Cross(b - a, c - a);

        //Intersecting point on triangle face
        Vector3 t = Vector3.Project(a - p, normal);
        // Moves p along the normal by the part of (a - p) on the normal, which lands it in the
        // triangle's plane.
        Vector3 pointOnFace = p + t;

        //Lines used
        Vector3 edge1 = (a - b).normalized;
        Vector3 edge2 = (b - c).normalized;
        Vector3 edge3 = (c - a).normalized;

        // (a-b)^ + (a-c)^ points outward along the angle bisector at a. skirt2 and skirt3 do the
        // same at b and c, splitting the area outside the triangle into one region per edge.
        Vector3 skirt1 = edge1 - edge3;
        Vector3 skirt2 = -edge1 + edge2;
        Vector3 skirt3 = edge3 - edge2;

        //Raycasts to find out if it hit each skirt. Skirt represents which points can be potential outputs.
        float hit1 = Vector3.Dot(Vector3.Cross(skirt1, pointOnFace - a), normal);
        float hit2 = Vector3.Dot(Vector3.Cross(skirt2, pointOnFace - b), normal);
        float hit3 = Vector3.Dot(Vector3.Cross(skirt3, pointOnFace - c), normal);

        Vector3 linePoint1 = Vector3.zero;
        Vector3 linePoint2 = Vector3.zero;

        //If hit both lines then you are out of triangle
        if (hit1 > 0f && hit2 < 0f)
        {
            linePoint1 = a;
            linePoint2 = b;
        }
        if (hit2 > 0f && hit3 < 0f)
        {
            linePoint1 = b;
            linePoint2 = c;
        }
        if (hit3 > 0f && hit1 < 0f)
        {
            linePoint1 = c;
            linePoint2 = a;
        }

        Vector3 planeToPoint = linePoint1 - pointOnFace;
        Vector3 edgeDir = linePoint2 - linePoint1;
        Vector3 hypotenuse = linePoint2 - pointOnFace;

        // Tests which side of the chosen edge the point is on, relative to the face normal. A
        // negative result means it is beyond that edge.
        bool outside = Vector3.Dot(Vector3.Cross(planeToPoint, hypotenuse), normal) < 0f;

        isInside = !outside;

        Vector3 finalPoint = pointOnFace;

        if (outside)
        {
            //Perpindicular from line to pointFace
            Vector3 edgeCross = Vector3.Cross(Vector3.Cross(hypotenuse, planeToPoint), edgeDir);
            Vector3 perpindicular = Vector3.Project(planeToPoint, edgeCross);

            //Perpindciular clamped to the first edge.
            Vector3 newPoint = pointOnFace + perpindicular;
            Vector3 discardedDis = newPoint - linePoint1;

            // t1 is the signed fraction along the edge from linePoint1. On an edge of length 2, a
            // foot 3 units past linePoint1 gives t1 = 1.5, which clamps to linePoint2.
            float t1 = (discardedDis.magnitude / edgeDir.magnitude) * Mathf.Sign(Vector3.Dot(edgeDir, discardedDis));

            if (t1 <= 0f)
            {
                finalPoint = linePoint1;
            }
            else if (t1 >= 1f)
            {
                finalPoint = linePoint2;
            }
            else {
                finalPoint = newPoint;
            }

        }

        return finalPoint;
    }

    /// <summary>
    /// Lets the serialized lists be refreshed on demand, outside Unity's own serialization.
    /// </summary>
    public void Serialize() {
        OnBeforeSerialize();
    }

    /// <summary>
    /// Unity calls this before saving. All three lists are rebuilt from scratch, so nothing from an
    /// older state stays in them.
    /// </summary>
    public void OnBeforeSerialize()
    {
        _serializedNodes.Clear();
        _serializedLinks.Clear();
        _serializedFaces.Clear();
        foreach (NavMesh2DNode node in _nodes)
        {
            _serializedNodes.Add(node.ToJSON());
        }

        // A link belongs to both of its nodes. This list makes sure each link is written only
        // once.
        List<NavMesh2DNodeLink> addedLinks = new List<NavMesh2DNodeLink>();

        foreach (NavMesh2DNode node in _nodes)
        {
            for (int i = 0; i < node.linkCount; i++)
            {
                if (!addedLinks.Contains(node.GetLink(i)))
                {
                    addedLinks.Add(node.GetLink(i));
                    _serializedLinks.Add(node.GetLink(i).ToJSON(this));
                }
            }
        }

        for (int i = 0; i < _faces.Count; i++)
        {
            _serializedFaces.Add(_faces[i].ToJSON(this));
        }
    }

    /// <summary>
    /// Unity calls this after loading. Nodes must be created first, because links and faces are
    /// rebuilt against this mesh and its nodes.
    /// </summary>
    public void OnAfterDeserialize()
    {
        _nodes.Clear();
        _faces.Clear();

        for (int i = 0; i < _serializedNodes.Count; i++)
        {
            NavMesh2DNode newNode = new NavMesh2DNode(this);
            newNode.LoadFromJSON(_serializedNodes[i]);
            AddNode(newNode);
        }

        for (int i = 0; i < _serializedLinks.Count; i++)
        {
            NavMesh2DNodeLink.ConnectFromJSON(_serializedLinks[i], this);
        }

        for (int i = 0; i < _serializedFaces.Count; i++)
        {
            NavMesh2DFace newFace = NavMesh2DFace.CreateFromJSON(_serializedFaces[i], this);
            // A face whose three nodes already have a face is dropped. The check works through
            // node1's bakedFaces, so each accepted face is registered with its nodes before the
            // next one is checked.
            if (GetFaceForNodes(newFace.nodes) == null) {
                newFace.node1.bakedFaces.Add(newFace);
                newFace.node2.bakedFaces.Add(newFace);
                newFace.node3.bakedFaces.Add(newFace);
                _faces.Add(newFace);
            }
        }
    }

    

    /// <summary>
    /// Appends the node. Its index becomes its vertex index in CreateMesh and its position in the
    /// serialized node list.
    /// </summary>
    public void AddNode(NavMesh2DNode node)
    {
        _nodes.Add(node);
    }

    /// <summary>
    /// Surface types not named in the switch get white at the given alpha.
    /// </summary>
    public static Color GetColorForSurfaceType(NavMeshSurfaceType type, float alpha = 0.5f) {
        Color returnCol = new Color(1f, 1f, 1f, alpha);

        switch (type) {
            case NavMeshSurfaceType.RootAnimation:
                returnCol = new Color(0.4f, 0.4f, 0.9f, alpha);
                break;
            case NavMeshSurfaceType.Climb:
                returnCol = new Color(0.4f, 0.9f, 0.4f, alpha);
                break;
            case NavMeshSurfaceType.AIOnly:
                returnCol = new Color(0.9f, 0.8f, 0.3f, alpha);
                break;
            case NavMeshSurfaceType.Blocked:
                returnCol = new Color(0.9f, 0.2f, 0.2f, alpha);
                break;
        }

        return returnCol;
    }
}
}
