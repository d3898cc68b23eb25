/*
 * Extension methods that read or change emission and particle-count settings on a ParticleSystem;
 * a null system makes the setters do nothing and the getter return 0.
 */
using UnityEngine;

public static class ParticleSystemExtension
{
	public static void EnableEmission(this ParticleSystem particleSystem, bool enabled)
	{
		if (particleSystem != null)
		{
			// The module is a struct view onto the system, so setting enabled on this local still
			// changes the particle system.
			ParticleSystem.EmissionModule emission = particleSystem.emission;
			emission.enabled = enabled;
		}
	}

	public static float GetEmissionRate(this ParticleSystem particleSystem)
	{
		if (particleSystem == null)
		{
			return 0f;
		}
		// constantMax is the constant for a single-constant rate and the upper bound for a
		// two-constant rate.
		return particleSystem.emission.rateOverTime.constantMax;
	}

	public static void SetEmissionRate(this ParticleSystem particleSystem, float emissionRate)
	{
		if (particleSystem != null)
		{
			ParticleSystem.EmissionModule emission = particleSystem.emission;
			ParticleSystem.MinMaxCurve rateOverTime = emission.rateOverTime;
			// The curve is a struct copy, so it must be assigned back to rateOverTime for the new
			// rate to apply.
			rateOverTime.constant = emissionRate;
			emission.rateOverTime = rateOverTime;
		}
	}

	public static void SetMaxParticles(this ParticleSystem particleSystem, int maxParticles)
	{
		if (particleSystem != null)
		{
			ParticleSystem.MainModule main = particleSystem.main;
			main.maxParticles = maxParticles;
		}
	}
}
