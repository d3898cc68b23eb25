/*
 * Scales every child particle system's emission by one shared percentage of the rate it had at
 * Awake. The caller must start FadeEmission as a coroutine to animate that percentage over time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FadeParticle : MonoBehaviour
{
	Dictionary<ParticleSystem, float> _particles = new Dictionary<ParticleSystem, float>();
	
	float _current = 1;
	
	void Awake()
	{
		foreach(ParticleSystem system in GetComponentsInChildren<ParticleSystem>())
		{
			_particles.Add(system, system.GetEmissionRate());
		}
	}
	
	public void SetEmission(float percent)
	{
		_current = percent;
		foreach(KeyValuePair<ParticleSystem, float> kvp in _particles)
		{
			ParticleSystem system = kvp.Key;
			float rate = kvp.Value*percent;
			system.SetEmissionRate(rate);
		}
	}
	
	public IEnumerator FadeEmission(float targetPercent, float time)
	{
		float t = 0;
		float start = _current;
		while(t < time)
		{
			// The clamped step makes t land exactly on time, so the loop ends. With time 0 the
			// loop is skipped and the lines below apply the target at once.
			t = Mathf.MoveTowards(t, time, Time.deltaTime);
			
			_current = Mathf.Lerp(start, targetPercent, t/time);
			SetEmission(_current);
			
			yield return null;
		}
		_current = targetPercent;
		SetEmission(_current);
	}
}
