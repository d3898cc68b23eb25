/*
 * Keeps a GameObject snapped onto a NavMesh2D. The agent holds the NavMeshPositionData it last
 * sampled from the mesh and moves its transform toward that data's position. Awake finds a mesh if
 * none is assigned, samples the object's starting point and snaps it there. In edit mode, Update
 * resamples whenever the transform has been moved by hand. At run time, callers drive the agent
 * through Place or SetPositionFromCurrent, and UpdateScale then derives localScale from the one to
 * three nodes in the stored data.
 */
using UnityEngine;

namespace VelveZo.Navigation2D {
	[ExecuteInEditMode]
	public class NavMesh2DAgent : MonoBehaviour {

		public NavMesh2D navMesh;

		NavMeshPositionData _currentPosData;
		NavMeshSurfaceType _currentSurfaceType;

		Vector3 _projectionDir = Vector3.down;

		Rigidbody _rigidbody;

		public float scaleMultiplier = 1f;

		public NavMeshSurfaceType currentSurfaceTypeAllowed {
			get {
				return _currentSurfaceType;
			}
			set {
				_currentSurfaceType = value;
			}
		}

		public NavMeshPositionData currentPosData {
			get {
				return _currentPosData; 
			}
		}

		public Vector3 currentPos {
			get {
				return _currentPosData.position;
			}
		}

		public NavMeshPositionData currentInterp {
			get {
				return _currentPosData;
			}
		}

		public Vector3 projectionDir {
			get {
				return _projectionDir;
			}
		}

		void Awake() {
			if (navMesh == null) {
				navMesh = FindObjectOfType<NavMesh2D>();
			}

			if (navMesh != null) {
				_currentPosData = navMesh.SamplePosition(ref _allocPos, transform.position, NavMeshSurfaceType.Normal, _projectionDir, true);
				UpdateObjectPosition();
			}

			_rigidbody = GetComponent<Rigidbody>();
		}

		void Start() {
			if (navMesh == null) {
				navMesh = FindObjectOfType<NavMesh2D>();
			}
		}

		void Reset() {
			if (navMesh == null) {
				navMesh = FindObjectOfType<NavMesh2D>();
			}
		}

		void Update() {
			if (!Application.isPlaying) {
				if (navMesh != null) {
					if (transform.position != currentPos) {
						_currentPosData = navMesh.SamplePosition(ref _allocPos, transform.position, NavMeshSurfaceType.Normal, Vector3.down, true);
						UpdateObjectPosition();
					}
				}
			}
		}

		public void SetProjectionDir(Vector3 dir) {
			_projectionDir = dir;
		}

		/// <summary>
		/// Moves the transform from where it is toward the stored sample position. Weight is
		/// clamped to 0..1, so 0.25 covers a quarter of the gap and 1 snaps exactly onto it.
		/// </summary>
		void UpdateObjectPosition(float weight = 1f) {
			if (navMesh != null) {
				transform.position = Vector3.Lerp(transform.position, currentPos, Mathf.Clamp01(weight));
			}
		}

		/// <summary>
		/// Samples the given point without reference to the previous position data. With soft set,
		/// the data changes but the transform stays put until a later non-soft call moves it.
		/// </summary>
		public void Place(Vector3 position, NavMeshSurfaceType surfaceType = NavMeshSurfaceType.Any, bool soft=false) {
			_currentPosData = navMesh.SamplePosition(ref _allocPos, position, surfaceType, _projectionDir, true);
			if (!soft) UpdateObjectPosition();
		}

		/// <summary>
		/// Sets the position of the agent from the current NavMeshPositionData.
		/// </summary>
		/// <param name="position">Position.</param>
		public void SetPositionFromCurrent(Vector3 position, NavMeshSurfaceType surfaceAllowed, bool soft = false, bool allowTransitions = true, float weight = 1f, bool allowAdjust = true) {
			// The new point is sampled together with the stored position data rather than on its
			// own as in Place. The result is stored and applied by the other overload.
			if (navMesh != null) {
				var data = navMesh.SamplePositionFromOldPosition(ref _allocPos, _currentPosData, position, surfaceAllowed, _projectionDir, true, allowAdjust, false);
				SetPositionFromCurrent(data, weight, soft);
			}
		}

		public void SetPositionFromCurrent(NavMeshPositionData restrictedData, float weight=1f, bool soft = false) {
			if (navMesh != null) {
				_currentPosData = restrictedData;
				if (!soft) UpdateObjectPosition(weight);
			}
		}

		NavMeshPositionData _allocPos;
		/// <summary>
		/// Blends node scales according to where currentPos lies among the nodes of the current
		/// data. With any node count other than one, two or three, the scale is left unchanged.
		/// </summary>
		public void UpdateScale() {
			if (currentInterp.Count == 1) {
				float nodeScale = currentInterp[0].scale;
				_scale = nodeScale;
				transform.localScale = (Vector3.one * nodeScale) * scaleMultiplier;
			}
			else if (currentInterp.Count == 2) {
				float totalDist = (currentInterp[0].position - currentInterp[1].position).magnitude;
				// The weight falls linearly with distance from the first node. For nodes 4 apart
				// with the agent 1 from the first, w0 is 0.75, so the scale is 0.75 of the first
				// node's plus 0.25 of the second's.
				float w0 = 1f - (currentPos - currentInterp[0].position).magnitude / totalDist;
				float combinedScale = w0 * currentInterp[0].scale + (1 - w0) * currentInterp[1].scale;

				_scale = combinedScale;
				transform.localScale = (Vector3.one * combinedScale) * scaleMultiplier;
			}
			else if (currentInterp.Count == 3) {
				
				// scale calc
				Vector3 p0 = currentInterp[0].position;
				Vector3 p1 = currentInterp[1].position;
				Vector3 p2 = currentInterp[2].position;

				// Each plane contains one triangle edge and the triangle's normal, so it stands
				// perpendicular to the triangle along that edge.
				plane0.Set3Points(p1, p2, p1 + Vector3.Cross(p1 - p2, p1 - p0));
				plane1.Set3Points(p2, p0, p2 + Vector3.Cross(p2 - p0, p2 - p1));
				plane2.Set3Points(p0, p1, p0 + Vector3.Cross(p0 - p1, p0 - p2));

				// A point's signed distance to an edge plane, divided by the opposite vertex's
				// distance to that plane, gives that vertex's barycentric weight: 1 at the vertex
				// and 0 on the opposite edge.
				float w0 = plane0.GetDistanceToPoint(currentPos) / plane0.GetDistanceToPoint(p0);
				float w1 = plane1.GetDistanceToPoint(currentPos) / plane1.GetDistanceToPoint(p1);
				float w2 = plane2.GetDistanceToPoint(currentPos) / plane2.GetDistanceToPoint(p2);

				float total = w0 + w1 + w2;

				float combinedScale = currentInterp[0].scale * w0 + currentInterp[1].scale * w1 + currentInterp[2].scale * w2;
				combinedScale /= total;

				// The scale is only reassigned when it changes; the one- and two-node branches
				// update this cached value too.
				if (_scale != combinedScale) {
					_scale = combinedScale;
					transform.localScale = Vector3.one * combinedScale * scaleMultiplier;
				}

			}
		}

		Plane plane0;
		Plane plane1;
		Plane plane2;

		float _scale;

	}
}
