/*
 * Exercises the game's social layer end to end: Steam sign-in and friends, achievements and the
 * New Game Plus setting, timed-choice achievements, remote choices stored in a DynamoDB-compatible
 * server, world choice totals, the finale's pie charts and other platform profiles. The static
 * Online helper writes the Steam settings file and re-initialises Steam to switch user. It creates
 * both tables before any database test and pumps engine frames in real time while asynchronous
 * uploads and downloads complete. xUnit makes a new SocialTests instance per fact, so each fact
 * gets its own random user and runs after a Boot.Clean; facts that switch users mid-way call
 * Boot.Clean again first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.DataModel;
using Amazon.DynamoDBv2.Model;
using Steamworks;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using Xunit;
using SteamPlatform = UnityEngine.SocialPlatforms.Steamworks.Steamworks;

namespace Tests
{
    // The Steam client's settings file, the choices database (dynalite, started by .ci/run) and a frame loop that
    // waits in real time for the database's answers.
    static class Online
    {
        /// <summary>
        /// Shared by every caller of NewId; System.Random is not thread-safe, which is why NewId
        /// locks on it.
        /// </summary>
        static readonly System.Random Rng = new System.Random();
        /// <summary>
        /// Adds an offset drawn from [1, 2^40) to the base, so an id never equals the base and two
        /// facts rarely collide. Ids key database rows and per-user settings, so a fresh one keeps
        /// earlier runs' rows and prefs out of the way.
        /// </summary>
        internal static ulong NewId() { lock (Rng) return 76561190000000000UL + (ulong)Rng.NextInt64(1, 1L << 40); }

        // Signs the stand-in Steam client in as this user with these friends, as the settings file says.
        internal static void SignIn(ulong id, string name, bool loggedOn = true, params (ulong id, string name)[] friends)
        {
            // The settings file lives under persistentDataPath, so the directory has to exist
            // before the write; CreateDirectory does nothing if it already does.
            Directory.CreateDirectory(Application.persistentDataPath);
            // Serialising an anonymous object fixes the JSON names as id, name, loggedOn and
            // friends, each friend an object with id and name.
            File.WriteAllText(SteamAPI.SettingsPath, JsonSerializer.Serialize(new
            {
                id, name, loggedOn, friends = friends.Select(f => new { f.id, f.name }).ToArray()
            }));
            // Init runs after every write, and facts call SignIn again mid-way to switch user or
            // sign out, relying on this re-read.
            SteamAPI.Init();
        }

        /// <summary>
        /// The table name comes from the entry type's DynamoDBTable attribute, so the tests follow
        /// whatever table the game's entry class maps to; a type without the attribute throws here.
        /// </summary>
        internal static string Table<T>() => typeof(T).GetCustomAttribute<DynamoDBTableAttribute>().TableName;
        /// <summary>
        /// Takes the attribute name of the first public field carrying DynamoDBHashKey; only fields
        /// are searched, and First throws if none has one.
        /// </summary>
        static string Key<T>() => typeof(T).GetFields().Select(f => f.GetCustomAttribute<DynamoDBHashKeyAttribute>()).First(a => a != null).AttributeName;

        // The test's own setup: the two tables on the server named by the SDK's environment settings.
        internal static AmazonDynamoDBClient Db()
        {
            // Fails at once with a readable message instead of letting the client below try
            // whatever endpoint the SDK would otherwise pick.
            Assert.False(string.IsNullOrEmpty(Environment.GetEnvironmentVariable("AWS_ENDPOINT_URL_DYNAMODB")),
                "AWS_ENDPOINT_URL_DYNAMODB is not set: run the tests through .ci/run, which starts dynalite");
            // A 5 second timeout and a single retry keep an unreachable server from stalling a
            // fact for long.
            var db = new AmazonDynamoDBClient(new AmazonDynamoDBConfig { Timeout = TimeSpan.FromSeconds(5), MaxErrorRetry = 1 });
            // Both tables get a single string hash key named after the entry type's attribute, so
            // the schema matches what the game's mapped classes read and write.
            foreach (var (table, key) in new[] { (Table<UserChoicesEntry>(), Key<UserChoicesEntry>()), (Table<ChoiceTotalsEntry>(), Key<ChoiceTotalsEntry>()) })
            {
                // Creation repeats in every database fact; a table left by an earlier fact or run
                // raises ResourceInUseException, which is swallowed so setup goes on.
                try
                {
                    db.CreateTableAsync(new CreateTableRequest
                    {
                        TableName = table,
                        KeySchema = new List<KeySchemaElement> { new KeySchemaElement(key, KeyType.HASH) },
                        AttributeDefinitions = new List<AttributeDefinition> { new AttributeDefinition(key, ScalarAttributeType.S) },
                        ProvisionedThroughput = new ProvisionedThroughput(5, 5)
                    }).GetAwaiter().GetResult();
                }
                catch (ResourceInUseException) { }
                // A newly created table may not be ACTIVE yet; polling every 50 ms and failing
                // after 10 s keeps the first put or get from hitting a table that is not ready.
                var sw = Stopwatch.StartNew();
                while (db.DescribeTableAsync(table).GetAwaiter().GetResult().Table.TableStatus != TableStatus.ACTIVE)
                {
                    Assert.True(sw.Elapsed.TotalSeconds < 10, "table " + table + " did not become active");
                    Thread.Sleep(50);
                }
            }
            // Facts that only need the tables to exist drop the returned client.
            return db;
        }

        // Runs frames until the condition holds, for at most this many real seconds.
        internal static bool Until(Func<bool> condition, double seconds = 15)
        {
            // The condition is checked before any frame, so one that already holds returns true at
            // once. Otherwise each pass runs one frame and sleeps 2 ms, giving async database
            // calls real time. Example: with seconds = 0.5 and a condition that never holds, about
            // half a second of frames run and false comes back, which facts use to show something
            // did not happen.
            var sw = Stopwatch.StartNew();
            while (!condition())
            {
                if (sw.Elapsed.TotalSeconds > seconds) return false;
                EngineLoop.RunFrame();
                Thread.Sleep(2);
            }
            return true;
        }

        /// <summary>
        /// Reads one user's row by its user_id string key; callers treat a null and an empty item
        /// alike by testing ?.Count &gt; 0.
        /// </summary>
        internal static Dictionary<string, AttributeValue> Entry(AmazonDynamoDBClient db, ulong user) =>
            db.GetItemAsync(Table<UserChoicesEntry>(), new Dictionary<string, AttributeValue> { { "user_id", new AttributeValue { S = user.ToString() } } })
                .GetAwaiter().GetResult().Item;

        internal static int Total(AmazonDynamoDBClient db, string key)
        {
            var item = db.GetItemAsync(Table<ChoiceTotalsEntry>(), new Dictionary<string, AttributeValue> { { "choice_id", new AttributeValue { S = key } } }).GetAwaiter().GetResult().Item;
            // A missing row counts as zero; otherwise count is a DynamoDB number parsed as int, so
            // a row with N = "3" gives 3.
            return item?.Count > 0 ? int.Parse(item["count"].N) : 0;
        }

        // A playthrough that went on with these answers uploads them, as the UploadChoices command does.
        internal static void Upload(AmazonDynamoDBClient db, ulong id, string name, params int[] answers)
        {
            // Signing in first makes the row land under this id and name.
            SignIn(id, name);
            // answers[0] to [2] go to questions 1 to 3; fewer than three throws, more are ignored.
            SocialDBTable.instance.choice1.choiceValue = answers[0];
            SocialDBTable.instance.choice2.choiceValue = answers[1];
            SocialDBTable.instance.choice3.choiceValue = answers[2];
            StaticScriptCommands.UploadChoices();
            // UploadChoices finishes asynchronously, so frames are pumped until the row exists;
            // callers then read it straight away.
            Assert.True(Until(() => Entry(db, id)?.Count > 0), "the choices of " + name + " never reached the database");
        }
    }

    public class SocialTests
    {
        /// <summary>
        /// Used as the signed-in Steam user and as the suffix of per-user keys such as ngp_avail_
        /// and the save profile, so facts don't share them.
        /// </summary>
        readonly ulong me = Online.NewId();

        public SocialTests() { Boot.Clean(); }

        [Fact]
        public void SignInBringsTheSteamUserToPlatformSettingsAndLabels()
        {
            // One sign-in must reach every consumer: the Steam platform, its friend list, the
            // username command, a name label, per-user settings and the save profile.
            ulong friend = Online.NewId();
            Online.SignIn(me, "Ada", true, (friend, "Bo"));
            // Passing null is enough for InitSocial to install the Steam platform as
            // Social.Active.
            SocialInitExtention.InitSocial(null);
            Assert.IsType<SteamPlatform>(Social.Active);
            Assert.Equal(me.ToString(), Social.localUser.id);

            bool? loaded = null;
            // The callback runs before LoadFriends returns: loaded is asserted on the next line
            // without any frame.
            Social.localUser.LoadFriends(ok => loaded = ok);
            Assert.True(loaded);
            Assert.Equal(new[] { (friend.ToString(), "Bo") }, Social.localUser.friends.Select(f => (f.id, f.userName)));

            StaticScriptCommands.AuthenticateUser();
            Assert.Equal("Ada", StaticScriptCommands.GetUsername());
            // The label holds the name right after SetTextToUsername is added, with no frame in
            // between.
            var label = new GameObject("Name", typeof(Text));
            label.AddComponent<SetTextToUsername>();
            Assert.Equal("Ada", label.GetComponent<Text>().text);

            // Per-user settings are stored under key, underscore, user id; for user
            // 76561190000000042 the key is ngp_avail_76561190000000042.
            SettingToggle.SetAlwaysUserSpecificSettingStatic("ngp_avail", true);
            Assert.Equal(1, PlayerPrefs.GetInt("ngp_avail_" + me, 0));
            // The save profile follows the same pattern, so two Steam users on one machine keep
            // separate slots.
            SaveUtility.LoadGame("slot");
            Assert.Equal("slot_" + me, SaveUtility.currentProfile);

            // Signed out of Steam: not authenticated, no name anywhere.
            Online.SignIn(me, "Ada", false);
            // A signed-out user yields an empty username, not null.
            Assert.Equal("", StaticScriptCommands.GetUsername());
            // Turning the label off and on makes it write the current name again, replacing the
            // old one with the empty string.
            label.SetActive(false); label.SetActive(true);
            Assert.Equal("", label.GetComponent<Text>().text);
        }

        [Fact]
        public void AchievementUnlocksAndServesNewGamePlus()
        {
            Online.SignIn(me, "Ada");
            SocialInitExtention.InitSocial(null);
            Assert.False(StaticScriptCommands.CheckNGPAvailable());

            // A one-command script graph calls SetAchievement; three frames are enough for it to
            // run and store the unlock.
            Graphs.Chain(new GameObject("Script"), Graphs.Command("SetAchievement", Graphs.Param("key", "STORY_COMPLETE"))).Run();
            EngineLoop.RunFrames(3);
            Assert.True(SteamUserStats.GetAchievement("STORY_COMPLETE", out bool unlocked) && unlocked);
            // The unlock is kept in a per-user stats file, steam_stats_ plus the id, which is why
            // another user later sees nothing.
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "steam_stats_" + me + ".json")));

            IAchievement[] achievements = null;
            Social.LoadAchievements(a => achievements = a);
            IAchievement story = achievements.Single(a => a.id == "STORY_COMPLETE");
            Assert.True(story.completed);
            // An unlocked Steam achievement reports 100 percent along with completed.
            Assert.Equal(100d, story.percentCompleted);

            // Availability is taken from the achievement only when SetNGPAvailableIfAch runs;
            // SetNGPActiveIfAvailable then turns New Game Plus on.
            StaticScriptCommands.SetNGPAvailableIfAch();
            Assert.True(StaticScriptCommands.CheckNGPAvailable());
            StaticScriptCommands.SetNGPActiveIfAvailable();
            Assert.True(StaticScriptCommands.CheckNewGamePlus());

            // Another Steam user has neither the achievement nor the setting.
            Online.SignIn(Online.NewId(), "Cy");
            Assert.False(StaticScriptCommands.CheckNGPAvailable());
        }

        [Fact]
        public void ProgressReportsCallBackAndUnlockOnlyWhenComplete()
        {
            Online.SignIn(me, "Ada");
            SocialInitExtention.InitSocial(null);
            var results = new List<bool>();
            // A report below 100 percent still calls back with true and leaves the achievement
            // known but locked: GetAchievement returns true and puts the lock state in its out
            // value.
            Social.ReportProgress("HALFWAY", 50, results.Add);
            Assert.True(SteamUserStats.GetAchievement("HALFWAY", out bool half));
            Assert.False(half);
            Social.ReportProgress("HALFWAY", 100, results.Add);
            Assert.True(SteamUserStats.GetAchievement("HALFWAY", out bool full) && full);
            // Both reports called back, each with true, in order.
            Assert.Equal(new[] { true, true }, results);

            // The New Game Plus check looks once per user: an achievement earned after it does not count.
            StaticScriptCommands.SetNGPAvailableIfAch();
            Social.ReportProgress("STORY_COMPLETE", 100, _ => { });
            // The second check does nothing for this user, so CheckNGPAvailable stays false
            // although STORY_COMPLETE is now unlocked.
            StaticScriptCommands.SetNGPAvailableIfAch();
            Assert.False(StaticScriptCommands.CheckNGPAvailable());

            // PauseMenu's ClearAchievements is for debug builds only; the platform's own clear empties the user's stats.
            new GameObject("Pause").AddComponent<PauseMenu>().ClearAchievements();
            // HALFWAY is still unlocked after PauseMenu's clear here.
            Assert.True(SteamUserStats.GetAchievement("HALFWAY", out bool kept) && kept);
            ((SteamPlatform)Social.Active).ClearAllStats();
            // After ClearAllStats the key is still known, so GetAchievement returns true, but it
            // is locked again.
            Assert.True(SteamUserStats.GetAchievement("HALFWAY", out bool cleared) && !cleared);
        }

        // The all-silent achievement holds while every timed choice on the player ran out; one taken choice ends it
        // without earning the all-taken one.
        [Fact]
        public void TimedChoicesDecideTheSilentAndTalkativeAchievements()
        {
            // Fresh dialogue records and a spawned player are needed before any timed choice can
            // show.
            DialogTests.NewRecords();
            DialogTests.SpawnPlayer();
            // Each call builds and runs a new graph: an entry node linked to a timed choice whose
            // Left and Else ports lead to SetState nodes.
            void Timed() => Graphs.Build(new GameObject("Choice"), 1, Graphs.Node(1, "EntryNodeContent", "{}", Graphs.Port("Next", Graphs.Link(2, "Last"))),
                DialogTests.Choice("310000001", "310000002", 1, "Left", "Else"), DialogTests.SetState(3, 1, "Left"), DialogTests.SetState(4, 2, "Else")).Run();
            Timed();
            // No input for 1.2 s: the choice times out, which keeps the all-silent achievement and
            // does not earn the all-taken one.
            EngineLoop.RunSeconds(1.2f);
            Assert.True(StaticScriptCommands.HasBeenSilentWholeGame());
            Assert.False(StaticScriptCommands.HasTalkedWholeGame());

            // After 4.1 s more a second copy of the choice starts, and Action3 is pressed 0.7 s
            // in, before it times out, taking the option whose SetState writes 1 into
            // global_scenestate.
            EngineLoop.RunSeconds(4.1f);
            Timed();
            EngineLoop.RunSeconds(0.7f);
            DialogTests.Press("Action3");
            Assert.Equal(1, GlobalVariableManager.main.GetInt("global_scenestate"));
            // One taken choice ends the silent streak, and since the first one ran out the
            // all-taken achievement stays false as well.
            Assert.False(StaticScriptCommands.HasBeenSilentWholeGame());
            Assert.False(StaticScriptCommands.HasTalkedWholeGame());
        }

        [Fact]
        public void FriendsChoicesComeBackWithTheirNamesAndDriveTheSplit()
        {
            var db = Online.Db();
            ulong fern = Online.NewId();
            Online.Upload(db, fern, "Fern", 2, 3, 1);
            var row = Online.Entry(db, fern);
            // The row holds the name and platform as strings and each answer as a DynamoDB number,
            // so the N fields read back as "2", "3" and "1".
            Assert.Equal(("Fern", "steam", "2", "3", "1"), (row["username"].S, row["social_platform"].S, row["q1_answer"].N, row["q2_answer"].N, row["q3_answer"].N));

            // Question 1 is locked beforehand: downloads keep it as it is.
            Boot.Clean();
            // The uploader is the only friend, so the download can only bring back that one row.
            Online.SignIn(me, "Ada", true, (fern, "Fern"));
            // Locking question 1 before the download leaves choice1 at (0, "") while choices 2 and
            // 3 take the friend's 3 and 1.
            StaticScriptCommands.LockRemoteChoice(StaticScriptCommands.SocialQuestion.WoodsQuestion);
            StaticScriptCommands.DownloadChoices();
            SocialDBTable table = SocialDBTable.instance;
            // The wait watches choice2 because locked choice1 stays 0.
            Assert.True(Online.Until(() => table.choice2.choiceValue != 0), "friends' choices never arrived");
            Assert.Equal(new[] { (0, ""), (3, "Fern"), (1, "Fern") },
                new[] { table.choice1, table.choice2, table.choice3 }.Select(c => (c.choiceValue, c.playerName)));

            // The split takes the friend's answer (3) for the Milner question, then the lock keeps it.
            Graphs.Build(new GameObject("Split"), 1,
                Graphs.Node(1, "EntryNodeContent", "{}", Graphs.Port("Next", Graphs.Link(2, "Last"))),
                Graphs.Node(2, "ScriptCommandNodeContent", Graphs.Command("RemoteChoiceSplit", Graphs.Param("question", 2)), Graphs.Port("Last", Graphs.Link(1, "Next")),
                    Graphs.Port("Next_Answer 1", Graphs.Link(3, "Last")), Graphs.Port("Next_Answer 3", Graphs.Link(4, "Last"))),
                Graphs.Node(3, "ScriptCommandNodeContent", Graphs.Command("SetString", Graphs.Param("key", "global_progress"), Graphs.Param("value", "one")), Graphs.Port("Last", Graphs.Link(2, "Next_Answer 1"))),
                Graphs.Node(4, "ScriptCommandNodeContent", Graphs.Command("LockRemoteChoice", Graphs.Param("question", 2)), Graphs.Port("Last", Graphs.Link(2, "Next_Answer 3")))).Run();
            // After five frames the split has followed Next_Answer 3 to the LockRemoteChoice node,
            // so choice2 is locked and the Answer 1 branch, which would set global_progress, never
            // ran.
            EngineLoop.RunFrames(5);
            Assert.True(table.choice2.locked);
            Assert.Equal("", GlobalVariableManager.main.Get<string>("global_progress", ""));

            // The object starts inactive so qNum and nameText are set before SetNameOfInfluencer's
            // enable-time code runs; activating it then shows who answered question 2.
            var influencer = new GameObject("Influencer");
            influencer.SetActive(false);
            var sign = influencer.AddComponent<SetNameOfInfluencer>();
            sign.qNum = 2;
            sign.nameText = new GameObject("Name", typeof(Text)).GetComponent<Text>();
            influencer.SetActive(true);
            EngineLoop.RunFrames(2);
            Assert.Equal("Fern", sign.nameText.text);
            var mesh = new GameObject("Sign").AddComponent<TextMesh>();
            // Set3DTextWithUsername writes the influencer's name straight into the TextMesh; both
            // downloaded answers came from the same friend.
            StaticScriptCommands.Set3DTextWithUsername(mesh, StaticScriptCommands.SocialQuestion.AdlerQuestion);
            Assert.Equal("Fern", mesh.text);
        }

        [Fact]
        public void LevelLoadsAfterTheSplashDownloadFriendsChoices()
        {
            var db = Online.Db();
            ulong fern = Online.NewId();
            Online.Upload(db, fern, "Fern", 2, 2, 2);
            Boot.Clean();
            Online.SignIn(me, "Ada", true, (fern, "Fern"));
            Boot.ToMainMenu();
            SocialDBTable table = SocialDBTable.instance;
            // A 0.5 s wait that must time out: reaching the main menu from the splash must not
            // start a download, so choice1 stays 0.
            Assert.False(Online.Until(() => table.choice1.choiceValue != 0, 0.5), "the boot's load from the splash downloaded choices");

            // A level load does download, bringing the friend's answer 2 and name for question 1.
            LevelLoader.main.LoadLevel("Beach");
            Assert.True(Online.Until(() => table.choice1.choiceValue != 0), "the level load did not download choices");
            Assert.Equal((2, "Fern"), (table.choice1.choiceValue, table.choice1.playerName));
        }

        [Fact]
        public void WithoutFriendsOrSignInChoicesComeFromAnyPlayerOrChance()
        {
            var db = Online.Db();
            ulong other = Online.NewId();
            Online.Upload(db, other, "Gus", 1, 1, 1);

            // A user with no friends gets nothing; the split then picks an answer by chance, with no name.
            Boot.Clean();
            Online.SignIn(me, "Ada");
            SocialDBTable table = SocialDBTable.instance;
            // With no friends the load finds nothing, and ten frames leave choice1 at 0.
            table.LoadRemoteChoicesFromFriends();
            EngineLoop.RunFrames(10);
            Assert.Equal(0, table.choice1.choiceValue);
            var owner = new GameObject("Split");
            // Without a friend's answer the split picks 1 to 3 by chance and stores no player
            // name.
            Graphs.Chain(owner, Graphs.Command("RemoteChoiceSplit", Graphs.Param("question", 1))).Run();
            EngineLoop.RunFrames(3);
            Assert.InRange(table.choice1.choiceValue, 1, 3);
            Assert.Equal("", table.choice1.playerName);
            var influencer = new GameObject("Influencer");
            influencer.AddComponent<SetNameOfInfluencer>().qNum = 1;
            EngineLoop.RunFrames(2);
            // Unity's == reports a destroyed object as null: with no name to show, the
            // influencer's GameObject is destroyed within two frames.
            Assert.True(influencer == null);

            // Signed out: DownloadChoices reads any player's entries instead.
            Boot.Clean();
            Online.SignIn(me, "Ada", false);
            table = SocialDBTable.instance;
            StaticScriptCommands.DownloadChoices();
            Assert.True(Online.Until(() => table.choice2.choiceValue != 0), "no anonymous choices arrived");
            var named = table.choice2;
            // Rows from earlier facts and runs remain, so the check scans all of them and only
            // asks that some row by the shown player has the shown answer to question 2, since any
            // player's answer may be picked.
            var source = db.ScanAsync(new ScanRequest(Online.Table<UserChoicesEntry>())).GetAwaiter().GetResult().Items
                .Where(i => i["username"].S == named.playerName).ToList();
            Assert.Contains(source, i => i["q2_answer"].N == named.choiceValue.ToString());
        }

        [Fact]
        public void ChoiceTotalsCountUpOnTheServerAndDownload()
        {
            Online.Db();
            // A fresh key per run keeps totals from earlier runs from adding up.
            string key = "saved_" + Guid.NewGuid().ToString("N");
            Online.SignIn(me, "Ada");
            SocialDBTable table = SocialDBTable.instance;
            // An unseen key has total 0 before any increment.
            Assert.Equal(0, table.GetChoiceTotals(key).Count);
            table.IncrementChoiceTotals(key);
            Assert.True(Online.Until(() => table.GetChoiceTotals(key).Count == 1));
            table.IncrementChoiceTotals(key);
            // The empty-key increment sits between the two and must leave this key alone; waiting
            // for 2 confirms the second increment went through.
            table.IncrementChoiceTotals("");
            Assert.True(Online.Until(() => table.GetChoiceTotals(key).Count == 2));

            Boot.Clean();
            table = SocialDBTable.instance;
            // After Boot.Clean the wait shows the total of 2 arriving through
            // DownloadChoiceTotals; keys never counted still read 0.
            table.DownloadChoiceTotals();
            Assert.True(Online.Until(() => table.GetChoiceTotals(key).Count == 2), "the totals never downloaded");
            Assert.Equal(0, table.GetChoiceTotals("never_chosen").Count);
        }

        /// <summary>
        /// Builds a PieChart with a caption, a pivot and five segments, each with its own Image
        /// whose fillAmount the finale sets; the facts read the first three.
        /// </summary>
        static PieChart Chart(string name)
        {
            var chart = new GameObject(name, typeof(CanvasGroup)).AddComponent<PieChart>();
            chart.descriptionText = new GameObject("Caption", typeof(Text), typeof(CanvasGroup)).GetComponent<Text>();
            chart.chartPivot = new GameObject("Pivot").transform;
            for (int i = 0; i < 5; i++)
                chart.segments.Add(new PieChart.PieChartSegmentData { fillImage = new GameObject("Fill" + i, typeof(Image)).GetComponent<Image>() });
            return chart;
        }

        // Each script adds its own bit to global_scenestate.
        static Script Bit(int bit) => Graphs.Chain(new GameObject("Script" + bit),
            Graphs.Command("IncrementInteger", Graphs.Param("key", "global_scenestate"), Graphs.Param("increment", bit)));

        /// <summary>
        /// global_scenestate, or 0 when unset; finale facts compare it with OR-ed bits to see which
        /// scripts ran.
        /// </summary>
        static int SceneState => GlobalVariableManager.main.Get<int>("global_scenestate", 0);

        // The finale scene: the photo with its targets, the camera rig, the two pie charts and the scripts.
        static FinalePhotoCamera Finale(params FinalePhotoCamera.FinaleEntry[] entries)
        {
            var photo = new GameObject("Photo");
            var alex = new GameObject("Alex").AddComponent<FinalePhotoTarget>();
            alex.blurbID = "alex";
            alex.transform.SetParent(photo.transform);
            // Each entry gets a photo target named and blurbed after its key at (8, 2, 0), away
            // from the end target at the origin.
            foreach (var entry in entries)
            {
                var target = new GameObject(entry.key).AddComponent<FinalePhotoTarget>();
                target.blurbID = entry.key;
                target.transform.SetParent(photo.transform);
                target.transform.position = new Vector3(8, 2, 0);
            }
            var rig = new GameObject("FinaleCamera");
            var lens = new GameObject("Lens", typeof(Camera), typeof(Animator));
            lens.transform.SetParent(rig.transform);
            var finale = rig.AddComponent<FinalePhotoCamera>();
            finale.photoRoot = photo;
            finale.pieChartLeft = Chart("PieLeft");
            finale.pieChartRight = Chart("PieRight");
            finale.entries = entries.ToList();
            finale.endTarget = alex;
            finale.dialoguePackage = "Prologue";
            finale.pieChartOffset = 4f;
            finale.waitTime = 1f;
            // Each script adds a different power of two, so the final global_scenestate shows
            // exactly which ran: first 1, entry talk 2, left 4, right 8, top 16, idle 32, end 64.
            finale.firstScript = Bit(1);
            finale.idleScript = Bit(32);
            finale.leftChoice = Bit(4);
            finale.rightChoice = Bit(8);
            finale.topChoice = Bit(16);
            finale.endScript = Bit(64);
            (finale.leftLocID, finale.rightLocID, finale.topLocID) = ("310000001", "310000002", "310000003");
            return finale;
        }

        // Presses the pad button each other frame until the finale's choice script has run.
        static bool Choose(string button, int bit)
        {
            // The pad button alternates between 1 and 0 by frame parity, giving repeated presses
            // rather than one held value; it is set back to 0 afterwards so it does not carry into
            // the next step.
            FakeInput.SetPadConnected(true);
            bool chosen = Online.Until(() =>
            {
                FakeInput.SetPadControl(button, Time.frameCount % 2);
                return (SceneState & bit) != 0;
            }, 30);
            FakeInput.SetPadControl(button, 0);
            return chosen;
        }

        [Fact]
        public void FinaleShowsWorldTotalsAtEachPhotoThenRollsTheCredits()
        {
            var db = Online.Db();
            // Fresh keys seeded with 1 saved and 3 lost, so the left chart reads 1 of 4, that is
            // 25%.
            string saved = "saved_" + Guid.NewGuid().ToString("N"), lost = "lost_" + Guid.NewGuid().ToString("N");
            foreach (var (key, count) in new[] { (saved, 1), (lost, 3) })
                db.PutItemAsync(Online.Table<ChoiceTotalsEntry>(), new Dictionary<string, AttributeValue>
                    { { "choice_id", new AttributeValue { S = key } }, { "count", new AttributeValue { N = count.ToString() } } }).GetAwaiter().GetResult();
            Online.SignIn(me, "Ada");

            // The frames run faster than real time: the intro (3 s of game time) is held until the finale's own download has come in.
            Time.timeScale = 0f;
            var finale = Finale(new FinalePhotoCamera.FinaleEntry { key = saved, netChoiceKey2 = lost, locID = "340000002", talkScript = Bit(2) });
            finale.topLocID = "310000009"; // not in the choices table
            Assert.True(Online.Until(() => SocialDBTable.instance.GetChoiceTotals(lost).Count == 3), "the totals never downloaded");
            Time.timeScale = 1f;
            Assert.True(Online.Until(() => UnityEngine.Object.FindObjectOfType<TalkSelection>() != null, 60), "the final choice never came");
            // An ID with no text shows as [missing text] on the top button instead of failing.
            Assert.Equal("[missing text]", UnityEngine.Object.FindObjectOfType<TalkSelection>().topButton.optionText.text);
            Assert.Equal("25% of players saved them", finale.pieChartLeft.descriptionText.text);
            // Segments take the saved share, then the lost share, and the third stays empty: 1/4 =
            // 0.25, 3/4 = 0.75, 0.
            Assert.Equal(new[] { 0.25f, 0.75f, 0f }, finale.pieChartLeft.segments.Take(3).Select(g => g.fillImage.fillAmount));
            // Only the first script, the entry's talk script and the idle script have run: 1 | 2 |
            // 32 = 35.
            Assert.Equal(1 | 2 | 32, SceneState);

            // Action3 takes the left choice, bit 4.
            Assert.True(Choose("Action3", 4), "the left choice was not taken");
            Assert.True(Online.Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Credits", 60));
            Assert.Equal(1 | 2 | 32 | 4 | 64, SceneState);
            Assert.True(StaticScriptCommands.CheckNGPAvailable());
            // Taking the left choice raises saved from 1 to 2 on the server, while lost stays 3.
            Assert.True(Online.Until(() => Online.Total(db, saved) == 2), "this playthrough's choice was not counted");
            Assert.Equal(3, Online.Total(db, lost));
        }

        [Fact]
        public void FinaleInNewGamePlusGoesToThePostCreditsScene()
        {
            Online.Db();
            Online.SignIn(me, "Ada");
            GlobalVariableManager.main.Set<bool>("ngp_active", true);
            // With New Game Plus active and no entries, no talk script adds bit 2, and the top
            // choice leads to ParkingLot instead of Credits.
            Finale();
            Assert.True(Online.Until(() => UnityEngine.Object.FindObjectOfType<TalkSelection>() != null, 60));
            Assert.True(Choose("Action4", 16), "the top choice was not taken");
            Assert.True(Online.Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "ParkingLot", 60));
            Assert.Equal(1 | 32 | 16 | 64, SceneState);
        }

        // The second platform's achievements count in percent, as Steam's do: all steps done is complete.
        [Fact]
        public void ZalrilixAchievementCompletesAtItsLastStep()
        {
            var zach = new UnityEngine.SocialPlatforms.Zalrilix.ZalrilixAchievement { maxProgress = 4 };
            zach.currentProgress = 4;
            // 4 of 4 steps is 100 percent and complete.
            Assert.Equal((100d, true), (zach.percentCompleted, zach.completed));
            zach.percentCompleted = 50;
            // Setting the percentage works backwards: 50 percent of maxProgress 4 gives 2 steps.
            Assert.Equal(2, zach.currentProgress);
        }

        [Fact]
        public void OtherProfilesSupportButtonsAndRichPresence()
        {
            var center = new VelveZo.SocialPlatforms.GameCenter.GameCenterUserProfile("g1", "Gia");
            Assert.Equal(("g1", "Gia"), (center.id, center.userName));
            var zal = new UnityEngine.SocialPlatforms.Zalrilix.ZalrilixUserProfile("z9");
            // A profile made from an id alone uses the id as its name, is not a friend and reports
            // Online.
            Assert.Equal(("z9", "z9", false, UserState.Online), (zal.id, zal.userName, zal.isFriend, zal.state));
            var zach = new UnityEngine.SocialPlatforms.Zalrilix.ZalrilixAchievement { maxProgress = 4 };
            zach.currentProgress = 3;
            // 3 of 4 steps is 75 percent, not complete.
            Assert.Equal(75d, zach.percentCompleted);
            Assert.False(zach.completed);

            var help = new GameObject("Help").AddComponent<HelpshiftHelperCaller>();
            var helper = Helpshift.HelpshiftConsoleHelper.Instance;
            // The helper is a shared Instance whose count earlier facts may have raised, so the
            // count is read first and the two calls must add exactly 2.
            int calls = helper.CallCount;
            help.ShowConversation();
            Assert.Equal("ShowConversation", helper.LastCall);
            help.ShowFAQs();
            Assert.Equal(("ShowFAQS", calls + 2), (helper.LastCall, helper.CallCount));

            // Another platform is made active first; UpdateRichPresence puts the Steam platform
            // back after more than 0.5 and within 1.5 seconds of engine time.
            Social.Active = new UnityEngine.SocialPlatforms.Local();
            new GameObject("Presence").AddComponent<UpdateRichPresence>();
            EngineLoop.RunSeconds(0.5f);
            Assert.IsNotType<SteamPlatform>(Social.Active);
            EngineLoop.RunSeconds(1f);
            Assert.IsType<SteamPlatform>(Social.Active);
        }
    }
}
