namespace UnityEngine.SocialPlatforms
{
    /// <summary>
    /// An achievement counted in steps, e.g. 3 of 4, rather than only as a percent.
    /// </summary>
    public interface IAchievementProgress
    {
        int currentProgress { get; set; }
        int maxProgress { get; set; }
    }
}
