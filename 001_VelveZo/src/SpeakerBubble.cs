/*
 * Keeps a speech bubble on its pivot each LateUpdate, placed 8 units along negative z and scaled
 * by the camera's orthographic size times 0.0008, mirrored when flip is set. Close fires the
 * "close" animator trigger and destroys the object after 2 seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Used with <see cref="Speaker"/> to represent the bubble containing said character's dialog.
/// </summary>
public class SpeakerBubble : MonoBehaviour
{
    public Transform pivotPoint;
    public bool flip;
    public Image bubbleImage;

	void Awake()
	{}


	void LateUpdate()
	{
		if (pivotPoint != null)
        {
            float flipMod = flip ? -1f : 1f;

            transform.position = pivotPoint.position - Vector3.forward * 8f;
            if (Camera.main != null)
            {
                // With orthographic size 5, the scale is 0.004, or −0.004 on x when flipped.
                transform.localScale = new Vector3(flipMod, 1, 1) * Camera.main.orthographicSize * 0.0008f;
            }
        }
	}

	public void SetColor(Color col)
	{
		bubbleImage.color = col;
	}

	public void Animate()
	{}

	public IEnumerator _Animate()
	{
		yield break;
	}

	public void Close()
	{
		GetComponent<Animator>().SetTrigger("close");
		Destroy(gameObject, 2f);
	}
}
