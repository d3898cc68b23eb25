/*
 * Each frame takes an audio magnitude from the assigned analyzer, or else from a SampleAnalyzer on
 * this object, maps it onto the shader's noise height and glow ranges, and eases toward them at
 * twelve times frame time.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class GhostTalk : MonoBehaviour {

	public float minGlow = 0.5f;
	public float maxGlow = 5f;
	public float minHeight = 0.02f;
	public float maxHeight = 0.8f;

	public SampleAnalyzer analyzer;

	void Update()
	{
		var target = analyzer == null ? GetComponent<SampleAnalyzer>() : analyzer;
		if (target != null)
		{
			// Lerp clamps mag to 0..1; a magnitude of 0.5 targets a height of 0.41 and a glow of
			// 2.75.
			var mag = target.GetCurrentMagnitude();
			float currentHeight = GetComponent<Renderer>().material.GetFloat("_NoiseAmount");
			GetComponent<Renderer>().material.SetFloat("_NoiseAmount", Mathf.Lerp(currentHeight, Mathf.Lerp(minHeight, maxHeight, mag), Time.deltaTime * 12f));

			float currentGlow = GetComponent<Renderer>().material.GetFloat("_Intensity");
			GetComponent<Renderer>().material.SetFloat("_Intensity", Mathf.Lerp(currentGlow, Mathf.Lerp(minGlow, maxGlow, mag), Time.deltaTime * 12f));
		}
	}
}
