/*
 * Keeps the camera position, as passed in by earlier nodes, inside a rectangle of allowed
 * positions. It can also cap the orthographic size so the view is never wider than the bounds.
 * Unlike the base node, it also runs in the editor.
 */
using UnityEngine;
using UnityEngine.Assertions;
using VelveZo;

namespace VelveZo.CameraChain
{
	/// <summary>
	/// Constrains the camera position to a rectangle of allowed positions.
	/// </summary>
	public class CameraNodeBounds : CameraNode {

		public float minX = -200, maxX = 200;
		public float minY = -200, maxY = 200;

		public bool allowResize;

		public Rect boundsRect{
			get{ 
				return new Rect (minX, minY, maxX - minX, maxY - minY);
			}
		}

		public override bool simulateInEditor {
			get {
				return true;
			}
		}

        /// <summary>
        /// Reads cameraRig, so SetCameraController must run before this. The rectangle shrinks by
        /// twice the rig's orthSizeVector before the point is constrained.
        /// </summary>
        protected override Vector3 UpdatePosition(Vector3 inputPosition, Vector3 recordedPosition, float delta){
			Rect r = boundsRect.ShrinkTowardsCenter (cameraRig.orthSizeVector * 2);
			
			//position the camera while keeping it in the bounds
			Vector3 np = r.ConstrainPointToRect (inputPosition); 

			if(allowResize && cameraRig.zIsOrtho){
                
				//clamp min zoom level
				float aspect = this.cameraRig.aspect;

				// Tests against the full width, not the shrunk one: with minX -200, maxX 200 and
				// aspect 2, a z of 150 gives 300 > 200, so z becomes 100.
				if(np.z * aspect > boundsRect.width / 2){
					np.z = 1f / aspect * boundsRect.width / 2;   
				}
			}

            return np;
        }

		protected override void DrawGizmo(){
			float alpha = 0.25f;
			Gizmos.color = new Color (0.25f, 1, 0.25f, alpha);
			Gizmos.DrawLine (new Vector3(minX, minY, 0), new Vector3(minX, maxY, 0));
			Gizmos.DrawLine (new Vector3(minX, minY, 0), new Vector3(maxX, minY, 0));
			Gizmos.DrawLine (new Vector3(maxX, maxY, 0), new Vector3(minX, maxY, 0));
			Gizmos.DrawLine (new Vector3(maxX, maxY, 0), new Vector3(maxX, minY, 0));
		}
	}
}
