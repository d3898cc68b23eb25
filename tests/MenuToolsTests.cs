/*
 * Exercises the credits, the profile and flag lists, the debug tools, UIMenu fading and deep
 * links, EventSystem handling, scrolling, input helpers and per-user settings. Most UI is built by
 * hand with Add and Set, often on inactive GameObjects that are activated only once wired, so each
 * component starts up with its fields filled. The constructor runs Boot.Clean and resets the text
 * language to English; tests that need a running game boot through Boot.ToMainMenu or
 * MenuTests.ToMenuInBeach. Time passes only through EngineLoop, and input only through FakeInput,
 * so every timing assert is measured in simulated seconds and frames.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Oxenfree;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // The credits, the debug tools, the UI plumbing and the menu rules they lean on.
    public class MenuToolsTests
    {
        public MenuToolsTests() { Boot.Clean(); Dialog.SetTextLanguage(SystemLanguage.English); }

        /// <summary>
        /// Creates a UI object with a RectTransform; SetParent with false keeps local values
        /// instead of the world position, so hand-set sizes and anchors hold.
        /// </summary>
        static T Add<T>(string name, Transform parent = null) where T : Component
        {
            GameObject g = new GameObject(name, typeof(RectTransform));
            if (parent != null) g.transform.SetParent(parent, false);
            return g.AddComponent<T>();
        }

        /// <summary>
        /// Writes a public or private instance field by name on the object's runtime type; a wrong
        /// name makes GetField return null and the SetValue call throw.
        /// </summary>
        static void Set(object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).SetValue(target, value);

        [Fact]
        public void CreditsRollTheirCardsThenDeleteTheProfileAndReloadTheMenu()
        {
            Boot.ToMainMenu();
            SaveUtility.SaveGame();
            string profile = SaveUtility.currentProfile;
            GameObject credits = new GameObject("Credits");
            // Kept inactive while its fields are filled and activated after, so the sequence
            // starts with every card, the scroll text and the music in place.
            credits.SetActive(false);
            CreditsSequence seq = credits.AddComponent<CreditsSequence>();
            // The sequence runs for 3 seconds, with two title cards of 0.5 seconds each.
            seq.duration = 3f;
            for (int i = 0; i < 2; i++)
                seq.titleCards.Add(new CreditsSequence.TitleCard { group = Add<CanvasGroup>("Card" + i, credits.transform), duration = 0.5f });
            seq.scrollingCredits = Add<Text>("Scroll", credits.transform).transform;
            ((RectTransform)seq.scrollingCredits).sizeDelta = new Vector2(0, 200);
            seq.music = credits.AddComponent<AudioSource>();
            // 60000 samples on one channel at 1000 Hz make a clip 60 seconds long, longer than the
            // whole sequence.
            seq.music.clip = AudioClip.Create("Theme", 60000, 1, 1000, false);
            seq.ghostEffect = credits.AddComponent<FullScreenGhostEffect>();
            credits.SetActive(true);

            // At 0.8 seconds the music is playing, the first card is fully shown and the second is
            // still hidden.
            EngineLoop.RunSeconds(0.8f);
            Assert.True(seq.music.isPlaying);
            Assert.Equal(1f, seq.titleCards[0].group.alpha);
            Assert.Equal(0f, seq.titleCards[1].group.alpha);
            // Deletion of the profile marks the end of the credits; the wait is limited to 10.
            Assert.True(EngineLoop.RunUntil(() => !SaveUtility.DoesHaveSave(profile), 10));
            // The scroll has moved at least its own 200 units plus the screen height, which takes
            // it fully past the screen.
            Assert.True(seq.scrollingCredits.localPosition.y >= 200 + Screen.height);
            Assert.Equal(0f, seq.titleCards[1].group.alpha);
            // A load is under way right after the deletion: the menu reload.
            Assert.True(LevelLoader.blockLoadCalls);
            Boot.FinishLoad();
            Assert.True(credits == null);
            Assert.NotNull(Object.FindObjectOfType<MainMenu>());
            Assert.Equal(profile, SaveUtility.currentProfile);
        }

        // The profile list holds file names that already end in "_<user id>"; each button must open its own profile.
        [Fact]
        public void ProfileButtonsEachLoadTheirOwnProfile()
        {
            Boot.ToMainMenu();
            SaveUtility.SaveGame();
            string slot = "slot1_" + Social.Active.localUser.id;
            // The slot is saved holding "night" and the live value is then changed to "day", so
            // loading the slot can be told apart.
            GlobalVariableManager.main.SetString("global_progress", "night");
            SaveUtility.SaveGameAs(slot);
            GlobalVariableManager.main.SetString("global_progress", "day");

            Transform list = new GameObject("Profiles", typeof(RectTransform)).transform;
            LoadProfileButton first = Add<Text>("Profile", list).gameObject.AddComponent<LoadProfileButton>();
            // The template row becomes one of the rows: two profiles give exactly two buttons, one
            // of them this one.
            list.gameObject.AddComponent<PopulateProfileUI>().first = first;
            EngineLoop.RunFrame();
            var buttons = list.GetComponentsInChildren<LoadProfileButton>();
            // Sorted on both sides because the list order is not fixed.
            Assert.Equal(new[] { "default_" + Social.Active.localUser.id, slot }, buttons.Select(b => b.GetComponent<Text>().text).OrderBy(s => s));
            buttons.Single(b => b.profileName == slot).Activate();
            // Activating a button switches the current profile and loads its saved values at once.
            Assert.Equal(slot, SaveUtility.currentProfile);
            Assert.Equal("night", GlobalVariableManager.main.GetString("global_progress"));
            Boot.FinishLoad();
        }

        [Fact]
        public void FlagListShowsAndSetsEachBoolVariable()
        {
            GlobalVariableManager.main.SetFlag("ngp_active", true);
            Transform list = new GameObject("Flags", typeof(RectTransform)).transform;
            Text row = Add<Text>("Flag", list);
            // Kept inactive while the Toggle and FlagToggle are added, because AddComponent on an
            // active object wakes each component immediately, before the next one exists.
            row.gameObject.SetActive(false);
            row.gameObject.AddComponent<Toggle>();
            FlagToggle first = row.gameObject.AddComponent<FlagToggle>();
            row.gameObject.SetActive(true);
            list.gameObject.AddComponent<PopulateFlagUI>().first = first;
            EngineLoop.RunFrame();
            var rows = list.GetComponentsInChildren<FlagToggle>().ToDictionary(f => f.GetComponent<Text>().text);
            // One row per bool variable the manager reports, no more and no fewer.
            Assert.Equal(GlobalVariableManager.main.GetVariableNameList(typeof(bool), false).OrderBy(s => s), rows.Keys.OrderBy(s => s));
            // Re-enabling the row makes it re-read its flag, so the value set before the list was
            // built shows as on.
            rows["ngp_active"].gameObject.SetActive(false);
            rows["ngp_active"].gameObject.SetActive(true);
            Assert.True(rows["ngp_active"].GetComponent<Toggle>().isOn);
            // OnToggle writes straight back to the flag it shows.
            rows["global_gamestarted"].OnToggle(true);
            Assert.True(GlobalVariableManager.main.GetFlag("global_gamestarted"));
        }

        [Fact]
        public void JumpToSceneSetsTheStateResumesAndLoads()
        {
            MenuTests.ToMenuInBeach(out _).OnPlay();
            EngineLoop.RunFrames(3);
            PlayerCharacter.main.Pause();
            PauseMenu pause = Object.FindObjectOfType<PauseMenu>();
            JumpToSceneButton jump = new GameObject("Jump").AddComponent<JumpToSceneButton>();
            jump.transform.SetParent(pause.transform.Find("Main"));
            jump.sceneName = "MenuTests-Beach";
            jump.spawnPoint = "dock";
            jump.timeOfDay = "night";
            // sceneState ends up in global_scenestate and timeOfDay in global_progress, as the
            // asserts below show.
            jump.sceneState = 3;
            jump.member2 = "jonas";
            jump.turnFlagsOn.Add("ngp_active");
            jump.turnFlagsOff.Add("global_gamestarted");
            GlobalVariableManager.main.SetFlag("global_gamestarted", true);
            // Alex is in the party beforehand, yet only jonas is left after the jump, so it
            // replaces the party instead of adding to it.
            Party.AddToParty("alex");
            // Flags and variables are set at once; the scene load follows over later frames.
            jump.Activate();
            Assert.True(GlobalVariableManager.main.GetFlag("ngp_active"));
            Assert.False(GlobalVariableManager.main.GetFlag("global_gamestarted"));
            Assert.Equal("night", GlobalVariableManager.main.GetString("global_progress"));
            Assert.Equal(3, GlobalVariableManager.main.GetInt("global_scenestate"));
            Assert.Equal(new[] { "jonas" }, Party.GetPartyMembers());
            // After the load time runs again, the pause menu is gone and play continues at "dock"
            // with no main menu, so this is not menu mode.
            Boot.FinishLoad();
            Assert.Equal(1f, Time.timeScale);
            Assert.True(pause == null);
            Assert.Equal("MenuTests-Beach", SceneManager.GetActiveScene().name);
            Assert.Equal("dock", LevelLoader.main.savedSpawnPoint);
            Assert.True(PlayerCharacter.main != null);
            Assert.Null(Object.FindObjectOfType<MainMenu>());
        }

        [Fact]
        public void DebugMenuStacksItsLabelsAndTheReleaseLoggerKeepsTheLastLines()
        {
            int picked = 0;
            var item = new Oxenfree.DebugItem("Skip", () => picked++);
            Oxenfree.DebugMenu.main.AddDebugItem(item);
            Oxenfree.DebugMenu.main.AddDebugItem(new Oxenfree.DebugItem("Fly"));
            // Build creates the on-screen labels for every added item.
            Oxenfree.DebugMenu.main.Build();
            Text fly = Object.FindObjectsOfType<Text>().Single(t => t.name == "Debug - Fly");
            Assert.Equal("Fly", fly.text);
            // The second item sits at (10, 40).
            Assert.Equal(new Vector2(10, 40), fly.GetComponent<RectTransform>().anchoredPosition);
            // Selecting an item runs its callback once.
            item.Select();
            Assert.Equal(1, picked);

            // The logger GUI may hook Unity's log output; the handler is put back in finally so
            // later tests log as before.
            ILogHandler console = Debug.unityLogger.logHandler;
            try
            {
                var gui = new GameObject("Log").AddComponent<ReleaseLoggerGUI>();
                for (int i = 0; i < 60; i++) Debug.Log("line " + i);
                var lines = (List<string>)typeof(ReleaseLoggerGUI).GetField("_lines", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(gui);
                Assert.Equal(50, lines.Count);
                Assert.Equal("Log:line 10", lines[0]);
                Assert.Equal("Log:line 59", lines[49]);
                // The logger GUI object survives the scene load.
                SceneManager.LoadScene("MenuToolsTests-Next");
                EngineLoop.RunFrame();
                Assert.True(gui != null);
            }
            finally { Debug.unityLogger.logHandler = console; }
        }

        // A menu with a default screen and a deep-linked one, as a scene would hold it.
        static UIMenu Menu(out UIGroup main, out UIGroup photos, params string[] more)
        {
            GameObject g = new GameObject("Menu", typeof(RectTransform));
            // The menu stays inactive while its screens and deep link are added, so UIMenu starts
            // with both in place.
            g.SetActive(false);
            UIMenu menu = g.AddComponent<UIMenu>();
            UIGroup Group(string name)
            {
                CanvasGroup c = Add<CanvasGroup>(name, g.transform);
                // Every screen starts hidden, and each has a button to select by default.
                c.gameObject.SetActive(false);
                UIGroup group = c.gameObject.AddComponent<UIGroup>();
                group.defaultButton = Add<Button>(name + "Button", c.transform).gameObject;
                return group;
            }
            menu.defaultScreen = main = Group("Main");
            photos = Group("Photos");
            menu.deepLinks.Add(new UIMenu.DeepLink { group = photos, id = "photos" });
            foreach (string name in more) Group(name);
            return menu;
        }

        [Fact]
        public void MenusOpenTheirDeepLinkOnceAndFadeScreensIn()
        {
            // The deep link is set before the menu is enabled, so the menu opens Photos instead of
            // its default screen.
            UIMenu.SetDeepLink("photos");
            UIMenu menu = Menu(out UIGroup main, out UIGroup photos);
            menu.gameObject.SetActive(true);
            Assert.True(photos.gameObject.activeSelf);
            Assert.False(main.gameObject.activeSelf);
            EventSystem events = Object.FindObjectOfType<EventSystem>();
            // The EventSystem stays off while a screen fades in and turns back on when the fade
            // ends, selecting that screen's default button.
            Assert.False(events.enabled);
            EngineLoop.RunSeconds(0.1f);
            float alpha = photos.GetComponent<CanvasGroup>().alpha;
            // At 0.1 seconds the fade is partly done, and by 0.4 seconds it is complete.
            Assert.True(alpha > 0 && alpha < 1);
            EngineLoop.RunSeconds(0.3f);
            Assert.Equal(1f, photos.GetComponent<CanvasGroup>().alpha);
            Assert.True(events.enabled);
            Assert.Equal(photos.defaultButton, events.currentSelectedGameObject);

            menu.DisableScreen(photos);
            EngineLoop.RunSeconds(0.5f);
            // After the link has been used once, a re-enabled menu opens its default screen.
            menu.gameObject.SetActive(false);
            menu.gameObject.SetActive(true);
            EngineLoop.RunSeconds(0.6f);
            Assert.True(main.gameObject.activeSelf);
            Assert.False(photos.gameObject.activeSelf);

            // Turned off half-way through a fade, the menu fades its default screen in again when it comes back.
            menu.EnableScreen(photos);
            EngineLoop.RunSeconds(0.1f);
            menu.gameObject.SetActive(false);
            menu.gameObject.SetActive(true);
            EngineLoop.RunSeconds(0.6f);
            Assert.True(events.enabled);
            Assert.Equal(main.defaultButton, events.currentSelectedGameObject);
        }

        // A screen destroyed while it waits in the fade queue to open or close must not hold up the screens queued after it.
        [Fact]
        public void FadeQueueGoesOnPastADestroyedScreen()
        {
            UIMenu menu = Menu(out UIGroup main, out UIGroup photos, "Settings", "Extras");
            menu.gameObject.SetActive(true);
            UIGroup settings = menu.transform.Find("Settings").GetComponent<UIGroup>();
            menu.EnableScreen(photos);
            // Photos is destroyed while still waiting in the queue; Settings, queued after it,
            // must still open fully within one second.
            Object.Destroy(photos.gameObject);
            menu.EnableScreen(settings);
            EngineLoop.RunSeconds(1f);
            Assert.True(settings.gameObject.activeSelf);
            Assert.Equal(1f, settings.GetComponent<CanvasGroup>().alpha);

            menu.EnableScreen(menu.transform.Find("Extras").GetComponent<UIGroup>());
            menu.DisableScreen(settings);
            // Settings is destroyed while its close is queued; the later request to close Main
            // must still be carried out.
            Object.Destroy(settings.gameObject);
            menu.DisableScreen(main);
            EngineLoop.RunSeconds(1f);
            Assert.False(main.gameObject.activeSelf);
        }

        // A subtitle destroyed half-way through its fade-out while the game is paused ends its fade; frames go on.
        [Fact]
        public void FadeOfADestroyedGroupEndsWhilePaused()
        {
            Subtitle sub = Object.Instantiate(GlobalValueManager.main.defaultSubtitle);
            // Hide starts the subtitle's fade-out; one frame later the fade is under way.
            sub.Hide();
            EngineLoop.RunFrame();
            Time.timeScale = 0;
            Object.Destroy(sub.gameObject);
            int frame = Time.frameCount;
            EngineLoop.RunFrames(2);
            // Two frames run even with time stopped and the group destroyed mid-fade.
            Assert.Equal(frame + 2, Time.frameCount);
        }

        [Fact]
        public void OnlyTheFirstEventSystemIsKeptAndKillAllDisablesTheOthers()
        {
            GameObject first = new GameObject("Events", typeof(EventSystem), typeof(MainEventSystem));
            GameObject second = new GameObject("Events2", typeof(EventSystem), typeof(MainEventSystem));
            // One frame lets both components start before the scene changes.
            EngineLoop.RunFrame();
            SceneManager.LoadScene("MenuToolsTests-Next");
            EngineLoop.RunFrame();
            Assert.True(first != null);
            // Only the first MainEventSystem survives the load; the second is destroyed.
            Assert.True(second == null);
            GameObject own = new GameObject("Cutscene", typeof(EventSystem), typeof(KillAllOtherEventSystems));
            // KillAllOtherEventSystems disables every other EventSystem as it is created, and its
            // own becomes current.
            Assert.False(first.GetComponent<EventSystem>().enabled);
            Assert.True(own.GetComponent<EventSystem>().enabled);
            Assert.Equal(own.GetComponent<EventSystem>(), EventSystem.current);
        }

        // On a pad the list scrolls to keep the selection in view; with the mouse, a pointer, it stays where it is.
        [Fact]
        public void ScrollToActiveKeepsTheSelectionInView()
        {
            EventSystem events = new GameObject("Events", typeof(EventSystem)).GetComponent<EventSystem>();
            GameObject g = new GameObject("List", typeof(RectTransform));
            g.SetActive(false);
            ScrollRect scroll = g.AddComponent<ScrollRect>();
            RectTransform viewport = (RectTransform)Add<Image>("Viewport", g.transform).transform;
            viewport.sizeDelta = new Vector2(200, 100);
            // The viewport is 100 tall with its pivot at the top, so it shows the top 100 units of
            // the content.
            viewport.pivot = new Vector2(0.5f, 1);
            RectTransform content = (RectTransform)Add<Image>("Content", viewport).transform;
            content.sizeDelta = new Vector2(200, 500);
            content.anchorMin = content.anchorMax = content.pivot = new Vector2(0.5f, 1);
            content.anchoredPosition = Vector2.zero;
            var items = new List<GameObject>();
            for (int i = 0; i < 10; i++)
            {
                RectTransform item = (RectTransform)Add<Button>("Item" + i, content).transform;
                item.sizeDelta = new Vector2(200, 50);
                item.anchorMin = item.anchorMax = new Vector2(0.5f, 1);
                // Items are 50 tall and centred 25 + 50·i below the top, so item 7 spans 350 to
                // 400.
                item.anchoredPosition = new Vector2(0, -25 - 50 * i);
                items.Add(item.gameObject);
            }
            scroll.viewport = viewport;
            scroll.content = content;
            // Set is used for scrollRect because it handles a non-public field as well as a public
            // one.
            Set(g.AddComponent<ScrollToActive>(), "scrollRect", scroll);
            g.SetActive(true);
            EngineLoop.RunFrames(5);
            FakeInput.SetPadConnected(true);
            // A D-pad press marks the pad as the last input used, which switches scrolling on.
            FakeInput.SetPadControl("DPadDown", 1);
            EngineLoop.RunFrame();
            FakeInput.SetPadControl("DPadDown", 0);
            events.SetSelectedGameObject(items[7]);
            EngineLoop.RunSeconds(1f);
            // To show the bottom of item 7 at 400, the content moves up by 400 − 100 = 300.
            Assert.Equal(300f, content.anchoredPosition.y, 1);
            events.SetSelectedGameObject(items[0]);
            EngineLoop.RunSeconds(1f);
            Assert.Equal(0f, content.anchoredPosition.y, 1);
            // A mouse click makes the pointer the last input, after which selecting item 9 leaves
            // the content where it is.
            FakeInput.SetMouseButton(0, true);
            EngineLoop.RunFrame();
            events.SetSelectedGameObject(items[9]);
            EngineLoop.RunSeconds(1f);
            Assert.Equal(0f, content.anchoredPosition.y, 1);
        }

        [Fact]
        public void CancelAutoClickAndTimestampDoTheirPart()
        {
            // This input module reads pad buttons, so Action2 on the pad reaches the selected
            // object as a cancel.
            GameObject events = new GameObject("Events", typeof(EventSystem), typeof(InControl.InControlInputModule));
            Button back = Add<Button>("Back");
            int cancelled = 0, clicked = 0;
            back.gameObject.AddComponent<OnCancelHandler>().onCancel = new UnityEngine.Events.UnityEvent();
            back.GetComponent<OnCancelHandler>().onCancel.AddListener(() => cancelled++);
            events.GetComponent<EventSystem>().SetSelectedGameObject(back.gameObject);
            FakeInput.SetPadConnected(true);
            EngineLoop.RunFrame();
            FakeInput.SetPadControl("Action2", 1);
            EngineLoop.RunFrame();
            FakeInput.SetPadControl("Action2", 0);
            // One press of Action2 on the selected Back button raises its cancel event once.
            Assert.Equal(1, cancelled);

            Button ok = Add<Button>("OK");
            ok.onClick.AddListener(() => clicked++);
            // The click comes one second after start: none at 0.9 seconds, exactly one at 1.1.
            ok.gameObject.AddComponent<AutoClickButton>().SecondsOffset = 1f;
            EngineLoop.RunSeconds(0.9f);
            Assert.Equal(0, clicked);
            EngineLoop.RunSeconds(0.2f);
            Assert.Equal(1, clicked);

            // The timestamp is shown under the main canvas with the given text and is removed
            // after about ten seconds: still present at 9.9, gone at 10.1.
            StaticScriptCommands.ShowTimestamp(Resources.Load<GameObject>("Prefabs/Timestamp").GetComponent<Timestamp>(), "Day 1, 11:42 PM");
            Timestamp stamp = Object.FindObjectOfType<Timestamp>();
            Assert.Equal(MainCanvas.main.transform, stamp.transform.parent);
            Assert.Equal("Day 1, 11:42 PM", stamp.GetComponentInChildren<Text>().text);
            EngineLoop.RunSeconds(9.9f);
            Assert.True(stamp != null);
            EngineLoop.RunSeconds(0.2f);
            Assert.True(stamp == null);
        }

        // Left falls back to its inline text when the id is not in the "Choices" table; right is localized.
        [Fact]
        public void FauxSelectionShowsTheChoicesAtTheSpeakerAndPicks()
        {
            // Tagged MainCamera so Camera.main finds it when the choices are placed on screen.
            new GameObject("Camera", typeof(Camera)).tag = "MainCamera";
            FauxSelection faux = new GameObject("Sign").AddComponent<FauxSelection>();
            faux.transform.position = new Vector3(3, 2, 0);
            faux.selectionPrefab = GlobalValueManager.main.defaultChoiceUI;
            faux.leftChoice = "Knock";
            // "unknown" is absent from the "Choices" table, so the left button keeps its inline
            // text.
            faux.leftChoiceID = "unknown";
            faux.rightChoiceID = "310000001";
            // After one second the choice UI is up, pinned to the sign's transform and marked as
            // faux, with the top button hidden.
            faux.InitiateChoice();
            EngineLoop.RunSeconds(1f);
            TalkSelection shown = Object.FindObjectOfType<TalkSelection>();
            Assert.True(shown.isFauxSelection);
            Assert.Equal(faux.transform, shown.pivotPoint);
            Assert.Equal("Knock", shown.leftButton.optionText.text);
            Assert.Equal("Hello", shown.rightButton.optionText.text);
            Assert.False(shown.topButton.gameObject.activeSelf);
            // Choice 2 is the right-hand one, and the UI removes itself within 4.1 seconds.
            faux.ChooseChoice(2);
            Assert.Equal(SelectedChoice.Right, shown.selected);
            EngineLoop.RunSeconds(4.1f);
            Assert.True(shown == null);
        }

        // The guard is meant to let a reset run once even when it is asked for twice in a frame, from either menu.
        [Fact]
        public void NewGameRunsOnceWhenAskedTwiceInAFrame()
        {
            MainMenu menu = Boot.ToMainMenu();
            int loads = 0;
            // Counts each change in loading state; one new game should raise it once.
            LevelLoader.LevelLoadingChanged = () => loads++;
            menu.DestroySaveData();
            menu.DestroySaveData();
            // Three requests in the same frame, two from the main menu and one from a pause menu,
            // give a single load.
            Object.Instantiate(GlobalValueManager.main.pauseMenu).DestroySaveData();
            int first = loads;
            Boot.FinishLoad();
            loads = 0;
            PauseMenu pause = Object.Instantiate(GlobalValueManager.main.pauseMenu);
            // The two reset requests from one pause menu also give a single load.
            pause.DestroySaveData();
            pause.DestroySavePlus();
            LevelLoader.LevelLoadingChanged = null;
            Assert.Equal(new[] { 1, 1 }, new[] { first, loads });
            Boot.FinishLoad();
        }

        // Per-user toggles keep their value under key_<user id>; a volume slider whose key is capitalised, as a scene may
        // give it, reads and saves the same channel.
        [Fact]
        public void PerUserTogglesAndVolumeSlidersKeepTheirOwnValues()
        {
            // Social is set up first so that the local user id exists before the key is built from
            // it.
            SocialInitExtention.InitSocial(null);
            string key = "ngp_avail_" + Social.Active.localUser.id;
            PlayerPrefs.SetInt(key, 1);
            Toggle toggle = Add<Toggle>("NGP");
            SettingToggle setting = toggle.gameObject.AddComponent<SettingToggle>();
            setting.settingName = "ngp_avail";
            setting.userSpecific = true;
            // Every change of the toggle goes through the per-user setter.
            toggle.onValueChanged.AddListener(setting.SetAlwaysUserSpecificSetting);
            EngineLoop.RunFrame();
            Assert.True(toggle.isOn);
            toggle.isOn = false;
            Assert.Equal(0, PlayerPrefs.GetInt(key, -1));
            // The plain key with no user suffix is never written.
            Assert.Equal(-1, PlayerPrefs.GetInt("ngp_avail", -1));

            string musicKey = MasterVolumeManager.main.masterMusicKey;
            // Volumes are stored in thousandths: 700 reads back as 0.7 on the slider, and 0.25 is
            // saved as 250.
            PlayerPrefs.SetInt(musicKey, 700);
            GameObject g = new GameObject("Music", typeof(RectTransform));
            g.SetActive(false);
            Slider slider = g.AddComponent<Slider>();
            // The channel key is given capitalised, and this slider still reads and writes the
            // music key.
            g.AddComponent<VolumeSettings>().volumeChannelKey = "Music";
            g.SetActive(true);
            Assert.Equal(0.7f, slider.value, 3);
            Assert.Equal(700, PlayerPrefs.GetInt(musicKey));
            slider.value = 0.25f;
            Assert.Equal(250, PlayerPrefs.GetInt(musicKey));
        }
    }
}
