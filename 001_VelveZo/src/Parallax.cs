/*
 * Shifts an object against camera motion, scaled per axis by parallaxMultiplier, with z ignored.
 * In absolute mode the position is recomputed from the start position. In relative mode each call
 * adds the scaled, negated camera movement since the last call. Both Update and OnWillRenderObject
 * run it.
 */
using UnityEngine;

public class Parallax : MonoBehaviour {
	private Vector3 _initPos = Vector3.zero;

	private Vector3 _posLastFrame = Vector3.zero;

	public Vector3 parallaxMultiplier = Vector3.zero;

    // Use this for initialization
    private void Awake() {
		_initPos = transform.position;
		_posLastFrame = Camera.main.transform.position;
        if (null != cameraAnchor) {
            _hasAnchor = true;
        }
    }
	
	// Update is called once per frame
	private void Update () {
        UpdatePosition();
	}

    private void OnWillRenderObject() {
        UpdatePosition();
    }

    public void UpdatePosition () {
        // The camera position is cached in statics once per frame and shared by every Parallax. If
        // the main camera is missing, the last cached value stays.
        if (_frameUpdated != Time.frameCount) {
            if (null != Camera.main) {
                _camPos = Camera.main.transform.position;
            }
            _frameUpdated = Time.frameCount;
        }

        if (relative) {
            var delta = _posLastFrame - _camPos;
            delta.z = 0;
            // If the camera moves +2 in x with a multiplier of 0.5, the object moves -1.
            transform.position = transform.position + Vector3.Scale(delta, parallaxMultiplier);
        } else {
            // With no anchor, a start x of 5, a camera x of 10 and a multiplier of 0.5, the delta
            // is 5 and the new x is 7.5.
            var delta = (_hasAnchor ? (_camPos - cameraAnchor.position) : (_camPos - _initPos));
            delta.z = 0;
            var pos = _initPos + Vector3.Scale(delta, parallaxMultiplier);
            transform.position = pos;
        }

        // Because this is stored after the move, a second call in the same frame adds nothing in
        // relative mode.
        _posLastFrame = _camPos;
    }

    public float scaleRatio;

    public float zoomRatio;

    public float zoomOffset;

    public bool relative = false;

    public Transform cameraAnchor;

    private static int _frameUpdated = 0;

    private static Vector3 _camPos = Vector3.zero;

    private bool _hasAnchor = false;
}
