/*
 * Draws a four-point cord: the post ends are set once at Start, while the two wheel points refresh
 * every frame, so the cord follows moving wheels between fixed posts.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class TramCord : MonoBehaviour
{
	public Transform leftPost;

	public Transform rightPost;

	public Transform leftWheel;

	public Transform rightWheel;

	private LineRenderer _lineRend;

	private void Start()
	{
		_lineRend = GetComponent<LineRenderer>();
		// Posts are read only here, so moving a post later leaves the line end in place; indexes 0
		// to 3 need a positionCount of at least 4.
		_lineRend.SetPosition(0, leftPost.position);
		_lineRend.SetPosition(3, rightPost.position);
	}

	private void Update()
	{
		_lineRend.SetPosition(1, leftWheel.position);
		_lineRend.SetPosition(2, rightWheel.position);
	}
}
