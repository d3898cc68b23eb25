using UnityEngine;

public class FinalePhotoTarget : MonoBehaviour {

	/// <summary>
	/// The key of the FinaleEntry in FinalePhotoCamera.entries
	/// </summary>
	public string blurbID = "";

	public float zoom = 20f;
}
