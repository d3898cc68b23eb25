/*
 * Base for database records: a name plus an ID that is assigned on first read when blank.
 */
using System;
using UnityEngine;

[Serializable]
public abstract class DatabaseEntry
{
    [SerializeField]
    private string _id;
	
    public string id
    {
        get
        {
            if (_id == null || _id == "")
                _id = ReassignID();

            return _id;
        }
    }

    public string name = "";

    /// <summary>
    /// The integer Random.Range excludes its upper bound, so IDs run from 100000000 to 999999998;
    /// the databases' Add rerolls clashes.
    /// </summary>
    public string ReassignID()
    {
        _id = UnityEngine.Random.Range(100000000, 999999999).ToString();
        return _id;
    }
}
