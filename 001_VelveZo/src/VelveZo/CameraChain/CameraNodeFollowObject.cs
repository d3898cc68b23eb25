using UnityEngine;
using UnityEngine.Assertions;
using VelveZo;

namespace VelveZo.CameraChain
{
	/// <summary>
	/// Causes the camera to follow a position.
	/// </summary>
	public class CameraNodeFollowObject : CameraNode {

		public Transform target;

		public bool followX = true;
		public bool followY = true;
		public bool followZ;

        protected override Vector3 UpdatePosition(Vector3 inputPosition, Vector3 recordedPosition, float delta){
            // Starts from the incoming position, so unfollowed axes take the earlier nodes' output.
            Vector3 np = inputPosition;
            Vector3 tp;

			if (target != null) {
				tp = target.transform.position;
			} else {
                // Without a target the incoming position is used, so followed axes pass through.
                tp = inputPosition;
			}

			if (followX) {
				np.x = tp.x;
			} 

			if (followY) {
				np.y = tp.y;
			} 

			if (followZ) {
				np.z = tp.z;
			} 
	
			return np;
		}
	}
}
