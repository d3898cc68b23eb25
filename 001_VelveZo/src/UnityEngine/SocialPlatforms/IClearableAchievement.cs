namespace UnityEngine.SocialPlatforms
{
    /// <summary>
    /// An achievement that can be taken back on its platform.
    /// </summary>
    public interface IClearableAchievement
    {
        void Clear();
    }
}
