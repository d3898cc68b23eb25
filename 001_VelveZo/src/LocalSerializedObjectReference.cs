using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Maps integer ids to the objects one Script's graph refers to; it is serialized with the Script.
/// </summary>
[Serializable]
public class LocalSerializedObjectReference : IUnityObjectReference
{
    [Serializable]
    private class LocalObjectEntry
    {
        public int id;
        public UnityEngine.Object obj;

        public LocalObjectEntry(int ID, UnityEngine.Object objct)
        {
            id = ID;
            obj = objct;
        }
    }

    [SerializeField] private List<LocalObjectEntry> _objectRefs = new List<LocalObjectEntry>();

    public LocalSerializedObjectReference()
    {
    }

    /// <summary>
    /// An object already listed keeps its id; a new one gets the next free id. Null gives -1.
    /// </summary>
    public int AddObjectReference(UnityEngine.Object obj)
    {
        if (obj == null)
        {
            return -1;
        }

        int nextID = 0;
        foreach (LocalObjectEntry entry in _objectRefs)
        {
            if (entry.obj == obj)
            {
                return entry.id;
            }
            nextID = Mathf.Max(nextID, entry.id + 1);
        }

        _objectRefs.Add(new LocalObjectEntry(nextID, obj));
        return nextID;
    }

    /// <summary>
    /// Returns null for an unknown id, so callers can fall back to the scene's SerializedObjectReference.
    /// </summary>
    public UnityEngine.Object GetObjectReference(int id)
    {
        foreach (LocalObjectEntry entry in _objectRefs)
        {
            if (entry.id == id)
            {
                return entry.obj;
            }
        }
        return null;
    }
}
