/*
 * Feeds the radio fill into the animator's FillVal parameter until the trigger sets isFinished.
 */
using UnityEngine;
using UnityEngine.Audio;

public class MilitaryLocks : RadioTriggerable
{    
    private bool isFinished = false;

    public Animator myAnimator;

    protected override void OnFillUpdated(float newFill)
    {
        if (newFill > 0.0f&& !isFinished)
        {           
            myAnimator.SetFloat("FillVal", newFill);
        }
        // A fill just under full, such as 0.995, is reported again as exactly 1 through
        // FillUpdate, rounding a near-complete fill up.
        if (newFill > 0.99f && newFill < 1)
        {
            FillUpdate(1f);
        }
    }

    protected override void OnTriggered(TriggerState state)
    {
        isFinished = true;          
    }
}
