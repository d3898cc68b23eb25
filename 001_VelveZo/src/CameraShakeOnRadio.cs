/*
 * Turns a rising radio fill into screen feedback: a darkening colour shift, camera shake and a
 * higher pitch on the feedback source, all through StaticScriptCommands. Once triggered,
 * isFinished stops further fill updates, and the scene gets a glitch, reset colour correction, no
 * shake and one explode clip.
 */
using UnityEngine;
using UnityEngine.Audio;

public class CameraShakeOnRadio : RadioTriggerable
{
    public AudioMixerGroup chan;
    public AudioSource lightAudioFeedBack;
    public AudioClip lampExplodeSFX;
    private bool isFinished = false;

    protected override void OnFillUpdated(float newFill)
    {
        if (newFill > 0 && !isFinished)
        {
            StaticScriptCommands.SetColorShift(newFill * -0.2f, newFill * -0.2f, newFill * -0.2f);
            // The square root makes shake grow fast at low fill: fill 0.25 gives 0.05, fill 1
            // gives 0.1.
            StaticScriptCommands.SetCameraShake(Mathf.Sqrt(newFill) * 0.1f);
            if (newFill > 0.9f)
            {
                // The integer Random.Range excludes 10, so only 8 and 9 invert, a one-in-five
                // chance per update above 0.9 fill.
                if(Random.Range(0,10) > 7)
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
                lightAudioFeedBack.pitch = 1f + newFill;
            }
        }
    }

    protected override void OnTriggered(TriggerState state)
    {
        isFinished = true;
        YieldHelper.StartCoroutine(StaticScriptCommands.QuickGlitch(0.1f, 0.3f));
        StaticScriptCommands.ResetColorCorrect();
        StaticScriptCommands.SetCameraShake(0f);
        if (chan && lampExplodeSFX)
        {
            YieldHelper.StartCoroutine(StaticScriptCommands.PlaySoundOnce(lampExplodeSFX, chan, 0.5f));
        }
        if (lightAudioFeedBack)
        {
            lightAudioFeedBack.Stop();
        }
    }
}
