/*
 * A singleton asset storing a serialized list of entries. It offers lookup by ID, name or index,
 * name and ID listings, and add and remove. Subclasses read _entries directly, as
 * CharacterDatabase does.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class SingletonDatabase<T> : SingletonAsset, IDatabase<T> where T : DatabaseEntry
{
    [SerializeField]
    protected List<T> _entries = new List<T>();

    public IList listRef { get { return _entries; } }

    public T GetEntry(string id)
    {
        // Returns the first entry with that ID, or null when none matches.
        return _entries.Find(e => e.id == id);
    }

    public T GetEntryByName(string name)
    {
        // Names need not be unique; the first match wins, or null when none matches.
        return _entries.Find(e => e.name == name);
    }

    public T GetEntryAt(int index)
    {
        // The list indexer throws for an index outside 0..Count−1.
        return _entries[index];
    }

    public List<string> GetEntryNames()
    {
        List<string> result = new List<string>();
        foreach (T e in _entries)
        {
            result.Add(e.name);
        }

        return result;
    }

    /// <summary>
    /// Reading id gives an ID to any entry that lacks one, so this listing can change entries.
    /// </summary>
    public List<string> GetEntryIDs()
    {
        List<string> result = new List<string>();
        foreach (T e in _entries)
        {
            result.Add(e.id);
        }

        return result;
    }

    /// <summary>
    /// Rerolls the new entry's ID until no stored entry has it; after each reroll the assert checks
    /// that fewer than 1000 have been made.
    /// </summary>
    public void Add(T entry)
    {
        NTDebug.Assert(_entries.Count <= 10000, "Entry list is too large! SingletonDatabase should have less than 10,000 items.");

        int attempts = 0;
        while (IDExists(entry.id))
        {
            entry.ReassignID();
            attempts++;

            NTDebug.Assert(attempts < 1000, "ID Assignment took too long!");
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
