using UnityEngine;
using UnityEngine.Assertions;
using VelveZo;

namespace VelveZo.CameraChain
{
	/// <summary>
	/// A camera node is a self contained piece of logic that recieves an imput position and returns a changed output position. These can be chained toegether with a Camera Rig and applied toegether, or individually in realtime. The relative local positions of the camera in relation to the camera rig is paid no attention, as it is up to the camera node to to convert between those inputs and outputs are relative.
	/// </summary>
	public class CameraNode : SoftSerializableObject
	{

		/// <summary>
		/// Checked by the rig before running this node; disabled nodes are skipped.
		/// </summary>
		public bool enabled = true;

        private Vector3 _recordedPosition = Vector3.zero;

        private string _name = "";

		private CameraRig _cameraRig;

		/// <summary>
		/// Gets a value indicating whether this CameraNod should be used in the edito and react to preview changes.
		/// </summary>
		public virtual bool simulateInEditor{
			get{
				return false;
			}
		}

		/// <summary>
		/// Gets the most recently changed position.
		/// </summary>
        public Vector3 recordedPosition{
            get{ return _recordedPosition; }
        }

		/// <summary>
		/// Gets the camera controller that controls this particular movement.
		/// </summary>
        protected CameraRig cameraRig{
            get{ return _cameraRig; }
        }

		/// <summary>
		/// Gets the name of the inspector item as a field of the editor.
		/// </summary>
		public string name{
			get{ 
				return _name;
			}
		}

		public CameraNode(){
			// Display name is the short type name with the namespace dropped.
			_name = GetType ().ToString ();
			if (_name.Contains (".")) {
				_name = _name.Substring (_name.LastIndexOf (".") + 1);
			}
		}

		//behaviour events

		public virtual void OnAwake(){

		}

		/// <summary>
		/// Set the cameraRig of this controller to its parent
		/// </summary>
		public void SetCameraController(CameraRig rig){
			_cameraRig = rig;
		}

		/// <summary>
		/// Invoked by the camera movement chain.
		/// </summary>
		public void ResetTo(Vector3 pos){
			_recordedPosition = pos;
			OnReset ();
		}

		/// <summary>
		/// Gets the new position.
		/// </summary>
		public Vector3 GetNewPosition(Vector3 inputPosition, float delta){
            _recordedPosition = UpdatePosition(inputPosition, _recordedPosition, delta);
			return _recordedPosition;
		}

        /// <summary>
        /// Runs one step with zero delta, for when the position was changed from outside and must
        /// be recomputed at once.
        /// </summary>
        public Vector3 GetNewImmediatePosition(Vector3 inputPosition){
            _recordedPosition = UpdatePositionImmediate(inputPosition, _recordedPosition);
            return _recordedPosition;
        }

        /// <summary>
        /// Invoked by the optimised in-game camera movement chain. Gets the new position to use for the camera matrix.
        /// </summary>
        protected virtual Vector3 UpdatePosition(Vector3 inputPosition, Vector3 recordedPosition, float delta){
            return inputPosition; 
        }

        /// <summary>
        /// Upon the position and position history being changed externally, recalulate the positition immediately.
        /// </summary>
        protected virtual Vector3 UpdatePositionImmediate(Vector3 inputPosition, Vector3 recordedPosition){
            // Passes zero delta, so time-based nodes should not advance in the immediate pass.
            return UpdatePosition(inputPosition, recordedPosition, 0); 
        }

		public virtual void OnActivated(){

		}

		protected virtual void OnReset(){

		}

		protected virtual void DrawGizmo(){
			
		}
	}
}
