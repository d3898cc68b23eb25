/*
 * Represents one triangle of the navigation mesh as three nodes, on top of the shared construct
 * fields. Each node setter rebuilds the node list and clears the cached centroid, so nodes and
 * position follow the three fields. ToJSON and CreateFromJSON store nodes as indices into a
 * NavMesh2D, so a face can only be read back against a mesh whose node order matches. The
 * remaining helpers test or complete node triples.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

namespace VelveZo.Navigation2D {
	public class NavMesh2DFace : NavMesh2DConstruct {

		public NavMesh2DNode _node1, _node2, _node3;

		public NavMesh2DNode node1 {
			get {
				return _node1;
			}
			private set {
				_node1 = value;
				_nodes = new List<NavMesh2DNode>() { node1, node2, node3 };
				UpdatePosition();
			}
		}

		public NavMesh2DNode node2 {
			get {
				return _node2;
			}
			private set {
				_node2 = value;
				_nodes = new List<NavMesh2DNode>() { node1, node2, node3 };
				UpdatePosition();
			}
		}

		public NavMesh2DNode node3 {
			get {
				return _node3;
			}
			private set {
				_node3 = value;
				_nodes = new List<NavMesh2DNode>() { node1, node2, node3 };
				UpdatePosition();
			}
		}

		public override List<NavMesh2DNode> nodes {
			get {
				return _nodes;
			}
		}

		/// <summary>
		/// This is the cross product of the edges from node1 to node3 and from node1 to node2, so
		/// reversing the node order flips the normal.
		/// </summary>
		public override Vector3 naturalNormal {
			get {
				return Vector3.Cross(node1.position - node3.position, node1.position - node2.position).normalized;
			}
		}

		List<NavMesh2DNode> _nodes = new List<NavMesh2DNode>();

		public NavMesh2DFace(NavMesh2DNode n1, NavMesh2DNode n2, NavMesh2DNode n3) {
			node1 = n1; node2 = n2; node3 = n3;
		}

		public virtual string ToJSON(NavMesh2D navRef) {
			Dictionary<string, object> d = new Dictionary<string, object>()
			{
				{"nodeIndex1", navRef.IndexOfNode(node1) },
				{"nodeIndex2", navRef.IndexOfNode(node2) },
				{"nodeIndex3", navRef.IndexOfNode(node3) },
				{"surfaceType", (int)surfaceType },
				{"isStairs", isStairs },
				{"collidable", collidable },
				{"animIn", transitionAnimationIndexIn },
				{"animOut", transitionAnimationIndexOut }
			};

			return Json.Serialize(d);
		}

		/// <summary>
		/// The three node indices and surfaceType must be present. animIn, isStairs and collidable
		/// are optional and leave the field defaults (0, 1 and false) when absent, and animOut is
		/// read only alongside animIn.
		/// </summary>
		public static NavMesh2DFace CreateFromJSON(string json, NavMesh2D navRef) {
			Dictionary<string, object> d = Json.Deserialize(json) as Dictionary<string, object>;

			NavMesh2DNode n1 = navRef.GetNode((int)d["nodeIndex1"]);
			NavMesh2DNode n2 = navRef.GetNode((int)d["nodeIndex2"]);
			NavMesh2DNode n3 = navRef.GetNode((int)d["nodeIndex3"]);

			NavMesh2DFace face = new NavMesh2DFace(n1, n2, n3);

			if (d.ContainsKey("animIn")) {
				face.transitionAnimationIndexIn = (int)d["animIn"];
				face.transitionAnimationIndexOut = (int)d["animOut"];
			}

			face.surfaceType = (NavMeshSurfaceType)(int)d["surfaceType"];

			if (d.ContainsKey("isStairs")) {
				face.isStairs = (bool)d["isStairs"];
			}
			if (d.ContainsKey("collidable")) {
				face.collidable = (bool)d["collidable"];
			}

			return face;
		}

		/// <summary>
		/// Returns true when the three arguments are this face's nodes in any of the six orders,
		/// compared by reference.
		/// </summary>
		public bool HasNodes(NavMesh2DNode nodeA, NavMesh2DNode nodeB, NavMesh2DNode nodeC) {
			if (nodeA == node1) {
				if (nodeB == node2) {
					return nodeC == node3;
				}
				else if (nodeC == node2) {
					return nodeB == node3;
				}
			}
			if (nodeB == node1) {
				if (nodeA == node2) {
					return nodeC == node3;
				}
				else if (nodeC == node2) {
					return nodeA == node3;
				}
			}
			if (nodeC == node1) {
				if (nodeB == node2) {
					return nodeA == node3;
				}
				else if (nodeA == node2) {
					return nodeB == node3;
				}
			}

			return false;
		}

		/// <summary>
		/// Given two distinct nodes of this face in either order, returns the remaining one.
		/// Returns null when either argument is not a node of the face.
		/// </summary>
		public NavMesh2DNode GetThirdNode(NavMesh2DNode nodeA, NavMesh2DNode nodeB) {
			if (nodeA == node1) {
				if (nodeB == node2) {
					return node3;
				}
				else if (nodeB == node3) {
					return node2;
				}
				else {
					return null;
				}
			}
			else if (nodeA == node2) {
				if (nodeB == node1) {
					return node3;
				}
				else if (nodeB == node3) {
					return node1;
				}
				else {
					return null;
				}
			}
			else if (nodeA == node3) {
				if (nodeB == node1) {
					return node2;
				}
				else if (nodeB == node2) {
					return node1;
				}
				else {
					return null;
				}
			}
			else {
				return null;
			}
		}

	}
}
