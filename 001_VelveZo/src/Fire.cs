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

			StartCoroutine(FadeLight());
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
		// MoveTowards ends exactly on the target (lightIntensity when on, 0 when off), so this exact
		// comparison does terminate, at one unit of intensity per second.
		while(lightObj.intensity != (_isOn ? lightIntensity : 0f))
		{
			lightObj.intensity = Mathf.MoveTowards(lightObj.intensity, _isOn ? lightIntensity : 0f, Time.deltaTime);
			yield return null;
		}
	}
}
