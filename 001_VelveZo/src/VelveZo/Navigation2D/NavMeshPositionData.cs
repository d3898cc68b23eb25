/*
 * A value type that holds a position and up to three nodes. The nodes are filled from the front
 * and can be compared to another set of nodes regardless of order.
 */
namespace VelveZo.Navigation2D
{
	public struct NavMeshPositionData {
		
		#region vars
		public UnityEngine.Vector3 position;
		public NavMesh2DNode node1;
		public NavMesh2DNode node2;
		public NavMesh2DNode node3;
		#endregion

		#region methods
		/// <summary>
		/// Indices 0 to 2 map to the three nodes; any other index reads as null, and writing to it
		/// is ignored.
		/// </summary>
		public NavMesh2DNode this[int index]{
			get { 
				switch(index){
				case 0: return node1;
				case 1: return node2;
				case 2: return node3;
				default: return null;
				}
			}
			set{
				switch (index) {
				case 0:
					node1 = value;
					break;
				case 1:
					node2 = value;
					break;
				case 2:
					node3 = value;
					break;
				}
			}
		}
		public bool Contains(NavMesh2DNode node){
			// A null argument is never contained, even when some slots are empty.
			return node != null && (node == node1 || node == node2 || node == node3);
		}
		public void Clear(){
			node1 = null;
			node2 = null;
			node3 = null;
		}
		public int Count{
			get{
				// Counts leading non-null nodes only: with node1 set, node2 null and node3 set,
				// the count is 1.
				if(node1 == null){
					return 0;
				}else if(node2 == null){
					return 1;
				}else if(node3 == null){
					return 2;
				}else{
					return 3;
				}
			}
		}

		/// <summary>
		/// Matches the three nodes as an unordered set by trying each placement of node1 and node2
		/// and then checking the remaining slot. Example: this (A,B,C) against other (C,A,B): node1
		/// A is found at other.node2, node2 B at other.node3, and node3 C equals other.node1, so
		/// the result is true. Empty slots compare equal to each other.
		/// </summary>
		public bool IsSameConstructAs(NavMeshPositionData otherPos){
			if(otherPos.node1 == node1){
				if(otherPos.node2 == node2){
					return otherPos.node3 == node3;
				}else if(otherPos.node3 == node2){
					return otherPos.node2 == node3;
				}
			}else if(otherPos.node2 == node1){
				if(otherPos.node1 == node2){
					return otherPos.node3 == node3;
				}else if(otherPos.node3 == node2){
					return otherPos.node1 == node3;
				}
			}else if(otherPos.node3 == node1){
				if(otherPos.node1 == node2){
					return otherPos.node2 == node3;
				}else if(otherPos.node2 == node2){
					return otherPos.node1 == node3;
				}
			}

			return false;
		}

		/// <summary>
		/// Same unordered check, against the n1 to n3 nodes of a construct.
		/// </summary>
		public bool IsSameConstructAs(NavMesh2DConstruct otherPos){
			if(otherPos.n1 == node1){
				if(otherPos.n2 == node2){
					return otherPos.n3 == node3;
				}else if(otherPos.n3 == node2){
					return otherPos.n2 == node3;
				}
			}else if(otherPos.n2 == node1){
				if(otherPos.n1 == node2){
					return otherPos.n3 == node3;
				}else if(otherPos.n3 == node2){
					return otherPos.n1 == node3;
				}
			}else if(otherPos.n3 == node1){
				if(otherPos.n1 == node2){
					return otherPos.n2 == node3;
				}else if(otherPos.n2 == node2){
					return otherPos.n1 == node3;
				}
			}

			return false;
		}
		#endregion
	}
}
