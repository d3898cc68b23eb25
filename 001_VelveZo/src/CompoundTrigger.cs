using UnityEngine;

/// <summary>
/// Treats all child triggers as one zone, counting how many are currently entered.
/// </summary>
public class CompoundTrigger : Trigger
{
    private int _score = 0;

    private void Start()
    {
        var children = gameObject.GetComponentsInChildren<Trigger>();

        foreach(var child in children)
        {
            if(child != this)
            {
                // Subscribed in Start so every child Trigger already exists.
                child.onTriggered += OnChildTriggered;
            }
        }
    }

    private void OnChildTriggered(TriggerState state)
    {
        switch(state)
        {
            case TriggerState.Entered:
            {
                // Only the first child entry is forwarded; later ones just raise the count.
                if(_score == 0)
                {
                    TriggerUsed(state);
                }

                ++_score;
                break;
            }

            case TriggerState.Exited:
            {
                // Guards against an exit without a matching entry, which would drive the count
                // negative.
                if(_score > 0)
                {
                    if(_score == 1)
                    {
                        TriggerUsed(state);
                    }

                    --_score;
                }

                break;
            }

            case TriggerState.Stayed:
            {
                // Stays are forwarded only while some child is entered.
                if(_score > 0)
                {
                    TriggerUsed(state);
                }

                break;
            }
        }
    }
}
