/*
 * Uses the radio fill as the blend weight of the lightCard animator's layer 1, so a fill of 0.5
 * shows that layer at half weight; triggering changes nothing.
 */
using UnityEngine;
using UnityEngine.Audio;

public class BombShelterTapeLight : RadioTriggerable
{
    public Animator lightCard;

    public AudioMixerGroup chan;
    public AudioSource lightAudioFeedBack;
    public AudioClip lampExplodeSFX;
    private bool isFinished = false;

    protected override void OnFillUpdated(float newFill)
    {        
        if (newFill > 0 && !isFinished)
        {
   
            lightCard.SetLayerWeight(1, newFill);
        }
    }

    protected override void OnTriggered(TriggerState state)
    {
    }
}
