/*
 * Base for the mesh pieces the navigator searches over. Subclasses supply their node list and
 * normal, and the base adds shared surface flags plus a centroid of the nodes. That centroid is
 * cached in play mode and recomputed on every read outside it.
 */
using UnityEngine;
using System.Collections.Generic;

namespace VelveZo.Navigation2D {
	public abstract class NavMesh2DConstruct {

		public abstract List<NavMesh2DNode> nodes { get; }
		public abstract Vector3 naturalNormal { get; }

		public NavMeshSurfaceType surfaceType;
		public bool isStairs;
		public bool isFlat;
		public bool collidable;

		public int transitionAnimationIndexIn = 0;
		public int transitionAnimationIndexOut = 1;

		public NavMesh2DNode n1 {
			get {
				return nodes.Count > 0 ? nodes[0] : null;
			}
		}

		public NavMesh2DNode n2 {
			get {
				return nodes.Count > 1 ? nodes[1] : null;
			}
		}

		public NavMesh2DNode n3 {
			get {
				return nodes.Count > 2 ? nodes[2] : null;
			}
		}

		/// <summary>
		/// The far-off value marks the cache as empty, and UpdatePosition restores it so the next
		/// read recomputes the centroid.
		/// </summary>
		Vector3 _cachedPos = new Vector3(10000f, 10000f, 10000f);
		Vector3 _oblivion = new Vector3(10000f, 10000f, 10000f);

		public NavMesh2DConstruct() {
			_cachedPos = _oblivion;
		}

		public Vector3 position {
			get {
				if (_cachedPos == _oblivion || !Application.isPlaying) {
					_cachedPos = Vector3.zero;
					for (int i = 0; i < nodes.Count; i++) {
						_cachedPos += nodes[i].position;
					}
					_cachedPos /= nodes.Count;
				}

				return _cachedPos;
			}
		}

		public void UpdatePosition() {
			_cachedPos = _oblivion;
		}
	}
}
