/*
 * Exposes a RawImage render target and a float length, default 5.
 */
using UnityEngine;

public class SwitchMoviePlayback : MonoBehaviour
{
	public UnityEngine.UI.RawImage renderTarget;
	public float length = 5f;

	public void InitAndPlay(string moviePath)
	{

	}

	void Update()
	{

	}

	public void End()
	{

	}
}
