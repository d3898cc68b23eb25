/*
 * All static methods work on one instance, made in the static constructor and registered with
 * SaveUtility under "Party". Save and load calls through the ISaveable methods therefore change
 * the same list the static methods read. AddToParty ignores null, empty and already present IDs.
 */
using System.Collections.Generic;

/// <summary>
/// The characters travelling with the player, by character ID in joining order; saved with the
/// profile.
/// </summary>
public class Party : ISaveable
{
    private List<string> _members = new List<string>();

    private static Party _main = null;
    static Party()
    {
        _main = new Party();

        SaveUtility.RegisterSaveable("Party", _main);
    }

    public string SaveStateToJSON()
    {
        DataHelper savableData = new DataHelper();
        savableData.SetList<string>("members", _members);
        return savableData.ToJSON();
    }

    public void LoadStateFromJSON(string json)
    {
        DataHelper savableData = new DataHelper(json);
        // Swaps in a new list, so a list taken earlier from GetPartyMembers stops tracking the
        // party.
        _members = savableData.GetList<string>("members");
    }

    public void ResetState()
    {
        _members.Clear();
    }

    public static bool IsInParty(string characterID)
    {
        return _main._members.Contains(characterID);
    }

    public static void AddToParty(string characterID)
    {
        if (!string.IsNullOrEmpty(characterID) && !_main._members.Contains(characterID))
            _main._members.Add(characterID);
    }

    public static void RemoveFromParty(string characterID)
    {
        _main._members.Remove(characterID);
    }

    public static void ClearParty()
    {
        _main._members.Clear();
    }

    public static List<string> GetPartyMembers()
    {
        // Returns the live list itself, so a caller's edits change the party.
        return _main._members;
    }
}
