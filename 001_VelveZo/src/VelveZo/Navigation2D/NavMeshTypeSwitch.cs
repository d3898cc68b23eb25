using UnityEngine;
using System.Collections.Generic;
using VelveZo;

namespace VelveZo.Navigation2D{
	/// <summary>
	/// Used to switch the type of a NavMesh - the type of any of the nearest NavMesh 2D Constructs.
	/// </summary>
	[ExecuteInEditMode]
	public class NavMeshTypeSwitch : MonoBehaviour {

		/// <summary>
		/// Stored node indices into navMesh, kept so the link to its nodes survives serialization.
		/// </summary>
		public List<int> nodeIndices = new List<int>();

		#region vars
		public NavMesh2D navMesh;
		bool isSet{
			get{ return _nodes != null; }
		}
		/// <summary>
		/// Rebuilds nodes from indices on first access; indices that no longer resolve are dropped.
		/// </summary>
		public NavMesh2DConstruct construct{
			get{ 
				if (!isSet) {
					Deserialize ();
				}

				return navMesh.GetConstructForNodes (_nodes);
			}
		}

		List<NavMesh2DNode> _nodes;
		#endregion

		#region methods
		/// <summary>
		/// Awake, Start and Reset all run the same lookup so navMesh is filled in both at runtime
		/// and in the editor.
		/// </summary>
		void Awake(){
			OnValidate ();
		}

		void Start(){
			OnValidate ();
		}

		void Reset(){
			OnValidate ();
		}
		/// <summary>
		/// Ensures we have all the needed vars set; without them we won't know how to add ourselves to nav mesh's onto items with our apropriate surface type.
		/// </summary>
		void OnValidate(){
			if (navMesh == null) {
				// Picks any NavMesh2D in the scene when none is assigned; with several, which one
				// is found is not controlled here.
				navMesh = GameObject.FindObjectOfType<NavMesh2D> ();
			}
		}

		private void Deserialize(){
			_nodes = new List<NavMesh2DNode> ();
			foreach (int i in nodeIndices) {
				NavMesh2DNode n = navMesh.GetNode (i);
				if (n != null) {
					_nodes.Add (n);
				}
			}
		}

		private void Serialize(){
			nodeIndices.Clear ();
			foreach (NavMesh2DNode n in _nodes) {
				nodeIndices.Add (navMesh.IndexOfNode (n));
			}
		}

		/// <summary>
		/// Ensures we are positioned only at the closest construct and that we are parented in its hierarchy.
		/// </summary>
		public void SetClosestNodes(){
			// Snaps this object onto the nearest construct and stores its nodes as indices; if
			// none is found nothing changes.
			NavMesh2DConstruct closestConstruct = navMesh.FindClosestConstruct (transform.position);

			if (closestConstruct != null) {
				transform.position = closestConstruct.position;
				_nodes = closestConstruct.nodes;
				Serialize ();
			}
		}

		public void SetConstructNavType(NavMeshSurfaceType surfaceType){
			NavMesh2DConstruct construct = this.construct;
			if (construct != null) {
				construct.surfaceType = surfaceType;
			} else {
				Debug.LogError ("NavMeshTypeSwitch has not found a construct to attatch to.",gameObject);
			}
		}
		#endregion
	}
}
