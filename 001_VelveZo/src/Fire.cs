using UnityEngine;
using System.Collections;

public class Fire : MonoBehaviour {

	private bool _isOn;

	public bool beginOn;
	public Light lightObj;
	public float lightIntensity = 1f;

	public bool isOn
	{
		get
		{
			return _isOn;
		}
		set
		{
			_isOn = value;
			
			UpdateParticles();

			// Turning the fire off does not dim the light. Only turning it on fades toward
			// lightIntensity.
			if (_isOn) StartCoroutine(FadeLight());
		}
	}

	// Use this for initialization
	void Start ()
	{
		isOn = beginOn;
	}

	void UpdateParticles()
	{
		// Every direct child must have a ParticleSystem, or GetComponent returns null here.
		foreach (Transform t in transform)
		{
			var p = t.GetComponent<ParticleSystem>();
			p.EnableEmission(_isOn);
		}
	}

	IEnumerator FadeLight()
	{
		// MoveTowards ends exactly on lightIntensity, so this exact comparison does terminate, at
		// one unit of intensity per second.
		while(lightObj.intensity != lightIntensity)
		{
			lightObj.intensity = Mathf.MoveTowards(lightObj.intensity, lightIntensity, Time.deltaTime);
			yield return null;
		}
	}
}
