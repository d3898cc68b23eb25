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

	/// <summary>
	/// Picks the clip whose width/height is nearest the screen's. At 1920x1080 (1.778), 16:9 wins
	/// over 4:3 (1.333). Ties keep the earlier entry. _aspectRatios needs at least one entry.
	/// </summary>
	public void Set()
	{
		_set = true;
		float num = Screen.width;
		float num2 = Screen.height;
		float num3 = num / num2;
		float num4 = 999f;
		int num5 = 0;
		for (int i = 0; i < _aspectRatios.Length; i++)
		{
			float num6 = _aspectRatios[i].width / _aspectRatios[i].height;
			float num7 = Mathf.Abs(num3 - num6);
			Debug.Log("screen aspect ratio: " + num3 + "helper aspect ratio: " + num6);
			if (num7 < num4)
			{
				num4 = num7;
				num5 = i;
			}
		}
		Debug.Log($"Used clip for {_aspectRatios[num5].width} by {_aspectRatios[num5].height}");
		_videoPlayer.clip = _aspectRatios[num5].video;
		// Screen-sized target with a 24-bit depth buffer. A RawImage must sit on the player's
		// object.
		RenderTexture renderTexture = new RenderTexture(Screen.width, Screen.height, 24, RenderTextureFormat.ARGB32);
		_videoPlayer.targetTexture = renderTexture;
		_videoPlayer.GetComponent<RawImage>().texture = renderTexture;
	}
}
