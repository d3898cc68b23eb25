using System.Collections.Generic;
using UnityEngine;
using VelveZo;

namespace VelveZo.CameraChain
{
	/// <summary>
	/// Hosts an ordered list of CameraNodes, stored as JSON, and runs them each frame on the current rig to place the main camera. The position passed along the chain carries the orthographic size in z when zIsOrtho is set.
	/// </summary>
	public class CameraRig : Triggerable, IUnityObjectReference, ISerializationCallbackReceiver {

		/// <summary>
		/// Raised after the current rig has placed the camera for the frame.
		/// </summary>
		public static event MessageDelegate onAfterCameraUpdate;

		[Tooltip("Interpret Z as orthographic size?")]
		public bool zIsOrtho = true;
		[Tooltip("Z position, if using orthographic mode.")]
		public float zIfOrtho = -100;
		[Tooltip("Seconds TransitionTo takes to blend from the previous view.")]
		public float transitionTime = 1f;

		public bool useAsMenuBG;
		public PlayerSpawnPoint useAsMenuBGForSpawn;

		[SerializeField]
		private List<string> _serializedNodes = new List<string>();
		[SerializeField]
		private List<Object> _objectReferences = new List<Object>();

		private List<CameraNode> _nodes;
		private Camera _cam;

		private bool _isTransitioning;
		private Vector3 _transitionFrom;
		private float _transitionT;

		private static CameraRig _current;
		private static bool _isLocked;

		public static CameraRig current{
			get{ return _current; }
		}

		/// <summary>
		/// While locked, cuts and transitions to other rigs are ignored.
		/// </summary>
		public static bool isLocked{
			get{ return _isLocked; }
		}

		public static void LockCamera(bool doLock){
			_isLocked = doLock;
		}

		public float aspect{
			get{ return _cam != null ? _cam.aspect : 1f; }
		}

		/// <summary>
		/// Half width and half height of the view.
		/// </summary>
		public Vector2 orthSizeVector{
			get{
				if (_cam == null) {
					return Vector2.zero;
				}
				return new Vector2(_cam.orthographicSize * aspect, _cam.orthographicSize);
			}
		}

		public float orthSize{
			get{ return _cam == null ? 10 : _cam.orthographicSize; }
			set{ if (_cam != null) { _cam.orthographicSize = value; } }
		}

		public Vector3 camPosition{
			get{
				Vector3 p = transform.position;
				if(zIsOrtho){
					p.z = orthSize;
				}
				return p;
			}
			set{
				Vector3 p = value;
				if(zIsOrtho){
					orthSize = p.z;
					p.z = zIfOrtho;
				}
				transform.position = p;
			}
		}

		private List<CameraNode> nodes{
			get{
				if (_nodes == null) {
					OnAfterDeserialize ();
				}
				return _nodes;
			}
		}

		void Awake(){
			_cam = Camera.main;

			// Each rig builds its own nodes from the serialized list, so clones never share them.
			OnAfterDeserialize ();
			for (int i = 0; i < nodes.Count; i++) {
				nodes [i].OnAwake ();
			}
		}

		public T GetNode<T>() where T : CameraNode{
			for (int i = 0; i < nodes.Count; i++) {
				T node = nodes [i] as T;
				if (node != null) {
					return node;
				}
			}
			return null;
		}

		/// <summary>
		/// Blends over transitionTime from the view of the current rig (or of the main camera) to this rig's chain.
		/// </summary>
		public void TransitionTo(){
			if (_isLocked) {
				return;
			}

			Vector3 from;
			if (_current != null && _current != this) {
				from = _current.camPosition;
			} else if (_cam != null) {
				from = _cam.transform.position.xy3() + Vector3.forward * _cam.orthographicSize;
			} else {
				from = camPosition;
			}

			ResetTo(from);
			_transitionFrom = from;
			_transitionT = 0;
			_isTransitioning = transitionTime > 0;

			Activate();
		}

		/// <summary>
		/// Cuts at once to this rig, seeding the nodes with its own position.
		/// </summary>
		public void CutTo(){
			if (_isLocked) {
				return;
			}

			_isTransitioning = false;
			ResetTo(camPosition);
			Activate();
		}

		public void CutToAt(Vector3 pos){
			if (_isLocked) {
				return;
			}

			_isTransitioning = false;
			ResetTo(pos);
			Activate();
		}

		private void Activate(){
			if (_cam == null) {
				_cam = Camera.main;
			}

			if (_cam != null) {
				// The camera is reparented and zeroed, so this rig's transform drives it.
				_cam.transform.parent = transform;
				_cam.transform.localPosition = Vector3.zero;
				_cam.transform.localRotation = Quaternion.identity;
			}

			_current = this;

			for (int i = 0; i < nodes.Count; i++) {
				nodes [i].OnActivated ();
			}
		}

		protected override void OnTriggered(TriggerState state){
			if (state == TriggerState.Entered) {
				TransitionTo ();
			}
		}

		public void ResetTo(Vector3 pos){
			camPosition = pos;

			for (int i = 0; i < nodes.Count; i++) {
				nodes [i].ResetTo (camPosition);
			}
		}

		void LateUpdate(){
			// Only while the camera is still under this rig: an old CameraMovementChain that took it keeps its view.
			if (_current == this && (_cam == null || _cam.transform.parent == transform)) {
				UpdatePosition (Time.deltaTime);
			}
		}

		/// <summary>
		/// Runs the enabled nodes in order, each taking the previous output, and places the camera.
		/// </summary>
		public void UpdatePosition(float delta){
			Vector3 p = camPosition;

			for (int i = 0; i < nodes.Count; i++) {
				if (nodes [i].enabled && (Application.isPlaying || nodes [i].simulateInEditor)) {
					p = nodes [i].GetNewPosition (p, delta);
				}
			}

			if (_isTransitioning) {
				_transitionT = Mathf.MoveTowards (_transitionT, 1, delta / transitionTime);
				p = Vector3.Lerp (_transitionFrom, p, Mathf.SmoothStep (0, 1, _transitionT));
				_isTransitioning = _transitionT < 1;
			}

			camPosition = p;

			if (onAfterCameraUpdate != null) {
				onAfterCameraUpdate ();
			}
		}

		/// <summary>
		/// Recomputes the chain at once with zero delta, ending any transition.
		/// </summary>
		public void UpdatePositionImmediate(){
			_isTransitioning = false;

			Vector3 p = camPosition;

			for (int i = 0; i < nodes.Count; i++) {
				if (nodes [i].enabled && (Application.isPlaying || nodes [i].simulateInEditor)) {
					p = nodes [i].GetNewImmediatePosition (p);
				}
			}

			camPosition = p;

			if (onAfterCameraUpdate != null) {
				onAfterCameraUpdate ();
			}
		}

		public int AddObjectReference(Object obj){
			if (obj == null) {
				return -1;
			}

			int index = _objectReferences.IndexOf (obj);
			if (index < 0) {
				index = _objectReferences.Count;
				_objectReferences.Add (obj);
			}
			return index;
		}

		public Object GetObjectReference(int index){
			if (index < 0 || index >= _objectReferences.Count) {
				return null;
			}
			return _objectReferences [index];
		}

		public void OnBeforeSerialize(){
			if (_nodes == null) {
				return;
			}

			_serializedNodes.Clear ();
			_objectReferences.Clear ();

			for (int i = 0; i < _nodes.Count; i++) {
				_nodes [i].SetObjectReference (this);
				_serializedNodes.Add (_nodes [i].Serialize ());
			}
		}

		public void OnAfterDeserialize(){
			_nodes = new List<CameraNode> ();

			for (int i = 0; i < _serializedNodes.Count; i++) {
				CameraNode node = SoftSerializableObject.Deserialize (_serializedNodes [i], this) as CameraNode;
				if (node != null) {
					node.SetCameraController (this);
					_nodes.Add (node);
				}
			}
		}
	}
}
