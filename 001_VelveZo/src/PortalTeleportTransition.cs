/*
 * Eases a full-screen effect on the main camera through a series of numbered looks for a portal
 * transition. Awake caches the effect from Camera.main. SetStage switches the effect on and picks
 * a stage. Update then pulls noise amount, noise threshold, intensity and brightness offset toward
 * that stage's targets on every frame. Because _stage starts at 0, Update pulls toward stage 0's
 * targets before any SetStage call, even while the effect is disabled, and nothing here switches
 * the effect off again.
 */
using UnityEngine;

public class PortalTeleportTransition : MonoBehaviour
{

	FullScreenGhostEffect _effect;
    
	/// <summary>
	/// Selects the case in Update; any value outside 0 to 8 falls to the default targets, which
	/// equal stage 0's.
	/// </summary>
	int _stage;
    void Awake()
    {
        // Needs a main camera carrying a FullScreenGhostEffect when Awake runs; SetStage and
        // Update use this cached reference without checking it.
        _effect = Camera.main.GetComponent<FullScreenGhostEffect>();
    }

    public void SetStage (int stage)
	{
		// Values are not reset here, so a new stage eases on from wherever the previous stage left
		// the four properties.
		_effect.enabled = true;
		_stage = stage;
	}
    void Update()
    {
	    switch (_stage)
	    {
		    case 0:
		    {
			    // Lerp with deltaTime as t closes that fraction of the remaining gap each frame,
			    // an exponential approach: at 60 fps about 1.7% per frame, leaving roughly 37% of
			    // the starting gap after one second.
			    _effect.noiseAmount = Mathf.Lerp(_effect.noiseAmount, 0, Time.deltaTime);
			    _effect.noiseThreshold = Mathf.Lerp(_effect.noiseThreshold, 1, Time.deltaTime);
			    _effect.intensity = Mathf.Lerp(_effect.intensity, 1, Time.deltaTime);
			    _effect.brightnessOffset = Mathf.Lerp(_effect.brightnessOffset, 1, Time.deltaTime);
			    break;
		    }
		    case 1:
		    {
			    _effect.noiseAmount = Mathf.Lerp(_effect.noiseAmount, 0.001f, Time.deltaTime);
			    _effect.noiseThreshold = Mathf.Lerp(_effect.noiseThreshold, 0.1f, Time.deltaTime);
			    _effect.intensity = Mathf.Lerp(_effect.intensity, 1, Time.deltaTime);
			    _effect.brightnessOffset = Mathf.Lerp(_effect.brightnessOffset, 5, Time.deltaTime);
			    break;
		    }
		    case 2:
		    {
			    _effect.noiseAmount = Mathf.Lerp(_effect.noiseAmount, 0.01f, Time.deltaTime);
			    _effect.noiseThreshold = Mathf.Lerp(_effect.noiseThreshold, 0.75f, Time.deltaTime);
			    _effect.intensity = Mathf.Lerp(_effect.intensity, 1, Time.deltaTime);
			    _effect.brightnessOffset = Mathf.Lerp(_effect.brightnessOffset, 20, Time.deltaTime);
			    break;
		    }
		    case 3:
		    {
			    _effect.noiseAmount = Mathf.Lerp(_effect.noiseAmount, 0.01f, Time.deltaTime);
			    _effect.noiseThreshold = Mathf.Lerp(_effect.noiseThreshold, 0.5f, Time.deltaTime);
			    _effect.intensity = Mathf.Lerp(_effect.intensity, 1, Time.deltaTime);
			    _effect.brightnessOffset = Mathf.Lerp(_effect.brightnessOffset, 20, Time.deltaTime);
			    break;
		    }
		    case 4:
		    {
			    _effect.noiseAmount = Mathf.Lerp(_effect.noiseAmount, 0.01f, Time.deltaTime);
			    _effect.noiseThreshold = Mathf.Lerp(_effect.noiseThreshold, 0.5f, Time.deltaTime);
			    _effect.intensity = Mathf.Lerp(_effect.intensity, 1, Time.deltaTime);
			    _effect.brightnessOffset = Mathf.Lerp(_effect.brightnessOffset, 1, Time.deltaTime);
			    break;
		    }
		    case 5:
		    {
			    _effect.noiseAmount = Mathf.Lerp(_effect.noiseAmount, 0.02f, Time.deltaTime);
			    _effect.noiseThreshold = Mathf.Lerp(_effect.noiseThreshold, -1, Time.deltaTime);
			    _effect.intensity = Mathf.Lerp(_effect.intensity, 1, Time.deltaTime);
			    _effect.brightnessOffset = Mathf.Lerp(_effect.brightnessOffset, 400, Time.deltaTime);
			    break;
		    }
		    case 6:
		    {
			    _effect.noiseAmount = Mathf.Lerp(_effect.noiseAmount, 0.02f, Time.deltaTime);
			    _effect.noiseThreshold = Mathf.Lerp(_effect.noiseThreshold, -1, Time.deltaTime);
			    _effect.intensity = Mathf.Lerp(_effect.intensity, 1, Time.deltaTime);
			    // Scaling t by 5 speeds the approach about fivefold, roughly 8% of the gap per
			    // frame at 60 fps.
			    _effect.brightnessOffset = Mathf.Lerp(_effect.brightnessOffset, 4000, Time.deltaTime*5);
			    break;
		    }
		    case 7:
		    {
			    _effect.noiseAmount = Mathf.Lerp(_effect.noiseAmount, 0.02f, Time.deltaTime);
			    _effect.noiseThreshold = Mathf.Lerp(_effect.noiseThreshold, -1, Time.deltaTime);
			    _effect.intensity = Mathf.Lerp(_effect.intensity, 0, Time.deltaTime);
			    // With t at ten times deltaTime, a frame longer than 0.1 s makes t at least 1, so
			    // Lerp clamps it and the value lands exactly on its target.
			    _effect.brightnessOffset = Mathf.Lerp(_effect.brightnessOffset, -500, Time.deltaTime*10);
			    break;
		    }
		    case 8:
		    {
			    _effect.noiseAmount = Mathf.Lerp(_effect.noiseAmount, 0f, Time.deltaTime);
			    _effect.noiseThreshold = Mathf.Lerp(_effect.noiseThreshold, 1, Time.deltaTime);
			    _effect.intensity = Mathf.Lerp(_effect.intensity, 0, Time.deltaTime);
			    _effect.brightnessOffset = Mathf.Lerp(_effect.brightnessOffset, 0, Time.deltaTime*10);
			    break;
		    }
		    default:
		    {
			    _effect.noiseAmount = Mathf.Lerp(_effect.noiseAmount, 0, Time.deltaTime);
			    _effect.noiseThreshold = Mathf.Lerp(_effect.noiseThreshold, 1, Time.deltaTime);
			    _effect.intensity = Mathf.Lerp(_effect.intensity, 1, Time.deltaTime);
			    _effect.brightnessOffset = Mathf.Lerp(_effect.brightnessOffset, 1, Time.deltaTime);
			    break;
		    }
	    }
    }
}
