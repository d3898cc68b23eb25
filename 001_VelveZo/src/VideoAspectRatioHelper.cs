/*
 * Picks the video clip whose configured aspect ratio is closest to the screen's, renders it into a
 * screen-sized texture shown by the RawImage on the player object, and starts playback. Set may be
 * called before Start, and the _set flag stops Start from choosing again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class VideoAspectRatioHelper : MonoBehaviour
{
	[Serializable]
	private struct AspectRatio
	{
		public float width;

		public float height;

		public VideoClip video;
	}

	[SerializeField]
	private VideoPlayer _videoPlayer;

	[SerializeField]
	private AspectRatio[] _aspectRatios;

	private bool _set;

	private void Start()
	{
		if (!_set)
		{
			Set();
		}
		_videoPlayer.Play();
	}

	public void Set()
	{
		_set = true;
		float screenWidth = Screen.width;
		float screenHeight = Screen.height;
		float screenAspect = screenWidth / screenHeight;
		// The array must hold at least one entry, since index 0 is read after the loop.
		float closestDifference = 999f;
		int closestIndex = 0;
		for (int i = 0; i < _aspectRatios.Length; i++)
		{
			// Example: a 1920x1080 screen gives 1.778; entries 16x9 and 4x3 differ by 0 and 0.444,
			// so 16x9 wins. Ties keep the earlier entry because the test is strict.
			float clipAspect = _aspectRatios[i].width / _aspectRatios[i].height;
			float difference = Mathf.Abs(screenAspect - clipAspect);
			Debug.Log("screen aspect ratio: " + screenAspect + "helper aspect ratio: " + clipAspect);
			if (difference < closestDifference)
			{
				closestDifference = difference;
				closestIndex = i;
			}
		}
		Debug.Log($"Used clip for {_aspectRatios[closestIndex].width} by {_aspectRatios[closestIndex].height}");
		_videoPlayer.clip = _aspectRatios[closestIndex].video;
		// Each call creates a new ARGB32 texture at screen size with a 24-bit depth buffer, shared
		// by the player and the RawImage, which must be on the player's object.
		RenderTexture renderTexture = new RenderTexture(Screen.width, Screen.height, 24, RenderTextureFormat.ARGB32);
		_videoPlayer.targetTexture = renderTexture;
		_videoPlayer.GetComponent<RawImage>().texture = renderTexture;
	}
}
