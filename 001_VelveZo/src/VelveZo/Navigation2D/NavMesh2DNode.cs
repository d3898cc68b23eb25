/*
 * A nav mesh vertex that stores its position relative to the owning NavMesh2D's transform and
 * caches the matching world position. Links are shared objects: AddLink puts one NavMesh2DNodeLink
 * into both endpoints' lists, and neighbour lookups go through a lazily rebuilt array that runs
 * parallel to that list. The JSON methods save and load only position, colour and scale; links are
 * written separately by the link class, which refers to nodes by index.
 */
using System.Collections.Generic;
using UnityEngine;
using VelveZo;
using System;

namespace VelveZo.Navigation2D
{
/// <summary>
/// A node that makes up a nav mesh for 2D Navigation
/// </summary>
	public class NavMesh2DNode {

		#region vars
		/// <summary>
		/// One entry per neighbour. Each entry is the same object that sits in the neighbour's own
		/// list.
		/// </summary>
		List<NavMesh2DNodeLink> _links = new List<NavMesh2DNodeLink> ();
		List<NavMesh2DFace> _bakedFaces = new List<NavMesh2DFace>();

		Vector3 _localPosition = Vector3.zero;
		/// <summary>
		/// Valid only once _posInit is set. It is not refreshed when the nav mesh transform moves,
		/// unless UpdateCachedGlobalPos or the localPosition setter runs.
		/// </summary>
		Vector3 _cachedPos = Vector3.zero;

		/// <summary>
		/// Entry i holds the node at the far end of _links[i]; the array is rebuilt whenever its
		/// length differs from the link count.
		/// </summary>
		NavMesh2DNode[] _linkedNodes = null;
		NavMesh2D _navMeshRef;

		bool _posInit = false;
		public float scale = 1f;


		//Serialized fields
		public Color vertexColor = Color.black;
		public List<NavMesh2DFace> bakedFaces{
			get{ return _bakedFaces; }
		}
		public NavMesh2D navMeshRef{
			get { return _navMeshRef; }
		}
		public Vector3 localPosition{
			get { return _localPosition; }
			set { 
				_localPosition = value;
				UpdateCachedGlobalPos ();
			}
		}
		/// <summary>
		/// The getter fills the cache on first read. The setter converts the world point to local
		/// space through the inverse transform and stores both values.
		/// </summary>
		public Vector3 position{
			get { 
				if (!_posInit) {
					UpdateCachedGlobalPos ();
				}
				return _cachedPos; 
			}
			set{
				_localPosition = _navMeshRef.transform.InverseTransformPoint (value);
				_cachedPos = value;
				_posInit = true;
			}
		}

		public void UpdateCachedGlobalPos(){
			_cachedPos = _navMeshRef.transform.TransformPoint(_localPosition);
			_posInit = true;
		}

		public int linkCount{
			get { return _links.Count; }
		}
		#endregion

		#region methods
		public NavMesh2DNode(NavMesh2D navRef){
			_navMeshRef = navRef;
		}

		public NavMesh2DNodeLink GetLink(int i){
			return _links [i];
		}

		/// <summary>
		/// Gets the linked node at the given link index.
		/// </summary>
		public NavMesh2DNode GetLinkedNode(int index){
			
			// The rebuild only guards against a missing array or a changed count; an index outside
			// the link range still throws.
			if (_linkedNodes == null || _linkedNodes.Length != _links.Count) {
				UpdateLinkedNodes ();
			}

			return _linkedNodes [index];
		}

		private void UpdateLinkedNodes(){

			_linkedNodes = new NavMesh2DNode[_links.Count];

			for (int i = 0; i < _links.Count; i++) {
				_linkedNodes[i] = _links [i].GetOther (this);
			}
		}

		public NavMeshSurfaceType GetLinkType(int i){
			return _links [i].surfaceType;
		}

		public NavMesh2DNodeLink AddLink(NavMesh2DNode node, NavMeshSurfaceType type = NavMeshSurfaceType.Normal){

            // Rejects null, self, nodes that are already linked and nodes from another nav mesh.
            // When this node already holds a link to node, the requested type is ignored and that
            // link is returned.
            if (node != null && node != this && !IsLinkedTo(node) && _navMeshRef == node._navMeshRef)
            {
                NavMesh2DNodeLink link;

                // If the other node already holds a one-sided link to this one, that link is
                // reused, so both ends share a single object.
                if (node.IsLinkedTo(this))
                {
                    link = node.GetLinkTo(this);
                }
                else
                {
                    link = new NavMesh2DNodeLink(this, node, type);
                    node._links.Add(link);
                }

                _links.Add(link);

                UpdateLinkedNodes();
                return link;
            }

            // Gives the existing link, or null for self, null or a node that is not linked.
            return GetLinkTo(node);
		}

        /// <summary>
        /// Returns wether or not this node is linked to the given node.
        /// </summary>
        /// <returns><c>true</c>, if linked to has the given node, <c>false</c> otherwise.</returns>
		public bool IsLinkedTo(NavMesh2DNode node){

			// A node never counts as linked to itself.
			if (node != this) {
				for (int i = 0; i < _links.Count; i++) {
					if (_links [i].Contains (node)) {
						return true;
					}
				}
			}

			return false;
		}

        /// <summary>
        /// Returns wether this node is linked to the given node in one of the given linktypes
        /// </summary>
        /// <returns><c>true</c> if is linked to with type the specified node type; otherwise, <c>false</c>.</returns>
        /// <param name="node">Node.</param>
        /// <param name="type">Type.</param>
        public bool IsLinkedToWithType(NavMesh2DNode node, NavMeshSurfaceType type)
        {
            for (int i = 0; i < _links.Count; i++)
            {
                NavMesh2DNodeLink link = _links[i];

                if (link.GetOther(this) == node)
                {
                    // Any matches a link of every surface type.
                    if ( (link.surfaceType == type) || type == NavMeshSurfaceType.Any)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public NavMesh2DNodeLink GetLinkOfType(NavMeshSurfaceType type){
            // Returns the first link with a matching type, or null if there is none.
            return _links.Find((NavMesh2DNodeLink l)=>{
                return l.surfaceType == type;
            });
        }

        public NavMesh2DNodeLink GetLinkTo(NavMesh2DNode node){

			if (node == this) {
				return null;
			}

			for (int i = 0, c = _links.Count; i < c; i++) {
				NavMesh2DNodeLink l = _links [i];
				if (l.Contains (node)) {
					return l;
				}
			}

			return null;
		}
		#endregion

		#region serialization
		/// <summary>
		/// Position is saved in local space, so a load in a moved nav mesh places the node relative
		/// to that mesh's transform.
		/// </summary>
		public virtual string ToJSON(){
			Dictionary<string, object> dict = new Dictionary<string, object> ();
			dict.Add ("localPos_x",localPosition.x);
			dict.Add ("localPos_y",localPosition.y);
			dict.Add ("localPos_z",localPosition.z);
			dict.Add ("vertCol_r", vertexColor.r);
			dict.Add ("vertCol_g", vertexColor.g);
			dict.Add ("vertCol_b", vertexColor.b);
			dict.Add ("vertCol_a", vertexColor.a);
			dict.Add ("scale", scale);
			return MiniJSON.Json.Serialize (dict);
		}

		/// <summary>
		/// The position keys and scale are required, and a missing one throws. This writes the
		/// field directly instead of using the localPosition setter, so a world position cached
		/// earlier stays until UpdateCachedGlobalPos runs.
		/// </summary>
		public void LoadFromJSON(string json){
			Dictionary<string, object> dict = (Dictionary<string, object>)MiniJSON.Json.Deserialize (json);
			float x = MathExtensions.ParseFloat (dict ["localPos_x"]);
			float y = MathExtensions.ParseFloat (dict ["localPos_y"]);
			float z = MathExtensions.ParseFloat (dict ["localPos_z"]);

			_localPosition = new Vector3 (x, y, z);

			// The colour keys are optional; when they are absent, vertexColor keeps its current
			// value.
			if (dict.ContainsKey ("vertCol_r")) {
				vertexColor.r = MathExtensions.ParseFloat (dict ["vertCol_r"]);
				vertexColor.g = MathExtensions.ParseFloat (dict ["vertCol_g"]);
				vertexColor.b = MathExtensions.ParseFloat (dict ["vertCol_b"]);
				vertexColor.a = MathExtensions.ParseFloat (dict ["vertCol_a"]);
			}

			scale = MathExtensions.ParseFloat (dict ["scale"]);
		}
		#endregion
	}
}
