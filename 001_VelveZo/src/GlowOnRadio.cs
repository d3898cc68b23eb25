/*
 * Lerps a glowing object's intensity and _VisibleOffset between start and end values as the radio
 * fill changes, and plays an optional particle burst when triggered.
 */
using UnityEngine;

public class GlowOnRadio : RadioTriggerable
{
    public GlowingObject glow;

    public ParticleSystem particle;
    public float startIntensity = 1;
    public float endIntensity = 4;

    public float startCutoff = 0.2f;
    public float endCutoff;


    private void Start()
    {
        this.glow.intensity = this.startIntensity;
    }

    /// <summary>
    /// -1 is below any clamped fill, so the first update while enabled goes through; after that, a
    /// repeated identical fill is skipped.
    /// </summary>
    private float _oldFill = -1;

    protected override void OnFillUpdated(float newFill)
    {      
        if (!this.enabled || _oldFill == newFill)
            return;

        this.glow.intensity = Mathf.Lerp(this.startIntensity, this.endIntensity, newFill);

        this.glow.SetProperty("_VisibleOffset", Mathf.Lerp(this.startCutoff, endCutoff, newFill));

        _oldFill = newFill;
    }

    protected override void OnTriggered(TriggerState state)
    {
        if (particle != null)
        {
            particle.Play();
        }  
    }
}
