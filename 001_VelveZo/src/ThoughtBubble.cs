/*
 * Keeps a thought bubble just in front of a pivot, scaled with the camera's orthographic size and
 * mirrored on X unless flip is set. Each instance destroys itself after 10 seconds. A shared
 * static timestamp reports whether any bubble spawned within the last second.
 */
using UnityEngine;
using UnityEngine.UI;

public class ThoughtBubble : MonoBehaviour
{
	public Transform pivotPoint;
	public Image bubbleImage1;
	public Image bubbleImage2;
	public Image bubbleImage3;
	public Image characterImage;
	
	public bool flip;

	static float _lastSpawnTime = 0;

	public static bool wasSpawnedRecently
	{
		get
		{
			return Time.time - _lastSpawnTime <= 1;
		}
	}

	void Awake()
	{
		_lastSpawnTime = Time.time;
		Destroy(gameObject, 10);
	}
	
	void LateUpdate()
	{
		if(pivotPoint != null)
		{
			float side = flip? 1: -1;
			
			transform.position = pivotPoint.position - Vector3.forward*8;
			transform.localScale = new Vector3(side, 1, 1)*Camera.main.orthographicSize*0.0008f;
		}
	}
	
	public void SetColor(Color col)
	{
		bubbleImage1.color = col;
		bubbleImage2.color = col;
		bubbleImage3.color = col;
	}
	
	public void SetImage(Sprite sprite)
	{
		characterImage.sprite = sprite;
	}
}
