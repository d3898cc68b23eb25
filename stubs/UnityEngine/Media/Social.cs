// Stand-in for Unity's Social API (UnityEngine.SocialPlatforms, .Impl, .GameCenter): the default platform is a local one kept in memory, as Unity's Local.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;

namespace UnityEngine.SocialPlatforms
{
    public enum UserState { Online = 0, OnlineAndAway = 1, OnlineAndBusy = 2, Offline = 3, Playing = 4 }

    /// <summary>
    /// Unity's IUserProfile also declares isFriend and state. This stub's interface leaves them to
    /// the UserProfile class only.
    /// </summary>
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
        Texture2D image { get; }
    }

    /// <summary>
    /// Unlike Unity's ILocalUser, this stub declares no underage property.
    /// </summary>
    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        void Authenticate(Action<bool, string> callback);
        void LoadFriends(Action<bool> callback);
        IUserProfile[] friends { get; }
        bool authenticated { get; }
    }

    /// <summary>
    /// Unity's IAchievement also declares hidden and lastReportedDate. Here they exist only on the
    /// Achievement class.
    /// </summary>
    public interface IAchievement
    {
        void ReportProgress(Action<bool> callback);
        string id { get; set; }
        double percentCompleted { get; set; }
        bool completed { get; }
    }

    public interface IAchievementDescription
    {
        string id { get; set; }
        Texture2D image { get; }
    }

    /// <summary>
    /// IScore and ILeaderboard are empty or near-empty here, while Unity's carry leaderboard ids,
    /// values, ranks, scores and loading state.
    /// </summary>
    public interface IScore { }

    public interface ILeaderboard
    {
        string id { get; set; }
    }

    /// <summary>
    /// Unity's ISocialPlatform also has LoadUsers, LoadAchievementDescriptions, ReportScore,
    /// LoadScores, CreateLeaderboard, ShowLeaderboardUI and GetLoading. This stub's platform has
    /// none of them, and Social forwards none of them either.
    /// </summary>
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void LoadAchievements(Action<IAchievement[]> callback);
        IAchievement CreateAchievement();
        void ShowAchievementsUI();
        void Authenticate(ILocalUser user, Action<bool> callback);
        void Authenticate(ILocalUser user, Action<bool, string> callback);
        void LoadFriends(ILocalUser user, Action<bool> callback);
    }

    // Unity's default platform outside the consoles and Apple devices: everything kept in memory.
    public class Local : ISocialPlatform
    {
        static LocalUser m_LocalUser;
        readonly List<UserProfile> m_Friends = new List<UserProfile>();
        readonly List<Achievement> m_Achievements = new List<Achievement>();

        public ILocalUser localUser => m_LocalUser ??= new LocalUser();

        public virtual void Authenticate(ILocalUser user, Action<bool> callback)
        {
            var u = (LocalUser)user;
            PopulateStaticData();
            u.SetAuthenticated(true);
            u.SetUserID("1000");
            u.SetUserName("Lerpz");
            u.SetFriends(m_Friends.ToArray());
            callback?.Invoke(true);
        }

        public virtual void Authenticate(ILocalUser user, Action<bool, string> callback) => Authenticate(user, ok => callback?.Invoke(ok, null));

        public void LoadFriends(ILocalUser user, Action<bool> callback)
        {
            if (!VerifyUser()) { callback?.Invoke(false); return; }
            ((LocalUser)user).SetFriends(m_Friends.ToArray());
            callback?.Invoke(true);
        }

        // Reports go to the achievement with that id, made on first report.
        public void ReportProgress(string id, double progress, Action<bool> callback)
        {
            if (!VerifyUser()) { callback?.Invoke(false); return; }
            foreach (var a in m_Achievements)
            {
                if (a.id != id) continue;
                if (a.percentCompleted <= progress)
                {
                    if (progress >= 100.0) a.SetCompleted(true);
                    a.SetHidden(false);
                    a.SetLastReportedDate(DateTime.Now);
                    a.percentCompleted = progress;
                }
                callback?.Invoke(true);
                return;
            }
            m_Achievements.Add(new Achievement(id, progress, progress >= 100.0, false, DateTime.Now));
            callback?.Invoke(true);
        }

        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            if (!VerifyUser()) { callback?.Invoke(new IAchievement[0]); return; }
            callback?.Invoke(m_Achievements.ToArray());
        }

        public IAchievement CreateAchievement() => new Achievement();

        public void ShowAchievementsUI() => Debug.Log("ShowAchievementsUI not implemented");

        bool VerifyUser()
        {
            if (localUser.authenticated) return true;
            Debug.LogError("Must authenticate first");
            return false;
        }

        void PopulateStaticData()
        {
            if (m_Friends.Count > 0) return;
            m_Friends.Add(new UserProfile("Fred", "1001", true, UserState.Online, null));
            m_Friends.Add(new UserProfile("Julia", "1002", true, UserState.Online, null));
            m_Friends.Add(new UserProfile("Jeff", "1003", true, UserState.Online, null));
        }
    }
}

namespace UnityEngine.SocialPlatforms.Impl
{
    public class UserProfile : IUserProfile
    {
        protected string m_UserName = "Uninitialized";
        protected string m_ID = "0";
        protected bool m_IsFriend;
        protected UserState m_State = UserState.Offline;
        protected Texture2D m_Image;

        public UserProfile() { }
        public UserProfile(string name, string id, bool friend, UserState state, Texture2D image)
        {
            m_UserName = name; m_ID = id; m_IsFriend = friend; m_State = state; m_Image = image;
        }

        public override string ToString() => id + " - " + userName + " - " + isFriend + " - " + state;
        public void SetUserName(string name) => m_UserName = name;
        public void SetUserID(string id) => m_ID = id;
        public string userName => m_UserName;
        public string id => m_ID;
        public bool isFriend => m_IsFriend;
        public UserState state => m_State;
        public Texture2D image => m_Image;
    }

    public class LocalUser : UserProfile, ILocalUser
    {
        IUserProfile[] m_Friends = new IUserProfile[0];
        bool m_Authenticated;

        public void Authenticate(Action<bool> callback) => Social.Active.Authenticate(this, callback);
        public void Authenticate(Action<bool, string> callback) => Social.Active.Authenticate(this, callback);
        public void LoadFriends(Action<bool> callback) => Social.Active.LoadFriends(this, callback);
        public void SetFriends(IUserProfile[] friends) => m_Friends = friends ?? new IUserProfile[0];
        public void SetAuthenticated(bool value) => m_Authenticated = value;
        public IUserProfile[] friends => m_Friends;
        public bool authenticated => m_Authenticated;
    }

    public class Achievement : IAchievement
    {
        bool m_Completed, m_Hidden;
        DateTime m_LastReportedDate;

        public Achievement(string id, double percentCompleted, bool completed, bool hidden, DateTime lastReportedDate)
        {
            this.id = id; this.percentCompleted = percentCompleted;
            m_Completed = completed; m_Hidden = hidden; m_LastReportedDate = lastReportedDate;
        }
        public Achievement(string id, double percent) { this.id = id; percentCompleted = percent; m_LastReportedDate = DateTime.MinValue; }
        public Achievement() : this("unknown", 0.0) { }

        public override string ToString() => id + " - " + percentCompleted + " - " + completed + " - " + hidden + " - " + lastReportedDate;
        public void ReportProgress(Action<bool> callback) => Social.Active.ReportProgress(id, percentCompleted, callback);
        public void SetCompleted(bool value) => m_Completed = value;
        public void SetHidden(bool value) => m_Hidden = value;
        public void SetLastReportedDate(DateTime date) => m_LastReportedDate = date;
        public string id { get; set; }
        public double percentCompleted { get; set; }
        public bool completed => m_Completed;
        public bool hidden => m_Hidden;
        public DateTime lastReportedDate => m_LastReportedDate;
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    // The game only names this namespace (in usings); Game Center itself is not here.
    public class GameCenterPlatform : Local { }
}

namespace UnityEngine
{
    public static class Social
    {
        static ISocialPlatform _active;

        public static ISocialPlatform Active
        {
            get => _active ??= new Local();
            set => _active = value;
        }

        public static ILocalUser localUser => Active.localUser;
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => Active.ReportProgress(achievementID, progress, callback);
        public static void LoadAchievements(Action<IAchievement[]> callback) => Active.LoadAchievements(callback);
        public static IAchievement CreateAchievement() => Active.CreateAchievement();
        public static void ShowAchievementsUI() => Active.ShowAchievementsUI();
    }
}
