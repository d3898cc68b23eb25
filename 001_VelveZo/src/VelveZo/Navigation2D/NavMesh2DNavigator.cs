/*
 * Plans and tracks a route across a NavMesh2D as a list of constructs, faces or links, whose
 * centroids serve as waypoints. SetPathFromTo runs a best-first search from the construct under
 * the current position to the one under the target, and the path keeps the start construct at its
 * head. As the agent moves, UpdatePathHead drops constructs it has reached, while
 * UpdateDestination trims the tail for small target moves or searches again. Both keep
 * approxDistance current through UpdateDistance. The Get methods read the path without changing
 * it, and AdvanceNode and ClearPath shorten or drop it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace VelveZo.Navigation2D {
	// A star algorithm for navigation
	public class NavMesh2DNavigator {

		NavMeshPositionData _currentPos;
		NavMeshPositionData _targetPos;

		NavMesh2D _navRef;

		bool _isPathSet = false;
		float _approxDistance = 0f;


		NavMeshPositionData _posCache;

		public int nodeCount {
			get {
				return _rawPath.Count;
			}
		}

		public NavMesh2DConstruct LastNode {
			get {
				if (nodeCount == 0) {
					return null;
				}
				else {
					return _rawPath.Last();
				}
			}
		}

		public List<NavMesh2DConstruct> RawPath {
			get {
				return _rawPath;
			}
		}

		public Vector3 currentTarget {
			get {
				return _targetPos.position;
			}
		}

		public float approxDistance {
			get {
				return _approxDistance;
			}
		}

		public bool isPathSet {
			get {
				return _isPathSet;
			}
		}

		List<NavMesh2DConstruct> _rawPath = new List<NavMesh2DConstruct>();
		/// <summary>
		/// Scratch list that GetSuccessorsConstruct returns; it is cleared on every call.
		/// </summary>
		List<NavMesh2DConstruct> consts = new List<NavMesh2DConstruct>();
		List<NavMesh2DNode> possibleThirds = new List<NavMesh2DNode>();

		public NavMesh2DNavigator() {
			_currentPos = new NavMeshPositionData();
			_targetPos = new NavMeshPositionData();
		}

		public NavMesh2DNavigator(NavMesh2D nav) {
			_currentPos = new NavMeshPositionData();
			_targetPos = new NavMeshPositionData();
			_navRef = nav;
		}

		public void SetPathFromTo(NavMeshPositionData current, NavMeshPositionData target) {
			_isPathSet = true;
			_currentPos = current;
			_targetPos = target;

			_rawPath = AStarConstructs(_currentPos, _targetPos);

			UpdateDistance();
		}

		/// <summary>
		/// With a path, steers toward the first construct's centroid, or first toward that
		/// construct's nearest node when the agent is off the construct and well outside it. With
		/// no path, heads straight for the target.
		/// </summary>
		public Vector3 GetCurrentDirection() {
			if (_rawPath.Count > 0) {
				if (_currentPos.IsSameConstructAs(_rawPath[0])) {
					return (_rawPath[0].position - _currentPos.position).normalized;
				}
				else {
					float minDistFromThird = 999999f;
					NavMesh2DNode minNode = null;
					for (int i = 0; i < _rawPath[0].nodes.Count; i++) {
						float distToThing = (_currentPos.position - _rawPath[0].nodes[i].position).magnitude;

						if (distToThing < minDistFromThird) {
							minDistFromThird = distToThing;
							minNode = _rawPath[0].nodes[i];
						}
					}

					float currentDistFromThird = (_currentPos.position - _rawPath[0].position).magnitude;

					// The node detour is taken only when the agent is more than 0.2 farther from
					// the centroid than that node is. For example, with the centroid 3 away and
					// the node 1.5 from it, 2.8 > 1.5, so the agent heads for the node.
					if (currentDistFromThird - 0.2f > (minNode.position - _rawPath[0].position).magnitude) {
						return (minNode.position - _currentPos.position).normalized;
					}
					else {
						return (_rawPath[0].position - _currentPos.position).normalized;
					}
				}
			}
			else {
				Vector3 toTarget = _targetPos.position - _currentPos.position;
				// A squared distance under 0.1 means closer than about 0.32, which counts as
				// arrived and yields no direction.
				if (toTarget.sqrMagnitude < 0.1f) {
					return Vector3.zero;
				}
				else {
					return toTarget.normalized;
				}
			}
		}

		public NavMesh2DConstruct GetNextNode() {
			if (_rawPath.Count > 0) {
				return _rawPath[0];
			}
			else {
				return null;
			}
		}

		public Vector3 GetNextPosition() {
			if (_rawPath.Count > 0) {
				return _rawPath[0].position;
			}
			else {
				return _targetPos.position;
			}
		}

		public NavMeshPositionData GetTargetPos() {
			return _targetPos;
		}

		public void AdvanceNode() {
			if (_rawPath.Count > 0) {
				_rawPath.RemoveAt(0);
			}
		}

		public List<NavMeshSurfaceType> GetSurfaceTypesOnPath() {
			List<NavMeshSurfaceType> list = new List<NavMeshSurfaceType>();
			for (int i = 0; i < _rawPath.Count; i++) {
				NavMeshSurfaceType surface = _rawPath[i].surfaceType;
				if (!list.Contains(surface)) {
					list.Add(surface);
				}
			}
			return list;
		}

		/// <summary>
		/// Checks are ordered so the furthest match wins: reaching the target's construct clears
		/// the path, reaching the second entry drops two and reaching the first drops one.
		/// Otherwise only the stored position changes, and the distance is not recomputed.
		/// </summary>
		public void UpdatePathHead(NavMeshPositionData position) {
			if (_isPathSet) {
				if (position.IsSameConstructAs(_targetPos)) {
					_currentPos = position;
					_rawPath.Clear();
					UpdateDistance();
				}
				else if (_rawPath.Count > 1 && position.IsSameConstructAs(_rawPath[1])) {
					_rawPath.RemoveAt(0);
					_rawPath.RemoveAt(0);
					_currentPos = position;
					UpdateDistance();
				}
				else if (_rawPath.Count > 0 && position.IsSameConstructAs(_rawPath[0])) {
					_rawPath.RemoveAt(0);
					_currentPos = position;
					UpdateDistance();
				}
				else if (position.IsSameConstructAs(_currentPos)) {
					_currentPos = position;
				}
				else {
					_currentPos = position;
				}
			}
		}

		/// <summary>
		/// Sums the distance from the current position to the first centroid, each centroid to the
		/// next, and the last centroid to the target. Legs of 2, 3 and 1 give 6, and an empty path
		/// gives the straight current-to-target distance.
		/// </summary>
		void UpdateDistance() {
			_approxDistance = 0f;
			for (int i = -1; i < _rawPath.Count; i++) {
				if (i == -1) {
					if (_rawPath.Count > 0) {
						_approxDistance += (_currentPos.position - _rawPath[0].position).magnitude;
					}
					else {
						_approxDistance = (_currentPos.position - _targetPos.position).magnitude;
						return;
					}
				}
				else if (i == _rawPath.Count - 1) {
					_approxDistance += (_targetPos.position - _rawPath[_rawPath.Count - 1].position).magnitude;
				}
				else {
					_approxDistance += (_rawPath[i].position - _rawPath[i + 1].position).magnitude;
				}
			}
		}

		public void UpdateDestination(Vector3 pos) {
			// The new target is sampled on any surface type, projecting straight down.
			NavMeshPositionData newTarget = _navRef.SamplePosition(ref _posCache, pos, NavMeshSurfaceType.Any, Vector3.down, true);

			// Changes near the path's tail are trimmed in place instead of rerunning A*; only an
			// unrelated target, or no path set, triggers a full search.
			if (_isPathSet) {
				if (newTarget.IsSameConstructAs(_currentPos)) {
					_targetPos = newTarget;
					_rawPath.Clear();
				}
				else if (_rawPath.Count > 1 && newTarget.IsSameConstructAs(_rawPath[_rawPath.Count - 2])) {
					_rawPath.RemoveAt(_rawPath.Count - 1);
					_rawPath.RemoveAt(_rawPath.Count - 1);
					_targetPos = newTarget;
					UpdateDistance();
				}
				else if (_rawPath.Count > 0 && newTarget.IsSameConstructAs(_rawPath[_rawPath.Count - 1])) {
					_rawPath.RemoveAt(_rawPath.Count - 1);
					_targetPos = newTarget;
					UpdateDistance();
				}
				else if (newTarget.IsSameConstructAs(_targetPos)) {
					_targetPos = newTarget;
					UpdateDistance();
				}
				else {
					_targetPos = newTarget;
					SetPathFromTo(_currentPos, newTarget);
				}
			}
			else {
				SetPathFromTo(_currentPos, newTarget);
			}
		}

		/// <summary>
		/// Returns the point that lies distance ahead of folowObj along the path centroids. The
		/// first loop scans from the tail back to index 1. An entry closer than any seen so far is
		/// accepted when folowObj is no farther from it than the entry before it is, and index 1 is
		/// also accepted when within distance. Walking starts after the lowest accepted index. If
		/// none is accepted, needRecalculate stays true and walking starts at index 0.
		/// </summary>
		public Vector3 GetPointAtDistanceAlongPath(float distance, Vector3 folowObj, out bool needRecalculate) {
			Vector3 p = folowObj;
			needRecalculate = true;
			int currentIndex = 0;
			float minDist = float.MaxValue;
			for (int i = _rawPath.Count - 1; i > 0; i--) {
				float dist = Vector3.Distance(folowObj, _rawPath[i].position);
				if (!(dist < minDist || (i == 1 && dist < distance && needRecalculate)))
					continue;
				minDist = dist;
				if (Vector3.Distance(_rawPath[i - 1].position, _rawPath[i].position) < dist && !(i == 1 && dist < distance)) continue;
				needRecalculate = false;
				currentIndex = i + 1;
			}
			// Walks from folowObj through successive centroids, subtracting each leg. With
			// distance 5, a first leg of 3 leaves 2, and a next leg of 4 ends the walk 2 units
			// along it.
			for (int i = currentIndex; i <= _rawPath.Count - 1; i++) {
				float d = (p - _rawPath[i].position).magnitude;
				if (distance - d < 0) {
					return Vector3.MoveTowards(p, _rawPath[i].position, distance);
				}
				else {
					distance -= d;
					p = _rawPath[i].position;
				}
			}
			// When the distance runs past the end of the path, the point is clamped to the last
			// centroid.
			return _rawPath[_rawPath.Count - 1].position;
		}

		public void ClearPath() {
			_rawPath.Clear();
			_isPathSet = false;
		}

		/// <summary>
		/// Expands constructs from the one under start until the one under target is taken from the
		/// open set. The next construct is always the open one whose centroid is nearest the target
		/// position. g, the distance travelled between centroids, only decides which predecessor
		/// cameFrom records. The returned list runs from the start construct to the target
		/// construct, both included. A null start construct or an exhausted open set gives an empty
		/// list.
		/// </summary>
		List<NavMesh2DConstruct> AStarConstructs(NavMeshPositionData start, NavMeshPositionData target) {
			HashSet<NavMesh2DConstruct> closed = new HashSet<NavMesh2DConstruct>();
			HashSet<NavMesh2DConstruct> open = new HashSet<NavMesh2DConstruct>();

			Dictionary<NavMesh2DConstruct, float> f = new Dictionary<NavMesh2DConstruct, float>();
			Dictionary<NavMesh2DConstruct, float> g = new Dictionary<NavMesh2DConstruct, float>();
			Dictionary<NavMesh2DConstruct, NavMesh2DConstruct> cameFrom = new Dictionary<NavMesh2DConstruct, NavMesh2DConstruct>();

			NavMesh2DConstruct targetConst = _navRef.GetConstructForNodes(target);

			NavMesh2DConstruct startConst = _navRef.GetConstructForNodes(start);

			if (startConst == null) {
				Debug.LogWarning("Starting NavMesh construct is null!");
				return new List<NavMesh2DConstruct>();
			}

			open.Add(startConst);
			foreach (var constr in open) {
				// The start's g is the offset from the actual start position to its construct's
				// centroid, so every path cost is measured from the agent.
				g[constr] = Heuristic(start.position, constr.position);
				f[constr] = Heuristic(constr.position, target.position);
			}

			List<NavMesh2DConstruct> path = new List<NavMesh2DConstruct>();

			List<NavMesh2DConstruct> successors = new List<NavMesh2DConstruct>();

			while (open.Count > 0) {

				NavMesh2DConstruct currentNode = FindBestOptionConstruct(open.AsEnumerable(), target.position);
				path.Clear();
				successors.Clear();

				if (currentNode == targetConst) {
					path.Add(currentNode);
					while (cameFrom.ContainsKey(currentNode)) {
						currentNode = cameFrom[currentNode];
						path.Insert(0, currentNode);
					}
					return path;
				}

				open.Remove(currentNode);
				closed.Add(currentNode);
				successors = GetSuccessorsConstruct(currentNode);

				for (int i = 0; i < successors.Count; i++) {
					if (closed.Contains(successors[i]))
						continue;

					float tScore = g[currentNode] + Heuristic(currentNode.position, successors[i].position);

					if (!open.Contains(successors[i]) || tScore < g[successors[i]]) {
						cameFrom[successors[i]] = currentNode;
						g[successors[i]] = tScore;
						f[successors[i]] = tScore + Heuristic(currentNode.position, target.position);

						if (!open.Contains(successors[i])) {
							open.Add(successors[i]);
						}
					}
				}
			}

			return new List<NavMesh2DConstruct>();
		}

		/// <summary>
		/// Node-level variant: the open list starts with every node in the start data, and any node
		/// contained in the target data ends the search. As in the construct search, selection goes
		/// by straight-line distance to the target.
		/// </summary>
		List<NavMesh2DNode> AStar(NavMeshPositionData start, NavMeshPositionData target) {
			List<NavMesh2DNode> closed = new List<NavMesh2DNode>();
			List<NavMesh2DNode> open = new List<NavMesh2DNode>();

			Dictionary<NavMesh2DNode, float> f = new Dictionary<NavMesh2DNode, float>();
			Dictionary<NavMesh2DNode, float> g = new Dictionary<NavMesh2DNode, float>();
			Dictionary<NavMesh2DNode, NavMesh2DNode> cameFrom = new Dictionary<NavMesh2DNode, NavMesh2DNode>();

			for (int i = 0; i < start.Count; i++) {
				open.Add(start[i]);
			}

			for (int i = 0; i < open.Count; i++) {
				g[open[i]] = Heuristic(start.position, open[i].position);
				f[open[i]] = Heuristic(open[i].position, target.position);
			}

			while (open.Count > 0) {
				NavMesh2DNode currentNode = FindBestOption(open, target.position);
				if (target.Contains(currentNode)) {
					List<NavMesh2DNode> path = new List<NavMesh2DNode>();
					path.Add(currentNode);
					while (cameFrom.ContainsKey(currentNode)) {
						currentNode = cameFrom[currentNode];
						path.Insert(0, currentNode);
					}
					return path;
				}

				open.Remove(currentNode);
				closed.Add(currentNode);
				List<NavMesh2DNode> successors = GetSuccessors(currentNode);

				for (int i = 0; i < successors.Count; i++) {
					if (closed.Contains(successors[i]))
						continue;

					float tScore = g[currentNode] + Heuristic(currentNode, successors[i]);

					if (!open.Contains(successors[i]) || tScore < g[successors[i]]) {
						cameFrom[successors[i]] = currentNode;
						g[successors[i]] = tScore;
						f[successors[i]] = tScore + Heuristic(currentNode.position, target.position);

						if (!open.Contains(successors[i])) {
							open.Add(successors[i]);
						}
					}
				}
			}

			return new List<NavMesh2DNode>();
		}

		float Heuristic(NavMesh2DNode current, NavMesh2DNode target) {
			return (current.position - target.position).magnitude;
		}

		float Heuristic(Vector3 current, Vector3 target) {
			return (current - target).magnitude;
		}

		List<NavMesh2DNode> GetSuccessors(NavMesh2DNode fromNode) {
			List<NavMesh2DNode> retval = new List<NavMesh2DNode>();
			for (int i = 0; i < fromNode.linkCount; i++) {
				retval.Add(fromNode.GetLinkedNode(i));
			}
			return retval;
		}

		/// <summary>
		/// Neighbours are the faces formed by each edge leaving this construct with any third node
		/// the mesh offers for that edge, or the link itself when the edge has no third node. The
		/// result is the shared consts list, so it must be used up before the next call.
		/// </summary>
		List<NavMesh2DConstruct> GetSuccessorsConstruct(NavMesh2DConstruct fromConstruct) {
			consts.Clear();
			for (int i = 0; i < fromConstruct.nodes.Count; i++) {
				for (int j = 0; j < fromConstruct.nodes[i].linkCount; j++) {
					var other = fromConstruct.nodes[i].GetLinkedNode(j);
					if (!fromConstruct.nodes.Contains(other)) {
						possibleThirds = _navRef.GetPossibleThirdNodes(fromConstruct.nodes[i], other, NavMeshSurfaceType.Any);

						for (int k = 0; k < possibleThirds.Count; k++) {
							var possible = _navRef.GetFaceForNodes(fromConstruct.nodes[i], other, possibleThirds[k]);

							if (!consts.Contains(possible)) {
								consts.Add(possible);
							}
						}

						if (possibleThirds.Count == 0) {
							var possible = fromConstruct.nodes[i].GetLinkTo(other);

							if (!consts.Contains(possible)) {
								consts.Add(possible);
							}
						}
					}
				}
			}


			return consts;
		}

		NavMesh2DNode FindBestOption(List<NavMesh2DNode> possible, Vector3 target) {
			float minDist = 999999f;
			NavMesh2DNode min = null;

			for (int i = 0; i < possible.Count; i++) {
				if (Heuristic(possible[i].position, target) < minDist) {
					min = possible[i];
					minDist = Heuristic(possible[i].position, target);
				}
			}

			return min;
		}

		NavMesh2DConstruct FindBestOptionConstruct(IEnumerable<NavMesh2DConstruct> possible, Vector3 target) {
			float minDist = 999999f;
			NavMesh2DConstruct min = null;

			foreach (var const1 in possible) {
				if (Heuristic(const1.position, target) < minDist) {
					min = const1;
					minDist = Heuristic(const1.position, target);
				}
			}

			return min;
		}

		/// <summary>
		/// Draws the path raised 0.2 above the mesh, with yellow lines from the current position
		/// through each centroid to the target. Each entry gets a sphere, and the first one is red.
		/// </summary>
		public void DrawGizmos() {

			Gizmos.color = Color.yellow;

			if (_rawPath.Count > 0) {
				Gizmos.DrawLine(_currentPos.position, _rawPath[0].position + Vector3.up * 0.2f);

				for (int i = 0; i < _rawPath.Count; i++) {
					if (i == 0) {
						Gizmos.color = Color.red;
					}
					Gizmos.DrawSphere(_rawPath[i].position + Vector3.up * 0.2f, 0.225f);
					Gizmos.color = Color.yellow;
					if (i < _rawPath.Count - 1) {
						Gizmos.DrawLine(_rawPath[i].position + Vector3.up * 0.2f, _rawPath[i + 1].position + Vector3.up * 0.2f);
					}
				}

				Gizmos.DrawLine(_rawPath[_rawPath.Count - 1].position + Vector3.up * 0.2f, _targetPos.position);
			}
			else {
				Gizmos.DrawLine(_currentPos.position, _targetPos.position);
			}
		}
	}
}
