using UnityEngine;

/// <summary>
/// Lazily created singleton saved under the key "AchievementRecords": counts the player's timed
/// choices, the ones left to run out, and the distance walked, across the whole playthrough.
/// </summary>
public class AchievementRecords : ISaveable
{
    private static AchievementRecords _main = null;

    public static AchievementRecords main
    {
        get
        {
            if (_main == null)
            {
                _main = new AchievementRecords();
                SaveUtility.RegisterSaveable("AchievementRecords", _main);
            }

            return _main;
        }
    }

    private int _choicesTaken = 0;
    private int _choicesSilent = 0;
    private float _distanceWalked = 0f;

    /// <summary>
    /// True once at least one timed choice ran out and none was ever taken.
    /// </summary>
    public bool allChoicesSilent
    {
        get { return _choicesSilent > 0 && _choicesTaken == 0; }
    }

    /// <summary>
    /// True once at least one timed choice was taken and none ever ran out.
    /// </summary>
    public bool allChoicesTaken
    {
        get { return _choicesTaken > 0 && _choicesSilent == 0; }
    }

    public void OnTookChoice()
    {
        _choicesTaken++;
    }

    public void OnDidNoChoice()
    {
        _choicesSilent++;
    }

    public void AddDistance(float distance)
    {
        _distanceWalked += distance;
    }

    #region ISaveable Implementation

    public string SaveStateToJSON()
    {
        DataHelper records = new DataHelper();

        records.SetValue<int>("choicesTaken", _choicesTaken);
        records.SetValue<int>("choicesSilent", _choicesSilent);
        records.SetValue<float>("distanceWalked", _distanceWalked);

        return records.ToJSON();
    }

    public void LoadStateFromJSON(string json)
    {
        DataHelper records = new DataHelper(json);

        _choicesTaken = records.GetValue<int>("choicesTaken", 0);
        _choicesSilent = records.GetValue<int>("choicesSilent", 0);
        _distanceWalked = records.GetValue<float>("distanceWalked", 0f);
    }

    public void ResetState()
    {
        _choicesTaken = 0;
        _choicesSilent = 0;
        _distanceWalked = 0f;
    }

    #endregion
}
