/*
 * Tracks colliders tagged "Player" inside this trigger volume. It raises Entered when the first
 * one arrives and Exited when the last one leaves or the component is disabled.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoxTrigger : Trigger
{
    public override Color handleColor { get { return new Color(0.25f, 0.8f, 0.25f, 0.75f); } }

    /// <summary>
    /// Player colliders now inside, with no duplicates, so its count tells first-in from last-out.
    /// </summary>
    private List<Collider> _currentCollides = new List<Collider>();

    private void OnTriggerEnter(Collider other)
    {
        if(other.CompareTag("Player"))
        {
            // Checked before adding, so Entered fires only when the set goes from empty to one.
            if(_currentCollides.Count == 0)
            {
                TriggerUsed(TriggerState.Entered);
            }

            if(!_currentCollides.Contains(other))
            {
                _currentCollides.Add(other);
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if(other.CompareTag("Player"))
        {
            if(_currentCollides.Count > 0)
            {
                // Exited fires only when the leaving collider is the last one tracked; an
                // untracked collider changes nothing.
                if((_currentCollides.Count == 1) && _currentCollides.Contains(other))
                {
                    TriggerUsed(TriggerState.Exited);
                }

                if(_currentCollides.Contains(other))
                {
                    _currentCollides.Remove(other);
                }
            }
        }
    }

    private void OnDisable()
    {
        // If any player is still inside, report Exited. Clearing lets a later enable start from
        // empty.
        if(_currentCollides.Count > 0)
        {
            TriggerUsed(TriggerState.Exited);
        }
        _currentCollides.Clear();
    }
}
