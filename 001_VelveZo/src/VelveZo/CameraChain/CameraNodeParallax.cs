using UnityEngine;
using VelveZo;

namespace VelveZo.CameraChain
{
	/// <summary>
	/// Moves this camera position relative to a center point by a certain scale.
	/// </summary>
	public class CameraNodeParallax : CameraNode {

		public Transform centerPoint;
		public float scaleX = 1; 
		public float scaleY = 1; 
		public float scaleZ = 1; 

		public Vector3 scaleFromCenter{ get { return new Vector3 (scaleX, scaleY, scaleZ); } }        

		protected override Vector3 UpdatePosition(Vector3 inputPosition, Vector3 recordedPosition, float delta){
            if (centerPoint != null) {
                // Scales the distance from the centre point: a scale of 0.5 moves half as far as
                // the input.
                return centerPoint.position + Vector3.Scale(inputPosition - centerPoint.position, scaleFromCenter);
            }
            return inputPosition;
		}
	}
}
