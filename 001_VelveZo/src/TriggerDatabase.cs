/*
 * Singleton store of TriggerEntry records. It registers itself with SaveUtility under
 * "TriggerDatabase" the first time main is read, and it saves each entry's used flag under that
 * entry's id.
 */
using UnityEngine;

public class TriggerDatabase : SingletonDatabase<TriggerEntry>, ISaveable
{
	private static TriggerDatabase _main;
	public static TriggerDatabase main
	{
		get
		{
			if (_main == null)
			{
				SingletonAsset.getMain(ref _main);
				SaveUtility.RegisterSaveable("TriggerDatabase", _main);
			}
			return _main;
		}
	}


	public string SaveStateToJSON()
    {
        DataHelper d = new DataHelper();
        foreach (TriggerEntry t in _entries)
        {
            d.SetValue(t.id, t.used);
        }
        return d.ToJSON();
    }

    public void LoadStateFromJSON(string json)
    {
        DataHelper d = new DataHelper(json);
        foreach (TriggerEntry t in _entries)
        {
            // An id missing from the saved data reads as false, so its entry is reset rather than
            // left as it was.
            if (d.GetValue(t.id, false))
            {
                t.SetUsed();
            }
            else
            {
                t.Reset();
            }
        }
    }

    public void ResetState()
    {
        foreach (TriggerEntry t in _entries)
        {
            if (t != null)
            {
                t.Reset();
            }
        }
    }
}
