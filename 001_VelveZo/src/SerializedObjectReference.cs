/*
 * A singleton component holding a serialized list of id and UnityEngine.Object pairs, searched
 * linearly in both directions. A missing entry gives null from GetObject and -1 from GetObjectID,
 * and if ids or objects repeat, the first entry in the list wins. main resolves through getMain,
 * with _main passed by reference.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SerializedObjectReference : SingletonBehaviour
{
    [Serializable]
    private class SerializedObjectEntry
    {
        public int id;
        public UnityEngine.Object obj;

        public SerializedObjectEntry(int ID, UnityEngine.Object objct)
        {
            id = ID;
            obj = objct;
        }
    }

    [SerializeField] private List<SerializedObjectEntry> _objectRefs = new List<SerializedObjectEntry>();

    public static SerializedObjectReference _main;

    public static SerializedObjectReference main
    {
        get { return getMain<SerializedObjectReference>(ref _main); }
    }

    public UnityEngine.Object GetObject(int id)
    {
        foreach (SerializedObjectEntry entry in _objectRefs)
        {
            if (entry.id == id)
            {
                return entry.obj;
            }
        }
        return null;
    }

    public int GetObjectID(UnityEngine.Object objct)
    {
        foreach (SerializedObjectEntry entry in _objectRefs)
        {
            if (entry.obj == objct)
            {
                return entry.id;
            }
        }
        return -1;
    }
}
