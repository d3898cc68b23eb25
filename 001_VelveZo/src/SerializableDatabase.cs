/*
 * A serializable list of entries, usable as a field rather than an asset, with lookup by ID and
 * add and remove. Add rerolls an entry's ID until no stored entry shares it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public abstract class SerializableDatabase<T> : IDatabase<T> where T : DatabaseEntry
{
    [SerializeField]
    private List<T> _entries = new List<T>();

    public IList listRef { get { return _entries; } }

    public T GetEntry(string id)
    {
        return _entries.Find(e => e.id == id);
    }

    /// <summary>
    /// Before each reroll, the assert checks that fewer than 100 rerolls have come before it.
    /// </summary>
    public void Add(T entry)
    {
        NTDebug.Assert(_entries.Count <= 10000, "Entry list is too large! SingletonDatabase should have less than 10,000 items.");

        int attempts = 0;
        while (IDExists(entry.id))
        {
            NTDebug.Assert(attempts < 100, "ID Assignment took too long!");
            entry.ReassignID();
            attempts++;
        }

        _entries.Add(entry);
    }

    public void RemoveAt(int i)
    {
        _entries.RemoveAt(i);
    }

    /// <summary>
    /// Null or absent entries are ignored, so Remove(string) with an unknown ID does nothing.
    /// </summary>
    public void Remove(T entry)
    {
        if (entry != null && _entries.Contains(entry))
            _entries.Remove(entry);
    }

    public void Remove(string id)
    {
        Remove(GetEntry(id));
    }

    public bool IDExists(string id)
    {
        return _entries.Exists(e => e.id == id);
    }
}
