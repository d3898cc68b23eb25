using UnityEngine;
using UnityEngine.Assertions;
using VelveZo;

namespace VelveZo.CameraChain
{
	/// <summary>
	/// Causes the camera to follow the player.
	/// </summary>
	public class CameraNodeFollowPlayer : CameraNode {

		public bool followX = true;
		public bool followY = true;
		public bool followZ = false;

        protected override Vector3 UpdatePosition(Vector3 inputPosition, Vector3 recordedPosition, float delta){
            // Like the object follower, unfollowed axes take the incoming position.
            Vector3 np = inputPosition;
            Vector3 tp;

			if (PlayerCharacter.main != null) {
				tp = PlayerCharacter.main.transform.position;
			} else {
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
