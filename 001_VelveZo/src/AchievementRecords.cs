/// <summary>
/// Counts the timed choices taken and those left to run out, for the all-taken and all-silent
/// achievements.
/// </summary>
public class AchievementRecords
{
    private static AchievementRecords _main = null;

    public static AchievementRecords main
    {
        get { return _main ?? (_main = new AchievementRecords()); }
    }

    private int _choicesTaken = 0;
    private int _choicesSilent = 0;

    public bool allChoicesSilent
    {
        get { return _choicesSilent > 0 && _choicesTaken == 0; }
    }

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
    }
}
