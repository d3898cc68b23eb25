/*
 * Each instance adds itself to a static list at Awake. TriggerAll raises Entered on each one still
 * alive and active in the hierarchy, then empties the list, so each fires at most once.
 */
using System.Collections.Generic;
using UnityEngine;

public class DelayedStartTrigger : Trigger
{
    private static List<DelayedStartTrigger> _allTriggers = new List<DelayedStartTrigger>();

    public static void TriggerAll()
    {
        foreach(var trg in _allTriggers)
        {
            if(trg != null)
            {
                if(trg.gameObject.activeInHierarchy)
                    trg.TriggerUsed(TriggerState.Entered);
            }
        }

        _allTriggers.Clear();
    }

    private void Awake()
    {
        _allTriggers.Add(this);
    }
}
