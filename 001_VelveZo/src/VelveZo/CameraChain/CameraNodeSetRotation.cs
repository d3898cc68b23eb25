using UnityEngine;
using VelveZo;

namespace VelveZo.CameraChain
{
	/// <summary>
	/// Sets the camera's roation amount about it's z axis.
	/// </summary>
	public class CameraNodeSetRotation : CameraNode {

		public float rotation = 0;

		public override bool simulateInEditor {
			get {
				return true;
			}
		}

        protected override Vector3 UpdatePosition(Vector3 inputPosition, Vector3 recordedPosition, float delta){
            // Rotates the rig transform itself as a side effect; the position passes through
            // unchanged.
            cameraRig.transform.localRotation = Quaternion.AngleAxis (rotation, Vector3.forward);

			return inputPosition;
		}
	}
}
