/*
 * Adds a fixed offset, stored as three floats, to the incoming position. The offset property reads
 * and writes all three as one vector.
 */
using UnityEngine;
using UnityEngine.Assertions;
using VelveZo;

namespace VelveZo.CameraChain
{
	/// <summary>
	/// Causes the camera to follow an offset position.
	/// </summary>
	public class CameraNodeOffset : CameraNode {

		public float offsetX;
		public float offsetY;
		public float offsetZ;

		public Vector3 offset{
			get{ 
				return new Vector3 (offsetX, offsetY, offsetZ);
			}
			set{
				offsetX = value.x;
				offsetY = value.y;
				offsetZ = value.z;
			}
		}

        protected override Vector3 UpdatePosition(Vector3 inputPosition, Vector3 recordedPosition, float delta){
            return inputPosition + offset;
        }
	}
}
