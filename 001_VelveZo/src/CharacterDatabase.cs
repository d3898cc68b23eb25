/*
 * A singleton database of character entries that can map a live Actor back to its entry's ID.
 */
using UnityEngine;

public class CharacterDatabase : SingletonDatabase<CharacterEntry>
{

    private static CharacterDatabase _main;
    public static CharacterDatabase main { get { return getMain(ref _main); } }

    /// <summary>
    /// Searches the entries one by one, comparing each runtime actor; returns an empty string for a
    /// null or unmatched actor.
    /// </summary>
    public string GetCharacterIDFromRuntimeActor(Actor actor)
    {
        if (actor == null)
            return "";

        foreach (CharacterEntry e in _entries)
        {
            if (e.runtimeActor == actor)
                return e.id;
        }

        return "";
    }
}
