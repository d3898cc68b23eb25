/*
 * A camera-chain node that, while the main radio exists and is on and the rig is unlocked, shifts
 * the incoming position by xOffset, yOffset and minus zoom; otherwise it passes the position
 * through.
 */
using UnityEngine;
using VelveZo.CameraChain;

public class CameraZoomOnRadio : CameraNode
{
    public float zoom = 0.5f;

    public float xOffset;
    public float yOffset;


    private Vector3 offset
    {
        get
        {
            return new Vector3(xOffset, yOffset, -zoom);
        }
    }

    protected override Vector3 UpdatePosition(Vector3 inputPosition, Vector3 recordedPosition, float delta)
    {      
		if (Radio.main != null && Radio.main.isOn && !CameraRig.isLocked)
		{
            return (inputPosition + offset);
		}

        return inputPosition;
    }
}
