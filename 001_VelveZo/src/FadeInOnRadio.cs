/*
 * Makes sprites invisible at start and then uses the radio fill value directly as their alpha. The
 * children flag switches from this object's sprite to all sprites found under it.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class FadeInOnRadio : RadioTriggerable
{
    public bool children;

    // Use this for initialization
    void Start()
    {
        if (children)
        {
            // GetComponentsInChildren also returns this object's own renderer.
            foreach (SpriteRenderer renderer in GetComponentsInChildren<SpriteRenderer>())
            {
                renderer.SetAlpha(0);
            }
            return;
        }
        GetComponent<SpriteRenderer>().SetAlpha(0);
    }

    /// <summary>
    /// Alpha follows the fill, so a fill of 0.5 gives a half-transparent sprite.
    /// </summary>
    protected override void OnFillUpdated(float newFill)
    {
        if (children)
        {
            foreach (SpriteRenderer renderer in GetComponentsInChildren<SpriteRenderer>())
            {
                renderer.SetAlpha(newFill);
            }
            return;
        }
        GetComponent<SpriteRenderer>().SetAlpha(newFill);
    }

    /// <summary>
    /// The trigger itself has no effect; only the fill matters.
    /// </summary>
    protected override void OnTriggered(TriggerState state)
    {
        
    }
}
