/*
 * Shifts the camera by the rig's orthSizeVector, scaled on each axis by 1 - 2 × ratio. Ratio 0.5
 * leaves it in place, 0 adds the full extent and 1 subtracts it.
 */
using UnityEngine;
using VelveZo;

namespace VelveZo.CameraChain
{
	public class CameraNodeFrameOffset : CameraNode {

        protected override Vector3 UpdatePosition(Vector3 inputPosition, Vector3 recordedPosition, float delta){
            Vector3 dif = Vector3.Scale(cameraRig.orthSizeVector, Vector3.one - new Vector3(xRatio, yRatio) * 2);

            return inputPosition + dif;
        }

        [Range(0, 1)]
        public float xRatio = 0.5f;
        [Range(0, 1)]
        public float yRatio = 0.5f;
	}
}
