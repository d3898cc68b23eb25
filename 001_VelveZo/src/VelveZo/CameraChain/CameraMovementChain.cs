using UnityEngine;
using VelveZo;

namespace VelveZo.CameraChain
{
	/// <summary>
	/// Handles chained camera movement. Attach with CameraMovement components on the same object to control the camera's movement in an easily repeatable script.
	/// </summary>
	public class CameraMovementChain : Triggerable {

		[Tooltip("Interpret Z as orthographic size?")]
		public bool zIsOrtho = true;
		[Tooltip("Z position, if using orthographic mode.")]
		public float zIfOrtho = -100;
		
		private CameraMovement[] _movements;
		private Camera _cam;

		private static CameraMovementChain _current;

		public static CameraMovementChain current{
			get{ return _current; }
		}


        public Vector2 orthSizeVector{
            get{ 
				if (_cam == null) {
					return Vector2.zero;
				}
                // Half width and half height of the view: for size 5 on a 1920x1080 screen this
                // gives about (8.9, 5).
                return new Vector2(_cam.orthographicSize * Screen.width / Screen.height, _cam.orthographicSize); }
        }

		public float orthSize{
			get{ return _cam == null ? 10 : _cam.orthographicSize; }
			set{ if (_cam != null) { _cam.orthographicSize = value; } }
		}

        /// <summary>
        /// Gets or sets the cam position.
        /// </summary>
        public Vector3 camPosition{
            get{ 
                Vector3 p = transform.position;
                if(zIsOrtho){
                    // When zIsOrtho is set, the z of every position passed along the chain carries
                    // the orthographic size, not depth.
                    p.z = orthSize;
                }
                return p; 
            }
            set{
                Vector3 p = value;
                if(zIsOrtho){
                    orthSize = p.z;
                    // The real transform z is pinned to zIfOrtho so the camera stays in front of
                    // the scene.
                    p.z = zIfOrtho;
                }
                transform.position = p;
            }
        }

		void Awake(){

			FindMovementComponents ();
			_cam = Camera.main;
		}

		public void FindMovementComponents(){
			_movements = GetComponents<CameraMovement> ();
		}

		/// <summary>
		/// Begins a transition from this controller to another camera position. Uses the camera position of the current actiive controller if it exists, else uses the value of the main camera.
		/// </summary>
		public void TransitionTo(){
			// Starts from the active chain's view so the switch blends from where the camera is;
			// the main camera's position is used otherwise.
			if (_current != null) {    
                ResetTo(_current.camPosition);
			} else {
                // Packs the main camera's ortho size into z to match the camPosition convention.
                ResetTo(_cam.transform.position.xy3() + Vector3.forward * _cam.orthographicSize);
			}

            Activate();
		}

        /// <summary>
        /// Instatantly cut to the new camera position and state.
        /// </summary>
        public void CutTo(){

            // Seeds every movement with this chain's own current position, so no blending from the
            // previous view occurs.
            Reset();

            Activate();
        }

        public void CutToAt(Vector3 pos){
            ResetTo(pos);
            Activate();
        }

        private void Activate(){

            // The camera is reparented and zeroed, so this object's transform drives it directly.
            _cam.transform.parent = transform;

            _cam.transform.localPosition = Vector3.zero;
            _cam.transform.localRotation = Quaternion.identity;
            // Expects an Animator with a Shake state on the main camera.
            _cam.GetComponent<Animator>().CrossFade("Shake",0.5f);

            // Only the current chain runs in LateUpdate, so activating one stops the previous.
            _current = this;

            for (int i = 0; i < _movements.Length; i++)
            {
                _movements[i].OnActivated();
            }
        }

		protected override void OnTriggered(TriggerState state){
			if (state == TriggerState.Entered) {
				Activate ();
			}
		}

		public void Reset(){

			FindMovementComponents ();

			for (int i = 0; i < _movements.Length; i++) {
				_movements [i].ResetTo (camPosition);
			}
		}

		public void ResetTo(Vector3 pos){
			
			// Movement list is refreshed in case components were added since Awake.
			FindMovementComponents ();

			// Assigned first so each movement is seeded with the value after the ortho split,
			// matching what camPosition reads back.
			camPosition = pos;
                
			for (int i = 0; i < _movements.Length; i++) {
				_movements [i].ResetTo (camPosition);
			}
		}

		void LateUpdate(){
			if (_current == this) {
				// LateUpdate lets targets finish moving this frame before the camera follows.
				UpdatePosition (Time.deltaTime);
			}
		}

		public void UpdateCameraRef(){
			_cam = GetComponentInChildren<Camera> ();
		}

		public void UpdatePosition(float delta){
            
			Vector3 p = camPosition;

			// Movements run in component order, each taking the previous output; reordering
			// changes the result.
			for(int i = 0; i < _movements.Length; i ++){
				if (_movements [i].enabled) {
					// In edit mode only movements that opt in are run.
					if(Application.isPlaying || _movements[i].simulateInEditor){
						p = _movements [i].GetNewPosition (p, delta);
					}
				}
			}

			camPosition = p;
		}

	}
}
