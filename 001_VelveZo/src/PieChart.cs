/*
 * Draws a pie chart from radial-fill images. UpdateFills rotates each segment to start where the
 * previous one ended and scales every fill by _animMultiplier, which _AnimateFills raises from 0
 * to 1. ResetAnimation lays the chart out at full size to aim it, then empties it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class PieChart : MonoBehaviour
{
	[System.Serializable]
	public class PieChartSegmentData
	{
		public Image fillImage;

		[System.NonSerialized]
		public float percent;

		public string name = "";
	}

	public List<PieChartSegmentData> segments = new List<PieChartSegmentData>();

	public Text descriptionText;

	public Transform chartPivot;

	float _animMultiplier = 1f;

	public void ResetAnimation()
	{
		// set visuals dependent on chart off
		descriptionText.GetComponent<CanvasGroup>().alpha = 0f;
		GetComponent<CanvasGroup>().alpha = 0f;

		// Fills are laid out at full size first so the pivot can be aimed at segment 0's final
		// position, then zeroed.
		_animMultiplier = 1f;
		UpdateFills();

		RotatePieBasedOnSegment(0, 0);

		_animMultiplier = 0f;
		UpdateFills();
	}

	public void SetFill(string segName, float percentVal)
	{
		foreach (PieChartSegmentData seg in segments)
		{
			if (seg.name == segName)
			{
				seg.percent = Mathf.Clamp01(percentVal);
			}
		}
	}

	public void SetFill(int segIndex, float percentVal)
	{
		if (segIndex >= 0 && segIndex < segments.Count)
		{
			segments[segIndex].percent = Mathf.Clamp01(percentVal);
		}
	}

	public void UpdateFills()
	{
		// Each segment starts at minus the degrees filled before it. Percents 0.25 and 0.5 give
		// segment 1 a rotation of -90 and a fill of 0.5.
		float count = 0f;
		float attained;
		foreach (PieChartSegmentData seg in segments)
		{
			attained = (seg.percent * _animMultiplier) * 360;
			seg.fillImage.transform.localRotation = Quaternion.AngleAxis(-count, Vector3.forward);
			seg.fillImage.fillAmount = attained/360;
			count += attained;
		}
	}

	public void AnimateFills(float speed)
	{
		StartCoroutine(_AnimateFills(speed));
	}

	public void AnimateOut()
	{
		StartCoroutine(GetComponent<CanvasGroup>().Fade(0f, 0.5f));
	}

	public void RotatePieBasedOnSegment(int segIndex, float angle)
	{
		if (segIndex >= 0 && segIndex < segments.Count)
		{
			// Turns the pivot so the middle of the segment lands on angle. Unity reports -90 as
			// 270, so segment 1 above gives 0 + 90 - 270 = -180.
			float rot = angle + (segments[segIndex].percent * 360 / 2) - segments[segIndex].fillImage.transform.localEulerAngles.z;
			chartPivot.rotation = Quaternion.AngleAxis(rot, Vector3.forward);
		}
	}

	IEnumerator _AnimateFills(float speed)
	{
		StartCoroutine(this.GetComponent<CanvasGroup>().Fade(1f, 0.5f));

		_animMultiplier = 0f;

		// The multiplier climbs at speed per second, so the fill takes 1/speed seconds before the
		// description fades in.
		while (_animMultiplier < 1)
		{
			_animMultiplier = Mathf.MoveTowards(_animMultiplier, 1, Time.deltaTime * speed);

			UpdateFills();

			yield return null;
		}

		StartCoroutine(descriptionText.GetComponent<CanvasGroup>().Fade(1f, 1f));
	}

}
