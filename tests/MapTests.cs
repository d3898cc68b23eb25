/*
 * Tests for the map and the systems around it: opening and closing through the player and through
 * script commands, map commands whose state carries over to each new map instance, click to full
 * screen with pinch zoom, and photos, secrets and notes unlocked by script commands. Tap presses
 * and releases a key over two frames. Run executes a chain of commands on a fresh Script and gives
 * them three frames. Several tests round-trip a manager's state through SaveStateToJSON,
 * ResetState and LoadStateFromJSON to show the state is saved.
 */
using Oxenfree;
using Oxenfree.Shared;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Tests.Graphs;

namespace Tests;

public class MapTests
{
    public MapTests() { EngineLoop.Reset(); }

    static void Tap(KeyCode key) { FakeInput.PressKey(key); EngineLoop.RunFrame(); FakeInput.ReleaseKey(key); EngineLoop.RunFrame(); }

    static void Run(params string[] commands) { Chain(new GameObject("Script"), commands).Run(); EngineLoop.RunFrames(3); }

    static Map NewMap() => Object.Instantiate(Resources.Load<GameObject>("Prefabs/Map")).GetComponent<Map>();

    static GameObject Child(Map map, string path) => map.transform.Find(path).gameObject;

    // The player's toggleMap opens the map: time and audio stop and the player's actions are off, so the Map's own
    // toggle closes it again once the opening is over.
    [Fact]
    public void ToggleMapOpensAndClosesTheMapThroughThePlayer()
    {
        NavScene.Floor(); NavScene.MainCamera();
        var player = NavScene.Player(new Vector3(2, 0, 2));
        Assert.False(player.isMapShowed);

        Tap(KeyCode.E);
        Assert.True(player.isMapShowed && AudioListener.pause);
        // Opening pauses time. Later waits use EngineLoop.RunSeconds, and the test still expects
        // the close to complete while time is stopped.
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Object.FindObjectOfType<Map>().GetComponent<Animator>().GetBool("Open"));
        Tap(KeyCode.E);
        Assert.True(player.isMapShowed);

        EngineLoop.RunSeconds(0.4f);
        // After 0.4 s the Map's own toggle clears Open, and 0.6 s later the player shows no map
        // and time and audio are back.
        Tap(KeyCode.LeftControl);
        Assert.False(Object.FindObjectOfType<Map>().GetComponent<Animator>().GetBool("Open"));
        EngineLoop.RunSeconds(0.6f);
        Assert.False(player.isMapShowed);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(AudioListener.pause);
    }

    // ShowMap opens and closes without input; EnableMapInput(false) closes it and keeps the toggle and the pause
    // map's root (ActivateMapRoot) off until it is enabled again.
    [Fact]
    public void ShowMapAndEnableMapInputCommands()
    {
        NavScene.Floor(); NavScene.MainCamera();
        var player = NavScene.Player(new Vector3(2, 0, 2));
        var pauseMap = new GameObject("PauseMap");
        var root = new GameObject("MapRoot"); root.SetActive(false);
        InputTests.Set(root.AddComponent<ActivateMapRoot>(), "_map", pauseMap);

        Run(Command("ShowMap", Param("on", true)));
        Assert.True(player.isMapShowed);
        EngineLoop.RunSeconds(0.4f);
        // Turning map input off also closes a map that is open.
        Run(Command("EnableMapInput", Param("on", false)));
        EngineLoop.RunSeconds(0.6f);
        Assert.False(player.isMapShowed);
        Tap(KeyCode.E);
        // The root is activated only after input is off, then deactivated again, so the activation
        // after input returns is a fresh one and it shows the pause map.
        root.SetActive(true);
        Assert.False(player.isMapShowed || pauseMap.activeSelf);
        root.SetActive(false);

        Run(Command("EnableMapInput", Param("on", true)));
        root.SetActive(true);
        Assert.True(pauseMap.activeSelf);
        Tap(KeyCode.E);
        Assert.True(player.isMapShowed);
    }

    // The map commands keep their state over map prefabs: each new map shows the goal, the writings (the latest
    // scratched out), the characters with an icon at their places, and the blockades; clearing takes them off.
    [Fact]
    public void MapCommandsShowOnEveryNewMap()
    {
        Run(Command("SetGoal", Param("scene", "Beach"), Param("goalTextKey", "map_find_clarissa")),
            Command("EnableMapWriting", Param("goalTextKey", "map_go_home")),
            Command("ScratchOutLatestWriting"),
            Command("SetCharacterLocation", Param("characterID", "jonas"), Param("scene", "Beach")),
            Command("SetCharacterLocation", Param("characterID", "nobody"), Param("scene", "ParkingLot")),
            Command("AddBlockade", Param("scene", "ParkingLot")));

        // The first map is destroyed before the second is made, showing the state lives outside
        // any one map instance.
        var first = NewMap();
        Object.Destroy(first.gameObject);
        EngineLoop.RunFrame();
        var map = NewMap();
        Assert.True(Child(map, "Content/Beach/Highlight").activeSelf);
        var marker = Child(map, "Content/Beach/Locator1");
        Assert.True(marker.activeSelf);
        Assert.Same(Resources.Load<Sprite>("Sprites/Map/Jonas"), marker.GetComponent<Image>().sprite);
        // No locator shows at ParkingLot for "nobody", only Jonas at Beach, and the one MapLocator
        // under the map is the ParkingLot blockade.
        Assert.False(Child(map, "Content/ParkingLot/Locator1").activeSelf);
        var blockade = map.GetComponentInChildren<MapLocator>();
        Assert.Equal(Child(map, "Content/ParkingLot").transform.position, blockade.transform.position);
        // Line1 holds the goal text and stays unscratched. ScratchOutLatestWriting marked Line2,
        // the writing added last.
        Assert.Equal("map_find_clarissa", Child(map, "Writing/Line1").GetComponent<LocalizedLabel>().localizationID);
        Assert.True(Child(map, "Writing/Line1").activeSelf);
        Assert.False(Child(map, "Writing/Line1/Scratch").activeSelf);
        Assert.True(Child(map, "Writing/Line2/Scratch").activeSelf);

        Run(Command("ClearGoal"), Command("ClearCharacterLocation", Param("characterID", "jonas")),
            Command("RemoveBlockade", Param("scene", "ParkingLot")), Command("SetGoal", Param("scene", "ParkingLot")));
        // Toggling the map off and on makes it read the changed state again, without making a new
        // map.
        map.gameObject.SetActive(false);
        map.gameObject.SetActive(true);
        EngineLoop.RunFrame();
        Assert.False(Child(map, "Content/Beach/Highlight").activeSelf);
        Assert.True(Child(map, "Content/ParkingLot/Highlight").activeSelf);
        Assert.False(marker.activeSelf);
        Assert.Null(map.GetComponentInChildren<MapLocator>());
        // The goal set just before is cleared, so no goal is left set afterwards.
        Run(Command("ClearGoal"));
    }

    // A click without movement switches the map to full screen, where two fingers spreading zoom it, clamped, with the
    // scroll off; a second click eases it back to its small size. A MapToggleMessage resets the pan.
    [Fact]
    public void ClickToFullScreenPinchZoomAndPanReset()
    {
        var map = NewMap();
        var zoom = map.GetComponent<MapZoom>();
        var content = (RectTransform)map.transform.Find("Content");
        void Click()
        {
            var data = new PointerEventData(EventSystem.current);
            ExecuteEvents.Execute(map.gameObject, data, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.Execute(map.gameObject, data, ExecuteEvents.pointerUpHandler);
            // A second of waiting lets the switch to full screen or back finish before the checks.
            EngineLoop.RunSeconds(1);
        }
        Click();
        Assert.True(zoom.IsFullScreen);
        Assert.True(Child(map, "Minimize").activeSelf);
        Assert.False(Child(map, "Maximize").activeSelf);
        Assert.Equal(1.1f, content.localScale.x, 2);
        void Spread(float d)
        {
            // Two fingers 100 px apart move outward by d each. From 1.1 a spread of 0.2 gives 1.3,
            // and a spread of 2 stops at the upper limit of 2.
            FakeInput.SetTouches(new Touch { fingerId = 0, position = new Vector2(100, 100), deltaPosition = new Vector2(-d, 0) },
                new Touch { fingerId = 1, position = new Vector2(200, 100), deltaPosition = new Vector2(d, 0) });
            EngineLoop.RunFrame();
        }
        Spread(0.2f);
        Assert.Equal(1.3f, content.localScale.x, 2);
        Assert.False(map.GetComponent<ScrollRect>().enabled);
        Spread(2f);
        Assert.Equal(2f, content.localScale.x, 3);
        // Lifting both fingers gives scrolling back.
        FakeInput.SetTouches();
        EngineLoop.RunFrame();
        Assert.True(map.GetComponent<ScrollRect>().enabled);
        Click();
        Assert.False(zoom.IsFullScreen);
        Assert.True(Child(map, "Maximize").activeSelf);
        Assert.Equal(zoom.defaultZoom, content.localScale.x, 2);

        content.anchoredPosition = new Vector2(40, -30);
        // The toggle message puts the content back at zero position and unit scale.
        content.GetComponent<MapPanZoom>().OnMapToggle(new MapToggleMessage());
        Assert.Equal(Vector2.zero, content.anchoredPosition);
        Assert.Equal(Vector3.one, content.localScale);
    }
    // UnlockPhoto takes the photo, keeps it in the saved state and shows the notification on the main canvas for 8 s.
    [Fact]
    public void UnlockPhotoTakesKeepsAndNotifies()
    {
        Run(Command("UnlockPhoto", Param("photoName", "Polaroid_01"), Param("notify", true)));
        Assert.True(PolaroidManager.GetIsPhotoTaken("Polaroid_01"));
        Assert.Equal("Polaroid_01", PolaroidManager.currentPolaroid);
        // The notification is looked up by its instance name under the main canvas.
        var note = MainCanvas.main.transform.Find("PhotoNotification(Clone)");
        Assert.NotNull(note);
        var saveable = (ISaveable)typeof(PolaroidManager).GetField("_main", (System.Reflection.BindingFlags)40).GetValue(null);
        string json = saveable.SaveStateToJSON();
        saveable.ResetState();
        Assert.False(PolaroidManager.GetIsPhotoTaken("Polaroid_01"));
        saveable.LoadStateFromJSON(json);
        Assert.True(PolaroidManager.GetIsPhotoTaken("Polaroid_01"));
        EngineLoop.RunSeconds(8.1f);
        // Using == null matches Unity's check for destroyed objects; Assert.Null would miss a
        // destroyed object whose C# reference remains.
        Assert.True(note == null);
    }

    // PolaroidModule shows itself or its opposite as its conditions say when it wakes.
    [Fact]
    public void PolaroidModuleFollowsItsConditions()
    {
        PolaroidModule Module(bool flag)
        {
            // The flag is set before the module is activated, so the check run on activation sees
            // it. A None condition in extraConditions does not block showing.
            GlobalVariableManager.main.Set<bool>("global_gamestarted", flag);
            var go = new GameObject("Module"); go.SetActive(false);
            var m = go.AddComponent<PolaroidModule>();
            m.condition = new NestedTriggerCondition { flagName = "global_gamestarted" };
            m.extraConditions.Add(new NestedTriggerCondition { conditionType = ConditionType.None });
            m.opposite = new GameObject("Opposite");
            go.SetActive(true);
            return m;
        }
        var shown = Module(true);
        Assert.True(shown.gameObject.activeSelf); Assert.False(shown.opposite.activeSelf);
        var hidden = Module(false);
        Assert.False(hidden.gameObject.activeSelf); Assert.True(hidden.opposite.activeSelf);
    }

    // TakePhotoState: after its delay the snap plays and the flash appears at the right hand, its light facing
    // back at the character for a selfie; the flash is gone 2 s later.
    [Fact]
    public void TakePhotoFlashesAtTheHand()
    {
        var character = new GameObject("Character", typeof(AudioSource));
        var animator = character.AddComponent<Animator>();
        animator.stateMachineBehaviours.Add(Resources.Load<StateMachineBehaviour>("Animators/TakePhoto"));
        var hand = new GameObject("RightHand").transform;
        hand.SetParent(character.transform); hand.position = new Vector3(1, 2, 3);
        animator.Play("TakePhoto");
        // At 0.9 s there is no light yet, and by 1.1 s one exists under an object at the hand's
        // position, with its rotation looking opposite the character's forward.
        EngineLoop.RunSeconds(0.9f);
        Assert.Null(Object.FindObjectOfType<Light>());
        EngineLoop.RunSeconds(0.2f);
        var light = Object.FindObjectOfType<Light>();
        Assert.Equal(hand.position, light.transform.parent.position);
        Assert.Equal(Quaternion.LookRotation(-character.transform.forward), light.transform.rotation);
        Assert.True(character.GetComponent<AudioSource>().isPlaying);
        EngineLoop.RunSeconds(2.1f);
        Assert.Null(Object.FindObjectOfType<Light>());
    }

    // Secrets: unlocked once each, kept in the save, the Steam stat holding the count; the rock pile and the count
    // labels follow.
    [Fact]
    public void SecretsUnlockCountAndShow()
    {
        // ResetState clears secrets left by earlier tests, so the counts start from zero.
        Steamworks.SteamAPI.Init();
        SecretManager.main.ResetState();
        var counter = InputTests.Make<SetTextToSecretCount>("Secrets", c => { c.rootSecretsObject = new GameObject("Root");
            c.secretsText = new GameObject("N").AddComponent<Text>(); c.totalSecretsText = new GameObject("Total").AddComponent<Text>(); });
        // With no secrets unlocked the counter's root stays hidden. The counter is then
        // deactivated, so its later activation counts again.
        Assert.False(counter.rootSecretsObject.activeSelf);
        counter.gameObject.SetActive(false);

        // secret_01 is unlocked twice but counted once, so both the unlocked count and the stat
        // are 2.
        Run(Command("UnlockSecret", Param("secretID", "secret_01")), Command("UnlockSecret", Param("secretID", "secret_01")),
            Command("UnlockSecret", Param("secretID", "secret_02")));
        Assert.True(StaticScriptCommands.IsSecretUnlocked("secret_02"));
        Assert.False(StaticScriptCommands.IsSecretUnlocked("secret_03"));
        Assert.True(Steamworks.SteamUserStats.GetStat("SecretFound", out int stat));
        Assert.Equal(2, stat);
        string json = SecretManager.main.SaveStateToJSON();
        SecretManager.main.ResetState();
        SecretManager.main.LoadStateFromJSON(json);
        Assert.Equal(2, SecretManager.main.GetUnlockedSecretCount());

        counter.gameObject.SetActive(true);
        Assert.True(counter.rootSecretsObject.activeSelf);
        Assert.Equal("2", counter.secretsText.text);
        Assert.Equal("/12", counter.totalSecretsText.text);

        // A Secret whose id is unlocked shows its rock pile, turns off its radio trigger and hides
        // its glitch effect on its first frame.
        var secret = new GameObject("Secret").AddComponent<Secret>();
        secret.secretID = "secret_02"; secret.rockPile = new GameObject("Rocks"); secret.rockPile.SetActive(false);
        secret.glitchEffect = new GameObject("Glitch"); secret.radioTrigger = secret.gameObject.AddComponent<RadioTrigger>();
        EngineLoop.RunFrame();
        Assert.True(secret.rockPile.activeSelf);
        Assert.False(secret.radioTrigger.enabled);
        Assert.False(secret.glitchEffect.activeSelf);
    }

    // UnlockNote keeps the note and shows its page over a paused game, with its audio; the player's input waits
    // while the screen is up, and resuming fades it out and gives time back.
    [Fact]
    public void UnlockNoteShowsTheNoteAndPausesUntilResume()
    {
        var prefab = Resources.Load<NotesScreen>("Prefabs/NotesScreen");
        var owner = new GameObject("Script", typeof(Script));
        // The screen prefab is an asset, registered on the Script through NavScene.Ref so that the
        // command's parameter can reach it.
        int id = NavScene.Ref(owner.GetComponent<Script>(), prefab);
        Chain(owner, Command("UnlockNote", Param("noteID", "note_01"), Param("screenPrefab", id))).Run();
        EngineLoop.RunFrames(2);
        Assert.True(StaticScriptCommands.IsNoteUnlocked("note_01"));
        Assert.False(StaticScriptCommands.IsNoteUnlocked("note_02"));
        var screen = Object.FindObjectOfType<NotesScreen>();
        // Only the page named for the unlocked note shows.
        Assert.True(screen.transform.Find("Note_01").gameObject.activeSelf);
        Assert.False(screen.transform.Find("Note_02").gameObject.activeSelf);
        Assert.True(screen.noteAudio.isPlaying);
        Assert.True(NotesScreen.isScreenUp);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(AudioListener.pause);

        screen.transform.Find("Resume").GetComponent<Button>().onClick.Invoke();
        // The 0.4 s fade after Resume ends with the screen destroyed and the pause lifted.
        EngineLoop.RunSeconds(0.4f);
        Assert.True(screen == null);
        Assert.False(NotesScreen.isScreenUp);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(AudioListener.pause);
    }
}
