/*
 * Each frame puts the leak renderer on a sphere around the main camera, with a radius of four
 * times its orthographic size. It places the renderer along the camera-to-object direction bent by
 * leakDir, then turns it to face along the camera's view axis.
 */
using UnityEngine;

public class LightLeak : MonoBehaviour
{
	public Vector3 leakDir = Vector3.right;
	public float leakSize = 1;
	
	public Renderer _leakObject;
	
	void Update()
	{
		SetLeak();
	}
	
	void SetLeak()
	{
		Vector3 projector = Quaternion.LookRotation(leakDir)*Camera.main.transform.forward;
		Vector3 vec = transform.position - Camera.main.transform.position;
		Vector3 correctedVec = Quaternion.FromToRotation(projector, vec)*Camera.main.transform.forward;
		
		_leakObject.transform.position = Camera.main.transform.position + correctedVec.normalized*Camera.main.orthographicSize*4;
		_leakObject.transform.rotation = Quaternion.LookRotation(-Camera.main.transform.forward);
	}

}
