/*
 * Lowers the orthographic z by an amount that eases in while the letterbox is enabled and eases
 * back out otherwise.
 */
using UnityEngine;
using VelveZo;

namespace VelveZo.CameraChain
{
	public class CameraNodeLetterboxZoom : CameraNode {

		public float amount = 1;
		public float speed = 1;

		private float _current;

        protected override Vector3 UpdatePosition(Vector3 inputPosition, Vector3 recordedPosition, float delta){
			if (Letterbox.main.isEnabled) {
				// Steps by speed per second of Time.deltaTime, not by the delta argument; with
				// amount 2 and speed 1 it takes two seconds to reach full.
				_current = Mathf.MoveTowards (_current, amount, Time.deltaTime * speed);
			} else {
				_current = Mathf.MoveTowards (_current, 0, Time.deltaTime * speed);
			}
            Vector3 p = inputPosition;
			if (cameraRig.zIsOrtho) {
                p.z -= _current;
			}

			return p;
		}
	}
}
