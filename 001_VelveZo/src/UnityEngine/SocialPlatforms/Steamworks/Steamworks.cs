/*
 * Implements Unity's ISocialPlatform on the Steamworks.NET API for the local user, friends and
 * achievements. The leaderboard, score, user-loading and UI methods have empty bodies and never
 * invoke their callbacks. The local user exists only once SteamManager reports Steam as
 * initialized, and is created once and then cached. Achievement and stat writes are followed by
 * SteamUserStats.StoreStats so they are committed. ReportProgress and ClearAchievement get their
 * achievement from Social.CreateAchievement, which Unity forwards to Social.Active, so they expect
 * this class to be the active platform.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;
using System.Collections.Generic;
using Steamworks;

namespace UnityEngine.SocialPlatforms.Steamworks
{
    public class Steamworks : ISocialPlatform
    {

        const uint STEAMWORKS_APP_ID = 0;
        #region ISocialPlatform implementation

        /// <summary>
        /// Once created, the cached local user is reused, so friends loaded into it survive later
        /// reads of localUser.
        /// </summary>
        SteamworksLocalUser _user = null;
        public ILocalUser localUser
        {
            get
            {
                // Returns null until Steam is initialized, so callers must check the result before
                // authenticating or loading friends.
                if (global::SteamManager.Initialized)
                {
                    if (_user == null)
                        _user = new SteamworksLocalUser();

                    return _user;
                }
                else
                    return null;
            }
        }


        public Steamworks()
        {
            if (global::SteamManager.Initialized)
            {
                UnityEngine.Debug.LogError("Steam initialized.");
            }
            else
            {
                UnityEngine.Debug.LogError("STEAM WAS NOT INITIALIZED WHAT DO WE DO");
            }
        }

        public void Authenticate(ILocalUser user, System.Action<bool> callback) {
            user.Authenticate(callback);
        }

        public void Authenticate(ILocalUser user, System.Action<bool, string> callback) {
            user.Authenticate(callback);
        }

        public bool GetLoading(ILeaderboard board)
        {
            return false;
        }
        public IAchievement CreateAchievement() {
            return new SteamworksAchievement();
        }
        public ILeaderboard CreateLeaderboard ()
        {
            return null;
        }
        public void LoadAchievementDescriptions(System.Action<IAchievementDescription[]> callback) {}

        public void LoadAchievements(System.Action<IAchievement[]> callback) {

            List<IAchievement> achievements = new List<IAchievement>();
            // Steam reports only an unlocked flag per achievement, so each result is either 100
            // percent or left at the default 0. The callback runs synchronously with every
            // achievement the game defines.
            for (int i = 0; i < SteamUserStats.GetNumAchievements(); i++) {
                SteamworksAchievement achievement = new SteamworksAchievement();
                achievement.id = SteamUserStats.GetAchievementName((uint)i);
                bool unlockedAchievement = false;
                SteamUserStats.GetAchievement(achievement.id, out unlockedAchievement);
                if (unlockedAchievement)
                    achievement.percentCompleted = 100f;
                achievements.Add(achievement);
            }

            callback(achievements.ToArray());
        }
        public void LoadScores(string leaderboardID, System.Action<IScore[]> callback) {}
        public void LoadScores(ILeaderboard board, System.Action<bool> callback) {}
        public void LoadUsers(string[] userIDs, System.Action<IUserProfile[]> callback) {}

        public void LoadFriends(ILocalUser user, System.Action<bool> callback) {
            user.LoadFriends (callback);
        }

        /// <summary>
        /// progress is a percentage. With the default maxProgress of 1, a value of 50 becomes
        /// currentProgress (int)(1 * 50 / 100) = 0, so only 100 unlocks the achievement on Steam.
        /// </summary>
        public void ReportProgress(string AchievmentID, double progress, System.Action<bool> callback) {
            IAchievement achievement = UnityEngine.Social.CreateAchievement();
            achievement.id = AchievmentID;
            achievement.percentCompleted = progress;
            achievement.ReportProgress(callback);
        }

        public void ReportScore(long score, string board, System.Action<bool> callback) {}
        public void ShowAchievementsUI() {}
        public void ShowLeaderboardUI() {}

        public void ClearAchievement(string AchievmentID)
        {
            // The cast below holds only when Social.Active is this platform, because
            // CreateAchievement then returns a SteamworksAchievement. Any other type throws
            // InvalidCastException.
            IAchievement achievement = UnityEngine.Social.CreateAchievement();
            achievement.id = AchievmentID;
            ((SteamworksAchievement)achievement).Clear();

            SteamUserStats.StoreStats();
        }

        public void ClearAllStats ()
        {
            // The true argument resets achievements as well as stats, and StoreStats commits the
            // reset.
            SteamUserStats.ResetAllStats(true);
            SteamUserStats.StoreStats();
        }

        public static void SetStat(string statID, int amount)
        {
            // Sets an integer stat and commits it at once instead of batching several changes.
            SteamUserStats.SetStat(statID, amount);
            SteamUserStats.StoreStats();
        }
        #endregion
    }

    /// <summary>
    /// Progress is kept as an integer count out of maxProgress, and percentCompleted is derived
    /// from that pair instead of being stored.
    /// </summary>
    public class SteamworksAchievement : IAchievement, IAchievementProgress, IClearableAchievement
    {
        private int _currentProgress = 0;
        public int currentProgress
        {
            get {
                return _currentProgress;
            }
            set {
                // Clamps against the current maxProgress, so set maxProgress first. From the
                // defaults, setting currentProgress to 5 stores 1, and raising maxProgress to 10
                // afterwards leaves 1, which reads as 10 percent.
                _currentProgress = Mathf.Clamp(value, 0, _maxProgress);
            }
        }

        private int _maxProgress = 1;
        public int maxProgress
        {
            get {
                return _maxProgress;
            }
            set {
                // Kept at least 1 so the division in percentCompleted is never by zero.
                _maxProgress = Mathf.Max(1, value);
            }
        }

        
        #region IAchievement implementation
        public string id {
            get;
            set;
        }

        public double percentCompleted
        {
            get {
                return (100f * _currentProgress / _maxProgress);
            }
            set {
                // The input is clamped to 0..100 and the product truncated: 62.5 percent of
                // maxProgress 10 gives (int)6.25 = 6.
                _currentProgress = (int)(_maxProgress * Mathf.Clamp((float)value, 0f, 100f) / 100f);
            }
        }

        public bool hidden {
            get;
            set;
        }

        public DateTime lastReportedDate {
            get;
            set;
        }

        #endregion

        /// <summary>
        /// True once currentProgress reaches maxProgress.
        /// </summary>
        public bool completed { get { return percentCompleted >= 100d; } }

        public void ReportProgress (Action<bool>callback)
        {
            // The progress indicator is sent on every call, but the unlock is set only when
            // complete. The callback receives StoreStats' result, and lastReportedDate is updated
            // even when storing fails.
            SteamUserStats.IndicateAchievementProgress(id, (uint)currentProgress, (uint)maxProgress);
            if (completed) {
                SteamUserStats.SetAchievement(id);
            }

            bool stored = SteamUserStats.StoreStats();

            lastReportedDate = DateTime.Now;
            if (callback != null) callback(stored);
        }

        public void Clear()
        {
            SteamUserStats.ClearAchievement(id);
            SteamUserStats.StoreStats();
        }
    }
    public class SteamworksLocalUser : SteamworksUserProfile, ILocalUser
    {
        List<SteamworksUserProfile> _friends = new List<SteamworksUserProfile>();


        /// <summary>
        /// Built from the signed-in user's Steam ID. id and userName are overridden to ask Steam on
        /// each read.
        /// </summary>
        public SteamworksLocalUser () : base(SteamUser.GetSteamID())
        {

        }


        public override string id {
            get {
                return SteamUser.GetSteamID ().m_SteamID.ToString();
            }
        }

        public override string userName
        {
            get {
                return SteamFriends.GetPersonaName();
            }
        }

        public bool authenticated
        {
            get {
                // Authenticated means the Steam client is logged on. Both Authenticate overloads
                // report this value straight away without any separate sign-in.
                return SteamUser.BLoggedOn();
            }
        }

        public IUserProfile[] friends
        {
            get {
                // Returns a copy, so callers cannot change the cached list. The list stays empty
                // until LoadFriends has run.
                SteamworksUserProfile[] friendsList = new SteamworksUserProfile[_friends.Count];
                _friends.CopyTo(friendsList);

                return friendsList;
            }
        }

        public bool underage {
            get {
                return false;
            }
        }

        public void Authenticate(System.Action<bool> callback) {
            callback(authenticated);
        }

        public void Authenticate(System.Action<bool, string> callback) {
            callback(authenticated, "");
        }

        public void LoadFriends(Action<bool> callback) {
            // The list is rebuilt from the immediate-friend set on each call, and the callback
            // always receives true.
            _friends.Clear();

            int count = SteamFriends.GetFriendCount(EFriendFlags.k_EFriendFlagImmediate);
            for (int i = 0; i < count; ++i) {
                var user = new SteamworksUserProfile(SteamFriends.GetFriendByIndex(i,EFriendFlags.k_EFriendFlagImmediate));
                _friends.Add(user);
            }

            Debug.Log("Loaded STEAMWORKS friends: " + _friends.Count);
            callback(true);
        }
    }
    public class SteamworksUserProfile : IUserProfile
    {

        protected CSteamID user_id;

        protected Texture2D storedImage;
        public SteamworksUserProfile(CSteamID sw_id) {
            user_id = sw_id;
        }
        public SteamworksUserProfile(ulong sw_id) {
            user_id = new CSteamID(sw_id);
        }
        public virtual string id {
            get {
                return user_id.m_SteamID.ToString();
            }
        }

        public virtual Texture2D image {
            get {
                return null;
            }
        }

        public virtual bool isFriend {
            get {
                return true;
            }
        }

        public virtual UserState state {
            get {
                UserState res = UserState.Offline;
                // Persona states without their own case, such as snooze or invisible, fall through
                // default into Offline.
                switch (SteamFriends.GetFriendPersonaState(user_id)) {
                    case EPersonaState.k_EPersonaStateAway:
                        res = UserState.OnlineAndAway;
                        break;
                    case EPersonaState.k_EPersonaStateBusy:
                        res = UserState.OnlineAndBusy;
                        break;
                    case EPersonaState.k_EPersonaStateOnline:
                        res = UserState.Online;
                        break;
                    default:
                    case EPersonaState.k_EPersonaStateOffline:
                        res = UserState.Offline;
                        break;
                }

                return res;
            }
        }

        public virtual string userName {
            get {
                return SteamFriends.GetFriendPersonaName(user_id);
            }
        }
    }
}
