/*
 * Pins the chosen axes to the rig's camera position as captured in OnAwake, and leaves the other
 * axes at their incoming values.
 */
using UnityEngine;
using UnityEngine.Assertions;
using VelveZo;

namespace VelveZo.CameraChain
{
	/// <summary>
	/// Returns the camera position to that of it's initial position config.
	/// </summary>
	public class CameraNodeInitialPos : CameraNode {

		private Vector3 _initPos = Vector3.zero;

		public bool x = true;
		public bool y = true;
		public bool z;

		/// <summary>
		/// cameraRig must be set before this runs; until then _initPos stays at zero.
		/// </summary>
		public override void OnAwake ()
		{
			_initPos = cameraRig.camPosition;
		}

        protected override Vector3 UpdatePosition(Vector3 inputPosition, Vector3 recordedPosition, float delta){
            Vector3 p = inputPosition;

			if (x) {
				p.x = _initPos.x;
			}

			if (y) {
				p.y = _initPos.y;
			}

			if (z) {
				p.z = _initPos.z;
			}

			return p;
		}
	}
}
