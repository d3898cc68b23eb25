// Stand-in for Unity's Social API (UnityEngine.SocialPlatforms, .Impl, .GameCenter): the default platform is a local one kept in memory, as Unity's Local.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;

namespace UnityEngine.SocialPlatforms
{
    public enum UserState { Online = 0, OnlineAndAway = 1, OnlineAndBusy = 2, Offline = 3, Playing = 4 }
    public enum UserScope { Global = 0, FriendsOnly = 1 }
    public enum TimeScope { Today = 0, Week = 1, AllTime = 2 }

    public struct Range
    {
        public int from;
        public int count;
        public Range(int fromValue, int valueCount) { from = fromValue; count = valueCount; }
    }

    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
        bool isFriend { get; }
        UserState state { get; }
        Texture2D image { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        void Authenticate(Action<bool, string> callback);
        void LoadFriends(Action<bool> callback);
        IUserProfile[] friends { get; }
        bool authenticated { get; }
        bool underage { get; }
    }

    public interface IAchievement
    {
        void ReportProgress(Action<bool> callback);
        string id { get; set; }
        double percentCompleted { get; set; }
        bool completed { get; }
        bool hidden { get; }
        DateTime lastReportedDate { get; }
    }

    public interface IAchievementDescription
    {
        string id { get; set; }
        string title { get; }
        Texture2D image { get; }
        string achievedDescription { get; }
        string unachievedDescription { get; }
        bool hidden { get; }
        int points { get; }
    }

    public interface IScore
    {
        void ReportScore(Action<bool> callback);
        string leaderboardID { get; set; }
        long value { get; set; }
        DateTime date { get; }
        string formattedValue { get; }
        string userID { get; }
        int rank { get; }
    }

    public interface ILeaderboard
    {
        void SetUserFilter(string[] userIDs);
        void LoadScores(Action<bool> callback);
        bool loading { get; }
        string id { get; set; }
        UserScope userScope { get; set; }
        Range range { get; set; }
        TimeScope timeScope { get; set; }
        IScore localUserScore { get; }
        uint maxRange { get; }
        IScore[] scores { get; }
        string title { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback);
        void LoadAchievements(Action<IAchievement[]> callback);
        IAchievement CreateAchievement();
        void ReportScore(long score, string board, Action<bool> callback);
        void LoadScores(string leaderboardID, Action<IScore[]> callback);
        ILeaderboard CreateLeaderboard();
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
        void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback);
        void Authenticate(ILocalUser user, Action<bool> callback);
        void Authenticate(ILocalUser user, Action<bool, string> callback);
        void LoadFriends(ILocalUser user, Action<bool> callback);
        void LoadScores(ILeaderboard board, Action<bool> callback);
        bool GetLoading(ILeaderboard board);
    }

    // Unity's default platform outside the consoles and Apple devices: everything kept in memory.
    public class Local : ISocialPlatform
    {
        static LocalUser m_LocalUser;
        readonly List<UserProfile> m_Friends = new List<UserProfile>();
        readonly List<UserProfile> m_Users = new List<UserProfile>();
        readonly List<AchievementDescription> m_AchievementDescriptions = new List<AchievementDescription>();
        readonly List<Achievement> m_Achievements = new List<Achievement>();
        readonly List<Leaderboard> m_Leaderboards = new List<Leaderboard>();

        public ILocalUser localUser => m_LocalUser ??= new LocalUser();

        public virtual void Authenticate(ILocalUser user, Action<bool> callback)
        {
            var u = (LocalUser)user;
            PopulateStaticData();
            u.SetAuthenticated(true);
            u.SetUnderage(false);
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

        public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
        {
            var r = new List<UserProfile>();
            if (VerifyUser() && userIDs != null)
                foreach (var id in userIDs) foreach (var u in m_Users) if (u.id == id) r.Add(u);
            callback?.Invoke(r.ToArray());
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

        public void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback)
        {
            if (!VerifyUser()) { callback?.Invoke(new IAchievementDescription[0]); return; }
            callback?.Invoke(m_AchievementDescriptions.ToArray());
        }

        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            if (!VerifyUser()) { callback?.Invoke(new IAchievement[0]); return; }
            callback?.Invoke(m_Achievements.ToArray());
        }

        public IAchievement CreateAchievement() => new Achievement();

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!VerifyUser()) { callback?.Invoke(false); return; }
            foreach (var lb in m_Leaderboards)
            {
                if (lb.id != board) continue;
                var scores = new List<IScore>(lb.scores) { new Score(board, score, localUser.id, DateTime.Now, score + " points", 0) };
                lb.SetScores(scores.ToArray());
                callback?.Invoke(true);
                return;
            }
            Debug.LogError("Leaderboard not found");
            callback?.Invoke(false);
        }

        public void LoadScores(string leaderboardID, Action<IScore[]> callback)
        {
            if (!VerifyUser()) { callback?.Invoke(new IScore[0]); return; }
            foreach (var lb in m_Leaderboards) if (lb.id == leaderboardID) { callback?.Invoke(lb.scores); return; }
            Debug.LogError("Leaderboard not found");
            callback?.Invoke(new IScore[0]);
        }

        public void LoadScores(ILeaderboard board, Action<bool> callback)
        {
            if (!VerifyUser()) { callback?.Invoke(false); return; }
            var target = (Leaderboard)board;
            foreach (var lb in m_Leaderboards)
                if (lb.id == target.id) { target.SetTitle(lb.title); target.SetScores(lb.scores); target.SetMaxRange((uint)lb.scores.Length); }
            target.SetLocalUserScore(null);
            callback?.Invoke(true);
        }

        public ILeaderboard CreateLeaderboard() => new Leaderboard();
        public bool GetLoading(ILeaderboard board) => false;
        public void ShowAchievementsUI() => Debug.Log("ShowAchievementsUI not implemented");
        public void ShowLeaderboardUI() => Debug.Log("ShowLeaderboardUI not implemented");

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
            m_Users.AddRange(m_Friends);
            m_Users.Add(new UserProfile("Sam", "1004", false, UserState.Offline, null));
            m_Users.Add(new UserProfile("Max", "1005", false, UserState.Offline, null));
            m_Leaderboards.Add(new Leaderboard { id = "Leaderboard01" });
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
        public UserProfile(string name, string id, bool friend) : this(name, id, friend, UserState.Offline, null) { }
        public UserProfile(string name, string id, bool friend, UserState state, Texture2D image)
        {
            m_UserName = name; m_ID = id; m_IsFriend = friend; m_State = state; m_Image = image;
        }

        public override string ToString() => id + " - " + userName + " - " + isFriend + " - " + state;
        public void SetUserName(string name) => m_UserName = name;
        public void SetUserID(string id) => m_ID = id;
        public void SetImage(Texture2D image) => m_Image = image;
        public void SetState(UserState state) => m_State = state;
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
        bool m_Underage;

        public void Authenticate(Action<bool> callback) => Social.Active.Authenticate(this, callback);
        public void Authenticate(Action<bool, string> callback) => Social.Active.Authenticate(this, callback);
        public void LoadFriends(Action<bool> callback) => Social.Active.LoadFriends(this, callback);
        public void SetFriends(IUserProfile[] friends) => m_Friends = friends ?? new IUserProfile[0];
        public void SetAuthenticated(bool value) => m_Authenticated = value;
        public void SetUnderage(bool value) => m_Underage = value;
        public IUserProfile[] friends => m_Friends;
        public bool authenticated => m_Authenticated;
        public bool underage => m_Underage;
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

    public class AchievementDescription : IAchievementDescription
    {
        Texture2D m_Image;
        string m_Title, m_AchievedDescription, m_UnachievedDescription;
        bool m_Hidden;
        int m_Points;

        public AchievementDescription(string id, string title, Texture2D image, string achievedDescription, string unachievedDescription, bool hidden, int points)
        {
            this.id = id; m_Title = title; m_Image = image; m_AchievedDescription = achievedDescription;
            m_UnachievedDescription = unachievedDescription; m_Hidden = hidden; m_Points = points;
        }

        public void SetImage(Texture2D image) => m_Image = image;
        public string id { get; set; }
        public string title => m_Title;
        public Texture2D image => m_Image;
        public string achievedDescription => m_AchievedDescription;
        public string unachievedDescription => m_UnachievedDescription;
        public bool hidden => m_Hidden;
        public int points => m_Points;
    }

    public class Score : IScore
    {
        DateTime m_Date;
        string m_FormattedValue, m_UserID;
        int m_Rank;

        public Score() : this("unkown", -1L) { }
        public Score(string leaderboardID, long value) : this(leaderboardID, value, "0", DateTime.Now, "", -1) { }
        public Score(string leaderboardID, long value, string userID, DateTime date, string formattedValue, int rank)
        {
            this.leaderboardID = leaderboardID; this.value = value; m_UserID = userID; m_Date = date; m_FormattedValue = formattedValue; m_Rank = rank;
        }

        public void ReportScore(Action<bool> callback) => Social.Active.ReportScore(value, leaderboardID, callback);
        public void SetUserID(string userID) => m_UserID = userID;
        public string leaderboardID { get; set; }
        public long value { get; set; }
        public DateTime date => m_Date;
        public string formattedValue => m_FormattedValue;
        public string userID => m_UserID;
        public int rank => m_Rank;
    }

    public class Leaderboard : ILeaderboard
    {
        IScore m_LocalUserScore;
        uint m_MaxRange;
        IScore[] m_Scores = new IScore[0];
        string m_Title = "";
        string[] m_UserIDs = new string[0];

        public Leaderboard()
        {
            id = "Invalid"; range = new Range(1, 10); userScope = UserScope.Global; timeScope = TimeScope.AllTime;
        }

        public void SetUserFilter(string[] userIDs) => m_UserIDs = userIDs;
        public void LoadScores(Action<bool> callback) => Social.Active.LoadScores(this, callback);
        public void SetLocalUserScore(IScore score) => m_LocalUserScore = score;
        public void SetMaxRange(uint maxRange) => m_MaxRange = maxRange;
        public void SetScores(IScore[] scores) => m_Scores = scores ?? new IScore[0];
        public void SetTitle(string title) => m_Title = title;
        public bool loading => Social.Active.GetLoading(this);
        public string id { get; set; }
        public UserScope userScope { get; set; }
        public Range range { get; set; }
        public TimeScope timeScope { get; set; }
        public IScore localUserScore => m_LocalUserScore;
        public uint maxRange => m_MaxRange;
        public IScore[] scores => m_Scores;
        public string title => m_Title;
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
        public static void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) => Active.LoadUsers(userIDs, callback);
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => Active.ReportProgress(achievementID, progress, callback);
        public static void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback) => Active.LoadAchievementDescriptions(callback);
        public static void LoadAchievements(Action<IAchievement[]> callback) => Active.LoadAchievements(callback);
        public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
        public static void LoadScores(string leaderboardID, Action<IScore[]> callback) => Active.LoadScores(leaderboardID, callback);
        public static ILeaderboard CreateLeaderboard() => Active.CreateLeaderboard();
        public static IAchievement CreateAchievement() => Active.CreateAchievement();
        public static void ShowAchievementsUI() => Active.ShowAchievementsUI();
        public static void ShowLeaderboardUI() => Active.ShowLeaderboardUI();
    }
}
