using System.Collections.Generic;
using UnityEngine;
using VelveZo;

namespace VelveZo.CameraChain
{
	/// <summary>
	/// Centres the camera on the actors set by SetActorsToFollow and, in orthographic mode, zooms out until they all fit with padding. With no live actors the position passes through.
	/// </summary>
	public class CameraNodeFrameCharacters : CameraNode {

		private static List<Actor> _actorsToFollow = new List<Actor>();

		public bool followX = true;
		public bool followY = true;
		public bool zoomToFit = true;
		public float padding = 2;
		public float speed = 2;

		public static void SetActorsToFollow(List<Actor> actors){
			_actorsToFollow = actors != null ? new List<Actor> (actors) : new List<Actor> ();
		}

        protected override Vector3 UpdatePosition(Vector3 inputPosition, Vector3 recordedPosition, float delta){
			bool found = false;
			Vector3 min = Vector3.zero;
			Vector3 max = Vector3.zero;

			for (int i = 0; i < _actorsToFollow.Count; i++) {
				// Destroyed actors compare equal to null and are left out.
				if (_actorsToFollow [i] == null) {
					continue;
				}
				Vector3 p = _actorsToFollow [i].transform.position;
				if (!found) {
					min = max = p;
					found = true;
				} else {
					min = Vector3.Min (min, p);
					max = Vector3.Max (max, p);
				}
			}

			if (!found) {
				return inputPosition;
			}

			Vector3 target = inputPosition;
			Vector3 center = (min + max) / 2f;

			if (followX) {
				target.x = center.x;
			}

			if (followY) {
				target.y = center.y;
			}

			if (zoomToFit && cameraRig.zIsOrtho) {
				// z is the ortho size: half the height needed, or half the width over the aspect,
				// whichever is larger, and never below the incoming size.
				float needed = Mathf.Max ((max.y - min.y) / 2f + padding, ((max.x - min.x) / 2f + padding) / cameraRig.aspect);
				target.z = Mathf.Max (inputPosition.z, needed);
			}

			// A zero delta (immediate update) jumps straight to the framing.
			if (delta <= 0) {
				return target;
			}
			return Vector3.Lerp (recordedPosition, target, Mathf.Clamp01 (delta * speed));
		}
	}
}
