// Stand-in for Steamworks.NET (the called members): a signed-in local user and friends from steam_user.json, achievements and stats kept per user in a file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace Steamworks
{
    [Flags]
    public enum EFriendFlags
    {
        k_EFriendFlagNone = 0x00, k_EFriendFlagBlocked = 0x01, k_EFriendFlagFriendshipRequested = 0x02, k_EFriendFlagImmediate = 0x04,
        k_EFriendFlagClanMember = 0x08, k_EFriendFlagOnGameServer = 0x10, k_EFriendFlagRequestingFriendship = 0x80,
        k_EFriendFlagRequestingInfo = 0x100, k_EFriendFlagIgnored = 0x200, k_EFriendFlagIgnoredFriend = 0x400,
        k_EFriendFlagChatMember = 0x1000, k_EFriendFlagAll = 0xFFFF,
    }

    public enum EPersonaState
    {
        k_EPersonaStateOffline, k_EPersonaStateOnline, k_EPersonaStateBusy, k_EPersonaStateAway, k_EPersonaStateSnooze,
        k_EPersonaStateLookingToTrade, k_EPersonaStateLookingToPlay, k_EPersonaStateInvisible, k_EPersonaStateMax,
    }

    public struct CSteamID : IEquatable<CSteamID>
    {
        public static readonly CSteamID Nil = new CSteamID(0);
        public ulong m_SteamID;
        public CSteamID(ulong id) { m_SteamID = id; }
        public bool Equals(CSteamID other) => m_SteamID == other.m_SteamID;
        public override bool Equals(object other) => other is CSteamID c && Equals(c);
        public override int GetHashCode() => m_SteamID.GetHashCode();
        public override string ToString() => m_SteamID.ToString();
        public static bool operator ==(CSteamID a, CSteamID b) => a.m_SteamID == b.m_SteamID;
        public static bool operator !=(CSteamID a, CSteamID b) => a.m_SteamID != b.m_SteamID;
    }

    // The stand-in Steam client. Settings file <persistentDataPath>/steam_user.json, all keys optional:
    // {"id": 76561197960265729, "name": "Player", "loggedOn": true,
    //  "friends": [{"id": 76561197960265730, "name": "Friend", "state": "Online", "flags": "Immediate"}],
    //  "achievements": ["STORY_COMPLETE"]}
    public static class SteamAPI
    {
        internal class Friend { public CSteamID id; public string name; public EPersonaState state; public EFriendFlags flags; }

        internal static CSteamID UserId = new CSteamID(76561197960265729UL);
        internal static string UserName = "Player";
        internal static bool LoggedOn = true;
        internal static readonly List<Friend> Friends = new List<Friend>();
        internal static List<string> AchievementNames; // null: no list in the settings

        public static bool IsInitialized { get; private set; }
        public static string SettingsPath => Path.Combine(Application.persistentDataPath, "steam_user.json");

        /// <summary>
        /// Always reports success and needs no running Steam client. Steamworks.NET's Init returns
        /// false when the client is not available.
        /// </summary>
        public static bool Init()
        {
            UserId = new CSteamID(76561197960265729UL); UserName = "Player"; LoggedOn = true;
            Friends.Clear(); AchievementNames = null;
            try
            {
                if (File.Exists(SettingsPath))
                {
                    using var doc = JsonDocument.Parse(File.ReadAllText(SettingsPath));
                    var root = doc.RootElement;
                    if (root.TryGetProperty("id", out var id)) UserId = new CSteamID(ReadId(id));
                    if (root.TryGetProperty("name", out var name)) UserName = name.GetString();
                    if (root.TryGetProperty("loggedOn", out var on)) LoggedOn = on.GetBoolean();
                    if (root.TryGetProperty("friends", out var friends))
                        foreach (var f in friends.EnumerateArray())
                            Friends.Add(new Friend
                            {
                                id = new CSteamID(ReadId(f.GetProperty("id"))),
                                name = f.TryGetProperty("name", out var n) ? n.GetString() : "",
                                state = f.TryGetProperty("state", out var s) ? ParseEnum(s.GetString(), EPersonaState.k_EPersonaStateOnline, "k_EPersonaState") : EPersonaState.k_EPersonaStateOnline,
                                flags = f.TryGetProperty("flags", out var fl) ? ParseEnum(fl.GetString(), EFriendFlags.k_EFriendFlagImmediate, "k_EFriendFlag") : EFriendFlags.k_EFriendFlagImmediate,
                            });
                    if (root.TryGetProperty("achievements", out var ach))
                    {
                        AchievementNames = new List<string>();
                        foreach (var a in ach.EnumerateArray()) AchievementNames.Add(a.GetString());
                    }
                }
            }
            catch (Exception e) { Debug.LogWarning("Steam stand-in: could not read " + SettingsPath + ": " + e.Message); }
            SteamUserStats.Current = null;
            IsInitialized = true;
            return true;
        }

        /// <summary>
        /// Empty body. In Steamworks.NET this dispatches pending callbacks and call results to
        /// their handlers.
        /// </summary>
        public static void RunCallbacks() { }

        static ulong ReadId(JsonElement e) => e.ValueKind == JsonValueKind.String ? ulong.Parse(e.GetString()) : e.GetUInt64();

        static T ParseEnum<T>(string s, T fallback, string prefix) where T : struct
        {
            if (string.IsNullOrEmpty(s)) return fallback;
            return Enum.TryParse(s, true, out T v) || Enum.TryParse(prefix + s, true, out v) ? v : fallback;
        }

        internal static Friend FindFriend(CSteamID id) => Friends.Find(f => f.id == id);
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID() => SteamAPI.UserId;
        public static bool BLoggedOn() => SteamAPI.IsInitialized && SteamAPI.LoggedOn;
    }

    public static class SteamFriends
    {
        public static string GetPersonaName() => SteamAPI.UserName;
        public static EPersonaState GetPersonaState() => SteamAPI.LoggedOn ? EPersonaState.k_EPersonaStateOnline : EPersonaState.k_EPersonaStateOffline;

        public static int GetFriendCount(EFriendFlags iFriendFlags) => SteamAPI.Friends.FindAll(f => (f.flags & iFriendFlags) != 0).Count;

        public static CSteamID GetFriendByIndex(int iFriend, EFriendFlags iFriendFlags)
        {
            var list = SteamAPI.Friends.FindAll(f => (f.flags & iFriendFlags) != 0);
            return iFriend >= 0 && iFriend < list.Count ? list[iFriend].id : CSteamID.Nil;
        }

        public static string GetFriendPersonaName(CSteamID steamIDFriend)
        {
            if (steamIDFriend == SteamAPI.UserId) return SteamAPI.UserName;
            return SteamAPI.FindFriend(steamIDFriend)?.name ?? "[unknown]";
        }

        public static EPersonaState GetFriendPersonaState(CSteamID steamIDFriend)
        {
            if (steamIDFriend == SteamAPI.UserId) return GetPersonaState();
            return SteamAPI.FindFriend(steamIDFriend)?.state ?? EPersonaState.k_EPersonaStateOffline;
        }
    }

    // Changes are kept in memory until StoreStats writes <persistentDataPath>/steam_stats_<id>.json.
    public static class SteamUserStats
    {
        internal class Store
        {
            public ulong User;
            public Dictionary<string, bool> Achievements = new Dictionary<string, bool>();
            public Dictionary<string, double> Stats = new Dictionary<string, double>();
        }

        internal static Store Current;

        static string PathFor(CSteamID id) => System.IO.Path.Combine(Application.persistentDataPath, "steam_stats_" + id.m_SteamID + ".json");

        static Store Data
        {
            get
            {
                if (Current == null || Current.User != SteamAPI.UserId.m_SteamID) Current = Read();
                return Current;
            }
        }

        static Store Read()
        {
            var s = new Store { User = SteamAPI.UserId.m_SteamID };
            var path = PathFor(SteamAPI.UserId);
            try
            {
                if (File.Exists(path))
                {
                    using var doc = JsonDocument.Parse(File.ReadAllText(path));
                    if (doc.RootElement.TryGetProperty("achievements", out var a))
                        foreach (var p in a.EnumerateObject()) s.Achievements[p.Name] = p.Value.GetBoolean();
                    if (doc.RootElement.TryGetProperty("stats", out var st))
                        foreach (var p in st.EnumerateObject()) s.Stats[p.Name] = p.Value.GetDouble();
                }
            }
            catch (Exception e) { Debug.LogWarning("Steam stand-in: could not read " + path + ": " + e.Message); }
            return s;
        }

        // With an achievement list in the settings only those names exist; without one, any name does.
        static bool Known(string name) => !string.IsNullOrEmpty(name) && (SteamAPI.AchievementNames == null || SteamAPI.AchievementNames.Contains(name));

        static List<string> Names()
        {
            if (SteamAPI.AchievementNames != null) return SteamAPI.AchievementNames;
            var l = new List<string>(Data.Achievements.Keys);
            l.Sort(StringComparer.Ordinal);
            return l;
        }

        /// <summary>
        /// Writes the file at once and returns whether that worked. Steam stores asynchronously and
        /// reports the result through a UserStatsStored_t callback.
        /// </summary>
        public static bool StoreStats()
        {
            if (!SteamAPI.IsInitialized) return false;
            var d = Data;
            try
            {
                Directory.CreateDirectory(Application.persistentDataPath);
                File.WriteAllText(PathFor(SteamAPI.UserId), JsonSerializer.Serialize(new Dictionary<string, object> { ["achievements"] = d.Achievements, ["stats"] = d.Stats }));
                return true;
            }
            catch (Exception e) { Debug.LogWarning("Steam stand-in: could not store stats: " + e.Message); return false; }
        }

        public static uint GetNumAchievements() => SteamAPI.IsInitialized ? (uint)Names().Count : 0u;

        public static string GetAchievementName(uint iAchievement)
        {
            var n = Names();
            return iAchievement < n.Count ? n[(int)iAchievement] : "";
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = false;
            if (!SteamAPI.IsInitialized || !Known(pchName)) return false;
            Data.Achievements.TryGetValue(pchName, out pbAchieved);
            return true;
        }

        public static bool SetAchievement(string pchName)
        {
            if (!SteamAPI.IsInitialized || !Known(pchName)) return false;
            Data.Achievements[pchName] = true;
            return true;
        }

        public static bool ClearAchievement(string pchName)
        {
            if (!SteamAPI.IsInitialized || !Known(pchName)) return false;
            Data.Achievements[pchName] = false;
            return true;
        }

        /// <summary>
        /// Only logs the progress, where Steam shows a progress notification to the user.
        /// </summary>
        public static bool IndicateAchievementProgress(string pchName, uint nCurProgress, uint nMaxProgress)
        {
            if (!SteamAPI.IsInitialized || !Known(pchName)) return false;
            Debug.Log("Steam achievement progress " + pchName + ": " + nCurProgress + "/" + nMaxProgress);
            return true;
        }

        /// <summary>
        /// Accepts any non-empty name, where Steam fails for a stat that is not defined for the
        /// app.
        /// </summary>
        public static bool SetStat(string pchName, int nData) { if (!SteamAPI.IsInitialized || string.IsNullOrEmpty(pchName)) return false; Data.Stats[pchName] = nData; return true; }

        public static bool GetStat(string pchName, out int pData)
        {
            pData = 0;
            if (!SteamAPI.IsInitialized || pchName == null || !Data.Stats.TryGetValue(pchName, out var v)) return false;
            pData = (int)v; return true;
        }

        /// <summary>
        /// Clears only the in-memory copy, so the file changes on the next StoreStats. Steam stores
        /// a reset to its servers right away.
        /// </summary>
        public static bool ResetAllStats(bool bAchievementsToo)
        {
            if (!SteamAPI.IsInitialized) return false;
            Data.Stats.Clear();
            if (bAchievementsToo) Data.Achievements.Clear();
            return true;
        }
    }
}
