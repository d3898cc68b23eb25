/*
 * Places a light either as a follower or as a free light. A follower copies another light's
 * position and rotation but takes its z from the scene's EnvFlashlightZTarget, and it may spawn
 * one offset duplicate. A non-follower keeps its starting direction relative to its parent and
 * leans part of the way toward world forward.
 */
using UnityEngine;

public class EnvFlashlight : MonoBehaviour
{
    public bool isFollower = true;
    public Light lightToFollow;

    private EnvFlashlightZTarget _target;

    private Vector3 _startForward = Vector3.forward;

    public bool IsDublicate;

    // Use this for initialization
	void Start ()
	{
	    if (isFollower)
	    {
	        _target = FindObjectOfType<EnvFlashlightZTarget>();

            // A follower with no z target in the scene removes itself.
            if (_target == null)
	        {
                Destroy(gameObject);
	            return;
	        }

	        // Start runs on the clone only after the flag below is set, so the clone does not
	        // clone itself again.
	        if (_target.NeedDuplicate && !IsDublicate)
	        {
	            var clone = Instantiate(gameObject);
	            clone.transform.parent = transform.parent;

	            var cloneFlashlight = clone.GetComponent<EnvFlashlight>();
	            cloneFlashlight.IsDublicate = true;
                cloneFlashlight.GetComponent<Light>().cullingMask = 28;
            }

        }
	    else
	    {
	        // Stored in parent space so that it turns with the parent each frame.
	        _startForward = transform.parent.InverseTransformDirection(transform.forward);
	    }

    }

    /// <summary>
    /// Runs after all Update calls, so it reads the followed light's pose for this frame.
    /// </summary>
    void LateUpdate()
    {
        if (isFollower)
        {
            if (_target != null)
            {
                var pos = lightToFollow.transform.position;
                pos.z = _target.transform.position.z + (IsDublicate?_target.DuplicateZOffset:0.0f);
                transform.position = pos;
                transform.rotation = lightToFollow.transform.rotation;
            }
        }
        else
        {
            var dot = Mathf.Abs(Vector3.Dot(transform.parent.TransformDirection(_startForward).normalized, Vector3.forward));
            // With the absolute dot in 0..1, the blend factor is 0 when the light already faces
            // forward and 1/3 when it is perpendicular.
            dot = (1.0f - (dot + 1f) / 2f) / 1.5f;

            transform.forward = Vector3.Slerp(transform.parent.TransformDirection(_startForward), Vector3.forward, dot);
        }
    }
}
