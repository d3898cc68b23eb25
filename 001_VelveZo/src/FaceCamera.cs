/*
 * Every frame, even in edit mode, locks rotation along world Z.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FaceCamera : MonoBehaviour
{
	public bool away = false;
	
	void Update()
	{
		transform.rotation = Quaternion.LookRotation(away? Vector3.forward: -Vector3.forward);
	}
}
