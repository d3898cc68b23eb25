using UnityEngine;
using VelveZo;

namespace VelveZo.CameraChain
{
	/// <summary>
	/// Sets the camera's orthographic size, asuming the camera rig parent is in orthgraphic mode.
	/// </summary>
	public class CameraNodeSetOrtho : CameraNode {

		public float orthoSize = 10;

		public override bool simulateInEditor {
			get {
				return true;
			}
		}

        protected override Vector3 UpdatePosition(Vector3 inputPosition, Vector3 recordedPosition, float delta){
            Vector3 p = inputPosition;
			if (cameraRig.zIsOrtho) {
                // Overrides any zoom set by earlier nodes; later nodes can still change it.
                p.z = orthoSize;
			} 

			return p;
		}
	}
}
