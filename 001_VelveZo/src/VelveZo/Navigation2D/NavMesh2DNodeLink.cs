/*
 * An undirected edge between two nav mesh nodes. It keeps both endpoints in a two-element list and
 * offers helpers that pick an endpoint by x or y. It derives a normal and caches its length. In
 * JSON, endpoints are stored as indices into the nav mesh, and loading goes through AddLink so
 * both nodes receive the link.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VelveZo.Navigation2D
{
	/// <summary>
	/// A link between two nodes that makes up a nav mesh for 2D Naviagtion
	/// </summary>
	public class NavMesh2DNodeLink : NavMesh2DConstruct {

		#region vars
		/// <summary>
		/// Rebuilt as a fresh {node1, node2} list on each endpoint assignment. In the constructor,
		/// node1 is set first, so for a moment the list holds a null second entry.
		/// </summary>
		List<NavMesh2DNode> _nodes = new List<NavMesh2DNode> ();
        public NavMesh2DNode _node1;
        public NavMesh2DNode _node2;
        bool _setMag = false;
        float _cachedMagnitude = 0;

		public NavMesh2DNode node1{
			get { return _node1; }
			private set {
                _node1 = value;
                _nodes = new List<NavMesh2DNode>() {node1, node2};
				UpdatePosition ();
			}
		}
		public NavMesh2DNode node2{
			get { return _node2; }
			private set { 
                _node2 = value;
                _nodes = new List<NavMesh2DNode>() { node1, node2 };
				UpdatePosition ();
			}
		}

		//helper props
		public NavMesh2DNode rightmostNode{
			// On equal x, rightmostNode gives node2 and leftmostNode gives node1, so the two
			// helpers still return different nodes. The y helpers break ties the same way.
			get{ 
				return node1.position.x > node2.position.x ? node1 : node2; 
			}
		}
		public NavMesh2DNode leftmostNode{
			get{ 
				return node1.position.x > node2.position.x ? node2 : node1; 
			}
		}
		public NavMesh2DNode higherNode{
			get{ 
				return node1.position.y > node2.position.y ? node1 : node2; 
			}
		}
		public NavMesh2DNode lowerNode{
			get{ 
				return node1.position.y > node2.position.y ? node2 : node1; 
			} 
		}

		public override List<NavMesh2DNode> nodes {
			get { return _nodes; }
		}
		public override Vector3 naturalNormal {
			get {
				// With d = node1 - node2, crossing d with up and then crossing the result with d
				// gives the perpendicular to d in the plane of d and up. For d = (1,0,0) this is
				// (0,0,1) × (1,0,0) = (0,1,0). A vertical d gives a zero vector.
				return Vector3.Cross(Vector3.Cross(node1.position - node2.position, Vector3.up), node1.position - node2.position).normalized;
			}
		}

        public float cachedMagnitude
        {
            get
            {
                // The length is worked out once, on first read; later moves of either node do not
                // change it.
                if (!_setMag)
                {
                    _setMag = true;
                    _cachedMagnitude = (node1.position - node2.position).magnitude;
                }
                return _cachedMagnitude;
            }
        }
		#endregion

		#region methods
		public NavMesh2DNodeLink(NavMesh2DNode n1, NavMesh2DNode n2, NavMeshSurfaceType t){

			node1 = n1;
			node2 = n2;

			surfaceType = t;
		}

		/// <summary>
		/// Returns null when the node is neither endpoint.
		/// </summary>
		public NavMesh2DNode GetOther(NavMesh2DNode node){
			if (node == node1) {
				return node2;
			}
			if (node == node2) {
				return node1;
			}
			return null;
		}

		/// <summary>
		/// Order-independent: (node1, node2) and (node2, node1) both match.
		/// </summary>
		public bool IsPair(NavMesh2DNode nodeA, NavMesh2DNode nodeB){
			if (nodeA == node1) {
				return node2 == nodeB;
			} else {
				return nodeB == node1 && node2 == nodeA;
			}
		}

		/// <summary>
		/// Does this link contain this node.
		/// </summary>
		/// <returns><c>true</c> if contains the specified n; otherwise, <c>false</c>.</returns>
		public bool Contains(NavMesh2DNode n){
			return node1 == n || node2 == n;
		}
		#endregion

		#region serialization
		public virtual string ToJSON(NavMesh2D navRef){
			
			Dictionary<string, object> dict = new Dictionary<string, object> ();
			dict.Add ("nodeIndex1", navRef.IndexOfNode (node1));
			dict.Add ("nodeIndex2", navRef.IndexOfNode (node2));
			dict.Add ("nodeLinkType",(int)surfaceType);
			dict.Add ("isStairs", isStairs);
			dict.Add ("animUp", transitionAnimationIndexIn);
			dict.Add ("animDown",transitionAnimationIndexOut);
			return MiniJSON.Json.Serialize (dict);
		}

		/// <summary>
		/// The node indices must be valid for navRef. If the nodes are already linked, AddLink
		/// returns the existing link: its type stays unchanged, but the stored animation and stairs
		/// values are written onto it.
		/// </summary>
		public static void ConnectFromJSON(string json, NavMesh2D navRef){

			Dictionary<string, object> dict = (Dictionary<string, object>)MiniJSON.Json.Deserialize (json);
			int node1Index = (int)dict ["nodeIndex1"];
			int node2Index = (int)dict ["nodeIndex2"];

			NavMesh2DNode node1 = navRef.GetNode (node1Index);
			NavMesh2DNode node2 = navRef.GetNode (node2Index);

			NavMesh2DNodeLink nodeLink = node1.AddLink (node2, (NavMeshSurfaceType)(int)dict["nodeLinkType"]);

			// The animation indices and stairs flag are optional keys; when they are absent, the
			// values set by the link's constructor stay.
			if (dict.ContainsKey ("animUp")) {
				nodeLink.transitionAnimationIndexIn = (int)dict ["animUp"];
				nodeLink.transitionAnimationIndexOut = (int)dict ["animDown"];
			} 
			if (dict.ContainsKey ("isStairs")) {
				nodeLink.isStairs = (bool)dict["isStairs"];
			}
		}
		#endregion
	}
}
