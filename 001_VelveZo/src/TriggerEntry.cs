/*
 * Holds a used flag, false at first, that SetUsed sets and Reset clears.
 */
using UnityEngine;

public class TriggerEntry : DatabaseEntry
{
    bool _used = false;
    public bool used { get { return _used; } }

    public void SetUsed()
    {
        _used = true;
    }

    public void Reset()
    {
        _used = false;
    }
}
