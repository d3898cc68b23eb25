/*
 * Ramps a lamp with the radio fill. The light card's intensity and _VisibleOffset and the optional
 * point light's range are lerped between off and on values, while the screen darkens, the camera
 * shakes and the feedback pitch rises. Triggering marks the lamp finished so later fills are
 * ignored, plays the particles, zeroes card, glow and point-light intensity, glitches, resets
 * colour and shake, and plays the explode clip.
 */
using UnityEngine;
using UnityEngine.Audio;

public class FlickeringGhostLamp : RadioTriggerable
{
    public GlowingObject glow;

    public GlowingObject lightCard;
    public Light pointLight;

    public ParticleSystem particle;
    

    public float offIntensity = 1f;
    public float onIntensity = 4f;

    public float offRange = 0.55f;
    public float onRange;

    public float offLightRange = 14f;
    public float onLightRange = 30f;

    public AudioMixerGroup chan;
    public AudioSource lightAudioFeedBack;
    public AudioClip lampExplodeSFX;
    private bool isFinished = false;

    protected override void OnFillUpdated(float newFill)
    {
        if (newFill > 0 && !isFinished)
        {
            // Mathf.Lerp clamps the fill to 0..1; with the defaults a fill of 0.5 gives intensity
            // 2.5.
            lightCard.intensity = Mathf.Lerp(this.offIntensity, this.onIntensity, newFill);

            lightCard.SetProperty("_VisibleOffset", Mathf.Lerp(this.offRange, this.onRange, newFill));

            if (pointLight)
            {
                // With the defaults a fill of 0.5 gives a range of 22, halfway from 14 to 30.
                pointLight.range = Mathf.Lerp(this.offLightRange, this.onLightRange, newFill);
            }

            StaticScriptCommands.SetColorShift(newFill * -0.2f, newFill * -0.2f, newFill * -0.2f);
            StaticScriptCommands.SetCameraShake(Mathf.Sqrt(newFill) * 0.1f);
            if(newFill > 0.9f)
            {
                // Only 8 and 9 of 0..9 invert, about one update in five above 0.9 fill; the else
                // branch reapplies the normal shift.
                if (Random.Range(0, 10) > 7)
                {
                    StaticScriptCommands.InvertColorShift();
                }
                else
                {
                    StaticScriptCommands.SetColorShift(newFill * -0.2f, newFill * -0.2f, newFill * -0.2f);
                }
            }
            if (lightAudioFeedBack)
            {
                // Pitch runs from 1 at an empty fill to 2 at a full one.
                lightAudioFeedBack.pitch = 1f + newFill;
            }

        }


    }

    protected override void OnTriggered(TriggerState state)
    {
        isFinished = true;
        particle.Play();
        lightCard.intensity = 0f;
        glow.intensity = 0f;
        YieldHelper.StartCoroutine(StaticScriptCommands.QuickGlitch(0.1f, 0.3f));
        StaticScriptCommands.ResetColorCorrect();
        if (pointLight)
        {
            pointLight.intensity = 0f;
        }
        StaticScriptCommands.SetCameraShake(0f);
        if(chan && lampExplodeSFX)
        {
            Debug.Log("Doing This");
            YieldHelper.StartCoroutine(StaticScriptCommands.PlaySoundOnce(lampExplodeSFX, chan, 0.5f));
        }
        if (lightAudioFeedBack)
        {
            lightAudioFeedBack.Stop();
        }
    }
}
