using UnityEngine;
using UnityEngine.Assertions;
using VelveZo;

namespace VelveZo.CameraChain
{
	/// <summary>
	/// A behaviour that changes the position of the camera. These can be chained togeter with a CameraMovmentChain and applied toegether 
	/// </summary>
	[RequireComponent(typeof(CameraMovementChain))]
	public class CameraMovement : MonoBehaviour {

		/// <summary>
		/// Output of the last step, handed back as the previous position on the next call.
		/// </summary>
		private Vector3 _recordedPosition = Vector3.zero;

		private CameraMovementChain _cameraChainController;

		public virtual bool simulateInEditor{
			get{
				return false;
			}
		}

        public Vector3 recordedPosition{
            get{ return _recordedPosition; }
        }

        protected CameraMovementChain cameraChainController{
            get{ return _cameraChainController; }
        }

		/// <summary>
		/// The chain component is required on the same object, so it is looked up rather than
		/// assigned.
		/// </summary>
		void Awake(){

			_cameraChainController = GetComponent<CameraMovementChain> ();
		}

		void OnValidate(){
			_cameraChainController = GetComponent<CameraMovementChain> ();
		}

		void Reset(){
			_cameraChainController = GetComponent<CameraMovementChain> ();
		}

		void Update(){
			
		}

		/// <summary>
		/// Invoked by the camera movement chain.
		/// </summary>
		public void ResetTo(Vector3 pos){
			// Sets the history without running a step, so the next update starts from this
			// position.
			_recordedPosition = pos;
			OnReset ();
		}

		/// <summary>
		/// Gets the new position.
		/// </summary>
		public Vector3 GetNewPosition(Vector3 inputPosition, float delta){
            // Each call both produces the output and becomes the history for the following frame.
            _recordedPosition = UpdatePosition(inputPosition, _recordedPosition, delta);
			return _recordedPosition;
		}

        protected virtual Vector3 UpdatePosition(Vector3 inputPosition, Vector3 recordedPosition, float delta){
            return inputPosition; 
        }

		public virtual void OnActivated(){

		}

		protected virtual void OnReset(){

		}

		protected virtual void DrawGizmo(){
			
		}
	}
}
