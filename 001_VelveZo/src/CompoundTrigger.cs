/*
 * Merges the events of child Trigger components into one. It raises Entered on the first child
 * entry and Exited when the last entered child exits, and passes Stayed on while any child is
 * entered.
 */
using UnityEngine;

public class CompoundTrigger : Trigger
{
    /// <summary>
    /// Child Entered events not yet matched by an Exited. For example, two entries then one exit
    /// leaves 1 and raises nothing.
    /// </summary>
    private int _enteredCount = 0;

    private void Start()
    {
        // This also finds the Trigger on this object itself, hence the self check.
        var children = gameObject.GetComponentsInChildren<Trigger>();

        foreach(var child in children)
        {
            if(child != this)
            {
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
                if(_enteredCount == 0)
                {
                    TriggerUsed(state);
                }

                ++_enteredCount;
                break;
            }

            case TriggerState.Exited:
            {
                // An unmatched Exited is ignored, so the count never goes negative.
                if(_enteredCount > 0)
                {
                    if(_enteredCount == 1)
                    {
                        TriggerUsed(state);
                    }

                    --_enteredCount;
                }

                break;
            }

            case TriggerState.Stayed:
            {
                if(_enteredCount > 0)
                {
                    TriggerUsed(state);
                }

                break;
            }
        }
    }
}
