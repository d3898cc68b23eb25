/*
 * Drives the game's boot and menus through a simulated engine loop, with each test asserting on
 * scenes, saves, settings and on-screen state. Boot.Clean runs from the constructor before every
 * test and resets the shared statics and stored data. Boot.ToMainMenu then boots from the splash
 * scene to the main menu, and the test presses buttons or calls menu methods. Loads run over
 * several frames, so a test waits on LevelLoader.blockLoadCalls through Boot.FinishLoad or
 * EngineLoop.RunUntil before it checks the resulting scene. ToMenuInBeach builds a small playable
 * scene loaded in menu mode, and MenuToolsTests uses it too.
 */
using System.Collections;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // What the start and the menus share: a clean engine, the game's static save table emptied (the game fills it once
    // per run), no saves or settings left from another test, and the boot as the Player does it.
    static class Boot
    {
        /// <summary>
        /// Reaches the private static fields used by Clean; GetField returns null for a renamed
        /// field, so Clean would then throw rather than skip the reset.
        /// </summary>
        const BindingFlags Statics = BindingFlags.NonPublic | BindingFlags.Static;

        /// <summary>
        /// With keepSaves true only the engine and the statics are reset, so a second boot in the
        /// same test reads the profiles and PlayerPrefs the first session wrote.
        /// </summary>
        internal static void Clean(bool keepSaves = false)
        {
            EngineLoop.Reset();
            ((IDictionary)typeof(SaveUtility).GetField("_saveables", Statics).GetValue(null)).Clear();
            // With no current profile, the next boot has to choose one again;
            // StartBootsToTheMainMenu checks it picks the default key joined to the user id.
            typeof(SaveUtility).GetField("_currentProfile", Statics).SetValue(null, null);
            // ToMainMenu and FinishLoad wait for this flag to drop, so it starts cleared rather
            // than carrying over a load the previous test left unfinished.
            typeof(LevelLoader).GetField("_blockLoadCalls", Statics).SetValue(null, false);
            // The guard against repeated new-game requests starts lowered, so every test can ask
            // for a reset once.
            MainMenu._isRestarting = false;
            if (keepSaves) return;
            // Profiles and PlayerPrefs are both wiped; PlayerPrefs.Save flushes the deletion so no
            // setting leaks into the next test.
            SaveUtility.DeleteAllProfiles();
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
        }

        // Scene "SplashScreen" holds one GameObject with SplashScreens; the run ends when the menu load is done.
        internal static MainMenu ToMainMenu()
        {
            // Registers a builder that runs when "SplashScreen" loads; what happens after that is
            // up to the SplashScreens component it creates.
            EngineLoop.RegisterScene("SplashScreen", s => new GameObject("SplashScreens", typeof(SplashScreens)));
            SceneManager.LoadScene("SplashScreen");
            // Waits, with a limit of 30, for both conditions, because the menu object can exist
            // before its load has finished.
            Assert.True(EngineLoop.RunUntil(() => Object.FindObjectOfType<MainMenu>() != null && !LevelLoader.blockLoadCalls, 30));
            return Object.FindObjectOfType<MainMenu>();
        }

        internal static void FinishLoad() => Assert.True(EngineLoop.RunUntil(() => !LevelLoader.blockLoadCalls, 30));
    }

    public class MenuTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so this constructor gives each test a
        /// freshly cleaned engine.
        /// </summary>
        public MenuTests() { Boot.Clean(); }

        [Fact]
        public void StartBootsToTheMainMenu()
        {
            MainMenu menu = Boot.ToMainMenu();
            Assert.Equal(GlobalValueManager.main.defaultScene, SceneManager.GetActiveScene().name);
            // The main menu is parked at (10000, 10000), well away from the play area.
            Assert.Equal(new Vector3(10000, 10000, 0), menu.transform.position);
            Assert.NotNull(Object.FindObjectOfType<MainCanvas>());
            Assert.True(menu.mainScreen.gameObject.activeSelf);
            // Profile names join the default key and the platform user id with an underscore.
            Assert.Equal(GlobalValueManager.main.defaultSaveKey + "_" + Social.Active.localUser.id, SaveUtility.currentProfile);
        }

        // Both menus: the profile is deleted and the default save reloads in menu mode, leaving one main menu.
        [Fact]
        public void NewGameDeletesTheProfileAndReloadsTheMenu()
        {
            MainMenu menu = Boot.ToMainMenu();
            // The flag and the saved game give DestroySaveData something to remove, so the asserts
            // below show it actually did.
            GlobalVariableManager.main.SetFlag("global_gamestarted", true);
            SaveUtility.SaveGame();
            StaticScriptCommands.SetNewGamePlus(true);
            string profile = SaveUtility.currentProfile;
            // DestroySavePlus is called before DestroySaveData, and after both the save, the flag
            // and new-game-plus availability are all gone.
            menu.DestroySavePlus();
            menu.DestroySaveData();
            Assert.False(SaveUtility.DoesHaveSave(profile));
            Assert.False(StaticScriptCommands.CheckNGPAvailable());
            Assert.False(GlobalVariableManager.main.GetFlag("global_gamestarted"));
            // Ten seconds leaves room for the reload; exactly one MainMenu afterwards shows the
            // reload replaced the menu rather than adding a second one.
            EngineLoop.RunSeconds(10);
            Assert.Single(Object.FindObjectsOfType<MainMenu>());

            GlobalVariableManager.main.SetFlag("global_gamestarted", true);
            // Set to true so the assert below can show the pause-menu path clears it, which keeps
            // the reload in menu mode instead of starting play.
            LevelLoader.main.beginSceneOnLoad = true;
            SaveUtility.SaveGame();
            // The same reset is run a second time, now from a fresh pause menu instance; the pause
            // menu must be gone once the load completes.
            Object.Instantiate(GlobalValueManager.main.pauseMenu).DestroySaveData();
            Assert.False(SaveUtility.DoesHaveSave(profile));
            Assert.False(LevelLoader.main.beginSceneOnLoad);
            Boot.FinishLoad();
            Assert.False(GlobalVariableManager.main.GetFlag("global_gamestarted"));
            Assert.Single(Object.FindObjectsOfType<MainMenu>());
            Assert.Null(Object.FindObjectOfType<PauseMenu>());
        }

        [Fact]
        public void SettingsApplyAndKeepTheirValues()
        {
            MainMenu menu = Boot.ToMainMenu();
            // A GameObject carrying DisableOnLowPerformance; it is deactivated once the
            // low-performance toggle is switched on.
            GameObject fog = new GameObject("Fog", typeof(DisableOnLowPerformance));
            Transform settings = menu.transform.Find("Settings");
            menu.EnableScreen(settings.GetComponent<UIGroup>());
            // One second lets the settings screen finish fading in before its controls are
            // changed.
            EngineLoop.RunSeconds(1);
            // Index 1 of the language list is French, as the assert at the end of this block
            // expects.
            menu.langDropdown.value = 1;
            // A slider value of 0.5 maps to 20·log10(0.5) ≈ -6.02 dB on the mixer's music
            // parameter, which the assert checks to two decimal places.
            settings.Find("Music").GetComponent<Slider>().value = 0.5f;
            Dropdown resolution = settings.Find("Resolution").GetComponent<Dropdown>();
            // FindIndex returns -1 when "1280 x 720" is not listed, so this step needs that size
            // in the dropdown.
            resolution.value = resolution.options.FindIndex(o => o.text == "1280 x 720");
            // Apply is pressed before Windowed is toggled, yet fullScreen is asserted false below,
            // so the toggle takes effect without pressing Apply again.
            settings.Find("Apply").GetComponent<Button>().onClick.Invoke();
            settings.Find("Windowed").GetComponent<Toggle>().isOn = true;
            settings.Find("LowPerformance").GetComponent<Toggle>().isOn = true;
            Assert.Equal(SystemLanguage.French, Oxenfree.Dialog.textLanguage);
            MasterVolumeManager.main.masterMixer.audioMixer.GetFloat(MasterVolumeManager.main.masterMusicKey, out float db);
            Assert.Equal(-6.02f, db, 2);
            Assert.Equal(1280, Screen.width);
            Assert.False(Screen.fullScreen);
            Assert.False(fog.activeSelf);

            // Rebooting with the saves kept stands in for a restart, so every value asserted below
            // has to come back from storage.
            Boot.Clean(keepSaves: true);
            menu = Boot.ToMainMenu();
            settings = menu.transform.Find("Settings");
            menu.EnableScreen(settings.GetComponent<UIGroup>());
            EngineLoop.RunSeconds(1);
            Assert.Equal(1, menu.langDropdown.value);
            Assert.Equal(0.5f, settings.Find("Music").GetComponent<Slider>().value, 3);
            Assert.Equal(0.5f, MasterVolumeManager.main.GetVolumeValue("music"), 3);
            Assert.True(settings.Find("LowPerformance").GetComponent<Toggle>().isOn);
            // Stored as width 1280, height 720 and is_windowed 1.
            Assert.Equal(new[] { 1280, 720, 1 }, new[] { PlayerPrefs.GetInt("resolution_width"), PlayerPrefs.GetInt("resolution_height"), PlayerPrefs.GetInt("is_windowed") });
            // After this call the stored windowed value reads 0.
            ResolutionSetting.SaveCurrentWSAWindowSize();
            Assert.Equal(0, PlayerPrefs.GetInt("is_windowed"));
            // Text language and low-performance mode are static and Clean leaves them alone, so
            // they are restored here for later tests.
            Oxenfree.Dialog.SetTextLanguage(SystemLanguage.English);
            DisableOnLowPerformance.UpdateAll(false);
        }

        // A size the display doesn't report (a built-in one, rate 0) is listed once, and selected, whatever the saved rate.
        [Fact]
        public void ResolutionListHoldsTheCurrentSizeOnce()
        {
            MainMenu menu = Boot.ToMainMenu();
            // The resolution is set before the settings screen opens, so the dropdown is built
            // while 1440 x 900 is current.
            Screen.SetResolution(1440, 900, true);
            Transform settings = menu.transform.Find("Settings");
            menu.EnableScreen(settings.GetComponent<UIGroup>());
            EngineLoop.RunSeconds(1);
            Dropdown resolution = settings.Find("Resolution").GetComponent<Dropdown>();
            // Assert.Single with a predicate fails if the size is missing or appears more than
            // once.
            Assert.Single(resolution.options, o => o.text == "1440 x 900");
            Assert.Equal("1440 x 900", resolution.options[resolution.value].text);
        }

        // The main screen's Settings button opens the settings, whose Back button returns; both pressed with Return through
        // the menu's own EventSystem.
        [Fact]
        public void SettingsOpenFromTheMainScreenAndGoBack()
        {
            MainMenu menu = Boot.ToMainMenu();
            GameObject main = menu.mainScreen.gameObject, settings = menu.transform.Find("Settings").gameObject;
            // Selects the button through the current EventSystem, holds Return for one frame,
            // releases it, then runs a second so the screen fades finish.
            void Press(Transform button)
            {
                EventSystem.current.SetSelectedGameObject(button.gameObject);
                FakeInput.PressKey(KeyCode.Return);
                EngineLoop.RunFrame();
                FakeInput.ReleaseKey(KeyCode.Return);
                EngineLoop.RunSeconds(1);
            }
            Press(main.transform.Find("Settings"));
            Assert.True(settings.activeSelf && !main.activeSelf);
            Press(settings.transform.Find("Back"));
            Assert.True(main.activeSelf && !settings.activeSelf);
        }

        [Fact]
        public void MenuLabelsFollowTheSaveAndTheBuild()
        {
            Transform main = Boot.ToMainMenu().transform.Find("Main");
            // The Text under Play is the label whose wording changes with the save and language
            // state.
            GameObject play = main.Find("Play/Text").gameObject;
            Assert.Equal("Play", play.GetComponent<Text>().text);
            Assert.False(main.Find("NewGamePlus").gameObject.activeSelf);
            // The version label packs version, scheme, options and build type onto separate lines,
            // each ending in a newline.
            Assert.Equal("1.0.0f1\nSCHEME: Release\nOPTIONS: \nRELEASE\n", main.Find("Version").GetComponent<Text>().text);
            GlobalVariableManager.main.SetFlag("global_gamestarted", true);
            // The label is re-read only when its object is re-enabled, so every state change below
            // is followed by a disable and enable.
            play.SetActive(false);
            play.SetActive(true);
            Assert.Equal("Continue", play.GetComponent<Text>().text);
            GlobalVariableManager.main.SetFlag("global_gamestarted", false);
            StaticScriptCommands.SetNewGamePlus(true);
            Oxenfree.Dialog.SetTextLanguage(SystemLanguage.French);
            play.SetActive(false);
            play.SetActive(true);
            // English is restored before the assert, but the French label remains, so the text is
            // fixed when the label is enabled.
            Oxenfree.Dialog.SetTextLanguage(SystemLanguage.English);
            Assert.Equal("Continuer la chronologie ?", play.GetComponent<Text>().text);
            // Set as Version(1, 2) and read back as 1.2.0, so the property fills the build part
            // with zero.
            BuildManager.main.version = new System.Version(1, 2);
            Assert.Equal(new System.Version(1, 2, 0), BuildManager.main.version);
        }

        // A scene with the spawn point "dock" and a DelayedStartTrigger, loaded in menu mode as a saved game would be.
        internal static MainMenu ToMenuInBeach(out Trigger delayed)
        {
            EngineLoop.RegisterScene("MenuTests-Beach", s =>
            {
                // The spawn point is named "dock", which is the name LoadLevel asks for.
                new GameObject("Spawn", typeof(PlayerSpawnPoint)).GetComponent<PlayerSpawnPoint>().spawnPointName = "dock";
                new GameObject("Start", typeof(DelayedStartTrigger));
            });
            Boot.ToMainMenu();
            // The main menu is still present after this load, which is what menu mode means in
            // these tests.
            LevelLoader.main.LoadLevel("MenuTests-Beach", "dock");
            Boot.FinishLoad();
            delayed = Object.FindObjectOfType<DelayedStartTrigger>();
            return Object.FindObjectOfType<MainMenu>();
        }

        [Fact]
        public void PlayBeginsTheSceneAtTheSavedSpawn()
        {
            MainMenu menu = ToMenuInBeach(out Trigger delayed);
            int fired = 0;
            // Counts how many times the delayed start trigger fires after Play.
            delayed.onTriggered += state => fired++;
            menu.transform.Find("Main/Play").GetComponent<Button>().onClick.Invoke();
            EngineLoop.RunFrames(2);
            Assert.NotNull(PlayerCharacter.main);
            Assert.Equal(Object.FindObjectOfType<PlayerSpawnPoint>().transform.position, PlayerCharacter.main.transform.position);
            // Play fires the delayed trigger exactly once.
            Assert.Equal(1, fired);
            // Unity's == reports a destroyed object as null, so this shows the menu was destroyed
            // when play began.
            Assert.True(menu == null);
        }

        [Fact]
        public void PauseStopsTimeResumesAndQuits()
        {
            ToMenuInBeach(out _).OnPlay();
            // Three frames let the player spawn before the pause key is pressed.
            EngineLoop.RunFrames(3);
            // Escape held for one frame is enough to open the pause menu.
            FakeInput.PressKey(KeyCode.Escape);
            EngineLoop.RunFrame();
            FakeInput.ReleaseKey(KeyCode.Escape);
            PauseMenu pause = Object.FindObjectOfType<PauseMenu>();
            Assert.NotNull(pause);
            // Pausing stops game time completely.
            Assert.Equal(0f, Time.timeScale);
            pause.transform.Find("Main/Resume").GetComponent<Button>().onClick.Invoke();
            EngineLoop.RunSeconds(1);
            Assert.Equal(1f, Time.timeScale);
            // Resume restores normal time and destroys the pause menu.
            Assert.True(pause == null);

            // Calling Pause directly opens a new pause menu without simulating a key press.
            PlayerCharacter.main.Pause();
            pause = Object.FindObjectOfType<PauseMenu>();
            pause.transform.Find("Main/QuitGame").GetComponent<Button>().onClick.Invoke();
            // QuitGame only raises the loop's quit request; the game keeps running, so Quit can be
            // pressed next.
            Assert.True(EngineLoop.quitRequested);
            // Quit goes back to the main menu scene with time running and no player left.
            pause.transform.Find("Main/Quit").GetComponent<Button>().onClick.Invoke();
            Boot.FinishLoad();
            Assert.Equal(GlobalValueManager.main.defaultScene, SceneManager.GetActiveScene().name);
            Assert.Equal(1f, Time.timeScale);
            Assert.NotNull(Object.FindObjectOfType<MainMenu>());
            Assert.True(PlayerCharacter.main == null);
        }

        // The album opens from the pause menu and selects its first photo; enabling an item selects it through the
        // menu's own EventSystem, and a photo not taken shows nothing. Back returns to the main screen.
        [Fact]
        public void PauseMenuAlbumShowsTheTakenPhotos()
        {
            ((ISaveable)typeof(PolaroidManager).GetField("_main", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).ResetState();
            ToMenuInBeach(out _).OnPlay();
            EngineLoop.RunFrames(3);
            // Only Polaroid_01 counts as taken; Polaroid_02 is used below as a photo that was not.
            PolaroidManager.TakePhoto("Polaroid_01", false);
            PlayerCharacter.main.Pause();
            Transform pause = Object.FindObjectOfType<PauseMenu>().transform, album = pause.Find("Photos"), photo = album.Find("Photo");
            pause.Find("Main/Photos").GetComponent<Button>().onClick.Invoke();
            EngineLoop.RunSeconds(1);
            // Instantiated copies carry Unity's "(Clone)" suffix, so the child is the taken
            // photo's copy.
            Assert.Equal("Polaroid_01(Clone)", photo.GetChild(0).name);
            Assert.True(photo.GetComponent<Animator>().GetBool("show"));

            // Enabling an item that was not taken selects it but leaves the photo slot empty and
            // hidden.
            album.GetComponent<UIGroup>().SetItemEnabled("Polaroid_02");
            EngineLoop.RunFrames(3);
            Assert.Same(album.Find("Polaroid_02").gameObject, EventSystem.current.currentSelectedGameObject);
            Assert.Equal(0, photo.childCount);
            Assert.False(photo.GetComponent<Animator>().GetBool("show"));
            album.GetComponent<UIGroup>().SetItemEnabled("Polaroid_01");
            EngineLoop.RunFrames(3);
            Assert.Equal("Polaroid_01(Clone)", photo.GetChild(0).name);

            // Back closes the album and shows the pause menu's main screen again.
            album.Find("Back").GetComponent<Button>().onClick.Invoke();
            EngineLoop.RunSeconds(1);
            Assert.True(pause.Find("Main").gameObject.activeSelf && !album.gameObject.activeSelf);
        }

        [Fact]
        public void UnloadAndStartOverReturnToTheSplashScreen()
        {
            Boot.ToMainMenu();
            SaveUtility.SaveGame();
            string profile = SaveUtility.currentProfile;
            // Runs the UnloadGame command through a one-step graph; one frame later the splash
            // screen is back.
            Graphs.Chain(new GameObject("Script"), Graphs.Command("UnloadGame")).Run();
            EngineLoop.RunFrame();
            Assert.NotNull(Object.FindObjectOfType<SplashScreens>());
            Assert.True(EngineLoop.RunUntil(() => Object.FindObjectOfType<MainMenu>() != null && !LevelLoader.blockLoadCalls, 30));
            // Unloading keeps the saved game.
            Assert.True(SaveUtility.DoesHaveSave(profile));

            Graphs.Chain(new GameObject("Script"), Graphs.Command("StartOver")).Run();
            // StartOver deletes the save straight away, before the frames of the reload run.
            Assert.False(SaveUtility.DoesHaveSave(profile));
            Assert.True(EngineLoop.RunUntil(() => Object.FindObjectOfType<MainMenu>() != null && !LevelLoader.blockLoadCalls, 30));
            // After the reboot the same profile name is in use again.
            Assert.Equal(profile, SaveUtility.currentProfile);
        }

        [Fact]
        public void MessageScreensCallTheirDelegateAndCloseOnTrue()
        {
            int yes = 0, no = 0;
            MessageScreen screen = MessageScreen.ShowYesNoScreen(GlobalValueManager.main.yesNoMessage, "Quit?", "Progress is lost.", "Yes", "No",
                () => { yes++; return false; }, () => { no++; return true; });
            Assert.Equal("Quit?", screen.headerText.text);
            Assert.Equal("No", screen.noText.text);
            Button yesButton = screen.transform.Find("Yes").GetComponent<Button>();
            // A press this soon after opening is ignored, so the Yes count stays at 0 until 1.1
            // seconds have passed.
            yesButton.onClick.Invoke();
            Assert.Equal(0, yes);
            EngineLoop.RunSeconds(1.1f);
            yesButton.onClick.Invoke();
            EngineLoop.RunSeconds(1.5f);
            Assert.Equal(1, yes);
            // Yes ran but returned false, so the screen is still open.
            Assert.True(screen != null);
            screen.transform.Find("No").GetComponent<Button>().onClick.Invoke();
            EngineLoop.RunSeconds(1.5f);
            Assert.Equal(1, no);
            Assert.True(screen == null);

            int ok = 0;
            screen = MessageScreen.ShowOKScreen(GlobalValueManager.main.okMessage, "Saved", "Done.", "OK", () => { ok++; return true; });
            // An OK screen has no No text.
            Assert.Null(screen.noText);
            EngineLoop.RunSeconds(1.1f);
            // TriggerNo on an OK screen runs the OK delegate, which returns true and closes it.
            screen.TriggerNo();
            EngineLoop.RunSeconds(1.5f);
            Assert.Equal(1, ok);
            Assert.True(screen == null);
        }
    }
}
