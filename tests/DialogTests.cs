/*
 * Exercises dialog playback, choice prompts, localization tables, per-language text fixes and
 * on-screen prompts against the game's own prefabs, dialog package and tables. Before every test
 * the constructor unloads the package, resets the engine loop, sets ThoughtBubble's last spawn
 * time to zero through reflection and selects English. Static helpers build speakers, an
 * orthographic main camera, list parameters, choice nodes and a spawned player; Press,
 * SpawnPlayer, Choice, SetState and NewRecords are internal so other test classes can reuse them.
 * Most tests run a script, step EngineLoop by frames or seconds, and check component state or
 * global variables.
 */
using System.Collections.Generic;
using System.Linq;
using Oxenfree;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Graphs;

namespace Tests
{
    // Dialog, choices, localization and on-screen text, run through scripts and the game's own prefabs and tables.
    public class DialogTests
    {
        /// <summary>
        /// The package holding the lines alex_0001, jonas_0001 and alex_0002 used throughout.
        /// </summary>
        const string Pkg = "Prologue";

        public DialogTests()
        {
            Dialog.UnloadPackage(Pkg, false);
            EngineLoop.Reset();
            // As at launch: no thought bubble spawned yet at time 0.
            typeof(ThoughtBubble).GetField("_lastSpawnTime", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, 0f);
            Dialog.SetTextLanguage(SystemLanguage.English);
        }

        // A character in the scene: a Speaker named by its character key, with an Animator holding a head bone.
        static Speaker MakeSpeaker(string key, Vector3 pos)
        {
            var go = new GameObject(key);
            go.transform.position = pos;
            go.AddComponent<Animator>();
            new GameObject("Head").transform.SetParent(go.transform, false);
            // The head sits 2 units above the root. Bubbles and choices in these tests are
            // positioned from the Head transform.
            go.transform.Find("Head").localPosition = new Vector3(0, 2, 0);
            var s = go.AddComponent<Speaker>();
            s.characterName = key;
            return s;
        }

        static Camera MakeCamera()
        {
            // The tag makes this Camera.main. Unity's default orthographic size of 5 gives a
            // half-height of 5 units, which the edge test uses for its screen width.
            var go = new GameObject("Main Camera") { tag = "MainCamera" };
            go.transform.position = new Vector3(0, 0, -10);
            var cam = go.AddComponent<Camera>();
            cam.orthographic = true;
            return cam;
        }

        // A list parameter as the editor saves it: one element parameter per key, beside the element type.
        static string Keys(params string[] keys) => "{\"name\":\"lineKeys\",\"listValueType\":\"System.String\",\"value\":[" +
            string.Join(",", keys.Select((k, i) => "{\"name\":\"Elem" + i + "\",\"valueType\":\"System.String\",\"value\":\"" + k + "\"}")) + "]}";

        /// <summary>
        /// Every Subtitle in the scene. SubtitleSaying picks the first one whose text starts with
        /// the given words, or null.
        /// </summary>
        static List<Subtitle> Subtitles() => Object.FindObjectsOfType<Subtitle>().ToList();
        static Subtitle SubtitleSaying(string start) => Subtitles().FirstOrDefault(s => s.text.text.StartsWith(start));

        [Fact]
        public void ConversationPlaysLinesWithSubtitlesThenScriptGoesOn()
        {
            // Subtitles are switched on and French text selected before any speaker exists.
            SettingToggle.SetSettingStatic("subtitles_on", true);
            Dialog.SetTextLanguage(SystemLanguage.French);
            var alex = MakeSpeaker("Alex", Vector3.zero);
            var jonas = MakeSpeaker("jonas", Vector3.right);
            // LoadDlgPack loads asynchronously. PlayLines holds the script until all three lines
            // are done, and only then does SetFlag run.
            var script = Chain(new GameObject("Conversation"),
                Command("LoadDlgPack", Param("packageName", Pkg), Param("async", true)),
                Command("PlayLines", Param("package", Pkg), Keys("alex_0001", "jonas_0001", "alex_0002")),
                Command("SetFlag", Param("key", "global_x"), Param("value", true)));
            script.Run();
            // RunUntil returns true only if Alex starts within 2 seconds, so a load that never
            // finishes fails here.
            Assert.True(EngineLoop.RunUntil(() => alex.isPlaying, 2));
            var line = Dialog.GetLine(Pkg, "alex_0001");
            Assert.True(line.isLoaded);
            var audio = alex.GetComponent<AudioSource>();
            Assert.Same(line.audioClip, audio.clip);
            Assert.True(audio.isPlaying);
            var first = SubtitleSaying("Salut, Jonas.");
            Assert.NotNull(first);
            // In French the label has a space before the colon and a white colour tag around it;
            // the English label in the paused test is plain Alex:.
            Assert.Equal("Alex <color=#FFFFFF>:</color>", first.characterText.text);
            // 52 is the height of a lone subtitle. The next subtitle is expected above it.
            Assert.Equal(52f, first.rootTransform.anchoredPosition.y);

            // Jonas (case-insensitive match) starts while Alex's short line is still held for 1.5 s: stacked above it.
            Assert.True(EngineLoop.RunUntil(() => jonas.isPlaying, 2));
            Assert.False(alex.isPlaying);
            Assert.Equal(0.8f, jonas.GetComponent<AudioSource>().volume, 3);
            // Exactly two subtitles exist at this point: Alex's held one and Jonas's.
            var second = Subtitles().Single(s => s != first);
            // Unity's overloaded == treats a destroyed object as null. This checks that Alex's
            // subtitle is still alive; the later first == null checks that it has been destroyed.
            Assert.True(first != null);
            Assert.True(second.rootTransform.anchoredPosition.y > 52f);
            // 125 French characters are paged in two at a word break (limit 2 x 42), each page wrapped to two lines.
            string page1 = second.text.text;
            Assert.StartsWith("Merci.", page1);
            Assert.Contains("\n", page1);
            Assert.True(page1.Replace("\n", " ").Length <= 84);
            // 1.6 s is long enough for the page to turn and for Alex's 1.5 s hold to run out.
            EngineLoop.RunSeconds(1.6f);
            Assert.NotEqual(page1, second.text.text);
            Assert.EndsWith("minute.", second.text.text);
            Assert.True(first == null);

            // A line with no clip and no French text: English, shown for 1 + 31/15 s.
            Assert.True(EngineLoop.RunUntil(() => alex.isPlaying, 3));
            Assert.Null(alex.GetComponent<AudioSource>().clip);
            Assert.NotNull(SubtitleSaying("Come on, the beach is this way."));
            // 31 is the length of the English line, so the hold is 1 + 31/15, about 3.07 s. At 2.9
            // s the line is still playing; 0.6 s later it has ended, PlayLines has returned and
            // SetFlag has run.
            EngineLoop.RunSeconds(2.9f);
            Assert.True(alex.isPlaying);
            Assert.False(GlobalVariableManager.main.GetFlag("global_x"));
            EngineLoop.RunSeconds(0.6f);
            Assert.False(alex.isPlaying);
            Assert.True(GlobalVariableManager.main.GetFlag("global_x"));
            Assert.False(script.isBusy);
        }

        [Fact]
        public void PackageLoadsBlockingAndReloadsAfterUnload()
        {
            // A blocking load has every clip in memory when it returns, so PlayLines needs no emergency load.
            Dialog.LoadPackage(Pkg, false);
            var jonas = Dialog.GetLine(Pkg, "jonas_0001");
            Assert.True(Dialog.GetLine(Pkg, "alex_0001").isLoaded);
            Assert.True(jonas.isLoaded);
            // The 3-second length of this clip is what the bubble test waits out.
            Assert.Equal(3f, jonas.audioClip.length);
            // alex_0002 has no clip, so it does not count as loaded.
            Assert.False(Dialog.GetLine(Pkg, "alex_0002").isLoaded);
            // A line with an embedded clip loads again after an unload.
            Dialog.UnloadPackage(Pkg, false);
            // The same line object reports the unload, and reloading loads that object again.
            Assert.False(jonas.isLoaded);
            Dialog.LoadPackage(Pkg, false);
            Assert.True(jonas.isLoaded);
            Assert.Equal("jonas_0001", jonas[SystemLanguage.English].clp);
            // An unknown package gives null rather than throwing.
            Assert.Null(Dialog.GetLine("NoSuchPackage", "x"));
        }

        [Fact]
        public void SubtitleShownWhilePausedKeepsShowing()
        {
            // The subtitle is shown under a time scale of 0, so its paging must run on unscaled
            // time.
            var sub = Object.Instantiate(GlobalValueManager.main.defaultSubtitle);
            Time.timeScale = 0;
            EngineLoop.RunSeconds(1);
            // <br> splits the text into two pages. After 2.5 s with the time scale at 0, the
            // second page is showing and the canvas is still on.
            sub.Show("Paused words<br>and more words", "Alex", 4, true, Color.white);
            EngineLoop.RunSeconds(2.5f);
            Assert.True(sub.GetComponent<Canvas>().enabled);
            Assert.Equal("and more words", sub.text.text);
            Assert.Equal("Alex:", sub.characterText.text);
        }

        [Fact]
        public void TablesTranslateWithFallbacks()
        {
            var choices = LocalizationReference.GetMain("Choices");
            // Three fallbacks in turn: a French entry is used when present, a missing French entry
            // gives the English text, and a key not in the table comes back unchanged.
            Assert.Equal("Bonjour", choices.Translate("310000001", SystemLanguage.French));
            Assert.Equal("Leave me alone", choices.Translate("310000002", SystemLanguage.French));
            Assert.Equal("free text", choices.Translate("free text", SystemLanguage.French));
            Assert.Equal("أليكس", LocalizationReference.GetMain("Characters").Translate("alex", SystemLanguage.Arabic));
            Assert.Equal("Bulletin météo", LocalizationReference.GetMain("Stations").Translate("330000001", SystemLanguage.French));
            Assert.Equal("Regarder", LocalizationReference.GetMain("Interactables").Translate("320000001", SystemLanguage.French));
            Assert.Equal("Radio", LocalizationReference.GetMain("PieCharts").Translate("340000001", SystemLanguage.German));
            // An entry can exist with no English text at all.
            Assert.Null(LocalizationReference.GetMain("Labels").GetEntry("370000001")[SystemLanguage.English]);
            // The spaces around Options do not stop the lookup from matching.
            Assert.Equal("Menu_Options", LocalizationReference.GetMain("Labels").FindLocalizationWithText(SystemLanguage.English, " Options ").name);

            var images = ImageLocalizationReference.main;
            // German has no logo of its own, so the English sprite is used, while HasEntry reports
            // only languages that have their own image.
            Assert.Equal("Logo_French", images.Translate("350000001", SystemLanguage.French).name);
            Assert.Equal("Logo_English", images.Translate("350000001", SystemLanguage.German).name);
            Assert.Null(images.Translate("999", SystemLanguage.French));
            Assert.True(images.HasEntry("350000001", SystemLanguage.French));
            Assert.False(images.HasEntry("350000001", SystemLanguage.German));
            Assert.False(images.HasEntry("999", SystemLanguage.English));

            // Arabic falls back to English, and English itself has no fallback.
            Assert.Equal(SystemLanguage.English, LanguageFallback.GetFallbackFor(SystemLanguage.Arabic));
            Assert.Equal(SystemLanguage.Unknown, LanguageFallback.GetFallbackFor(SystemLanguage.English));
        }

        [Fact]
        public void ScriptFixesPerLanguage()
        {
            var text = new GameObject("Label").AddComponent<Text>();
            text.lineSpacing = 1;
            Dialog.SetTextLanguage(SystemLanguage.Arabic);
            Subtitle.SetFixedLanguageText(text, "مرحبا");
            // For Arabic, line spacing is flipped to -1. The same call with its last argument true
            // keeps 1.
            Assert.Equal(-1f, text.lineSpacing);
            Subtitle.SetFixedLanguageText(text, "مرحبا", false, true);
            Assert.Equal(1f, text.lineSpacing);
            // Left-to-right text: Latin words kept, the Arabic run fixed as one group, a double space kept.
            Assert.Equal("Hi  ﺎﻳ ﺎﺒﺣﺮﻣ ", ArabicSupport.ArabicFixer.Fix("Hi  مرحبا يا", false));

            Dialog.SetTextLanguage(SystemLanguage.Hebrew);
            // For Hebrew, the right-to-left run comes out reversed and placed in front of the name
            // or digit that came before it.
            Assert.Equal("םולש Alex", Subtitle.GetFixedLanguageText("Alex שלום"));
            Assert.Equal("םולש 1", Subtitle.GetFixedLanguageText("1 שלום"));

            Dialog.SetTextLanguage(SystemLanguage.Turkish);
            // With true the text is upper-cased using the language's rules. In Turkish, i becomes
            // dotted İ; in Greek, the accent is dropped.
            Assert.Equal("İSTANBUL", Subtitle.GetFixedLanguageText("istanbul", true));
            Assert.Equal("istanbul", Subtitle.GetFixedLanguageText("istanbul"));
            Dialog.SetTextLanguage(SystemLanguage.Greek);
            Assert.Equal("ΑΛΦΑ", Subtitle.GetFixedLanguageText("άλφα", true));
        }

        /// <summary>
        /// Holds a pad control for one frame and releases it for the next, so code that reacts on
        /// press and code that reacts on release both see a full press.
        /// </summary>
        internal static void Press(string control)
        {
            FakeInput.SetPadControl(control, 1);
            EngineLoop.RunFrame();
            FakeInput.SetPadControl(control, 0);
            EngineLoop.RunFrame();
        }

        /// <summary>
        /// A camera, a connected pad and an initialised ControlModeManager are set up before the
        /// player prefab is created. One frame then lets the player start.
        /// </summary>
        internal static PlayerCharacter SpawnPlayer()
        {
            MakeCamera();
            FakeInput.SetPadConnected(true);
            ControlModeManager.Init();
            var player = Object.Instantiate(GlobalValueManager.main.playerCharacterPrefab);
            EngineLoop.RunFrame();
            return player;
        }

        /// <summary>
        /// Always node 2, linked from entry node 1. Each port Next_X links to node 3 plus its
        /// index, so SetState ids must follow the port order. For example, "Left", "Right", "Any"
        /// go to nodes 3, 4 and 5. A limit of -1 leaves the choice open until it is cancelled.
        /// </summary>
        internal static string Choice(string left, string right, float limit, params string[] ports) =>
            Node(2, "ScriptCommandNodeContent", Command("InitiateChoice", Param("left", left), Param("right", right), Param("top", ""), Param("timeLimit", limit)),
                new[] { Port("Last", Link(1, "Next")) }.Concat(ports.Select((p, i) => Port("Next_" + p, Link(3 + i, "Last")))).ToArray());

        /// <summary>
        /// Sets global_scenestate to value when reached from node 2's port Next_ followed by from.
        /// </summary>
        internal static string SetState(int id, int value, string from) =>
            Node(id, "ScriptCommandNodeContent", Command("SetInteger", Param("key", "global_scenestate"), Param("value", value)), Port("Last", Link(2, "Next_" + from)));

        // A fresh playthrough's records.
        internal static void NewRecords() => typeof(AchievementRecords).GetField("_main", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);

        static int State => GlobalVariableManager.main.GetInt("global_scenestate");

        [Fact]
        public void ChoiceOpensOnPlayerAndScriptTakesChosenPort()
        {
            NewRecords();
            Dialog.SetTextLanguage(SystemLanguage.French);
            var player = SpawnPlayer();
            var script = Build(new GameObject("Choice"), 1,
                Node(1, "EntryNodeContent", "{}", Port("Next", Link(2, "Last"))),
                Choice("310000001", "310000002", 5, "Left", "Right", "Any"),
                SetState(3, 1, "Left"), SetState(4, 2, "Right"),
                Node(5, "ScriptCommandNodeContent", Command("SetFlag", Param("key", "global_gamestarted"), Param("value", true)), Port("Last", Link(2, "Next_Any"))));
            script.Run();
            EngineLoop.RunFrame();
            var sel = player.CurrentSelection;
            Assert.Same(player.transform.Find("Head"), sel.pivotPoint);
            Assert.Equal("Bonjour", sel.leftButton.optionText.text);
            Assert.Equal("Leave me alone", sel.rightButton.optionText.text);
            Assert.False(sel.topButton.gameObject.activeSelf);
            // A press this early is ignored, because the buttons are not ready until about 0.7 s
            // have passed.
            Press("Action2");
            Assert.Equal(SelectedChoice.None, sel.selected);
            EngineLoop.RunSeconds(0.7f);
            Assert.True(sel.rightButton.isReady);
            Press("Action2");
            Assert.Equal(SelectedChoice.Right, sel.selected);
            // Once a side is chosen, another press does not change it.
            Press("Action3");
            Assert.Equal(SelectedChoice.Right, sel.selected);
            // Both the chosen port and Any are followed: Right gives state 2, and Any sets the
            // flag.
            EngineLoop.RunFrames(2);
            Assert.Equal(2, State);
            Assert.True(GlobalVariableManager.main.GetFlag("global_gamestarted"));
            // NewRecords cleared the records, so this flag was set by this run alone.
            Assert.True(AchievementRecords.main.allChoicesTaken);
            Assert.False(script.isBusy);
            // About four seconds after the choice, its selection object has been destroyed.
            EngineLoop.RunSeconds(4.1f);
            Assert.True(sel == null);
        }

        [Fact]
        public void UnansweredChoiceTimesOutToElseAndCancelChoiceCloses()
        {
            NewRecords();
            var player = SpawnPlayer();
            var timed = Build(new GameObject("Timed"), 1,
                Node(1, "EntryNodeContent", "{}", Port("Next", Link(2, "Last"))),
                Choice("310000001", "310000003", 1, "Left", "Else"), SetState(3, 1, "Left"), SetState(4, 3, "Else"));
            timed.Run();
            // With a 1 s limit, at 0.6 s the prompt has begun to fade but is still above half
            // opacity. By 1.2 s it has timed out to Else.
            EngineLoop.RunSeconds(0.6f);
            var sel = player.CurrentSelection;
            float alpha = sel.GetComponent<CanvasGroup>().alpha;
            Assert.True(alpha < 1 && alpha > 0.5f);
            EngineLoop.RunSeconds(0.6f);
            Assert.Equal(SelectedChoice.Else, sel.selected);
            Assert.Equal(3, State);
            Assert.True(AchievementRecords.main.allChoicesSilent);

            var open = Build(new GameObject("Open"), 1,
                Node(1, "EntryNodeContent", "{}", Port("Next", Link(2, "Last"))),
                Choice("310000001", "", -1, "Else"), SetState(3, 4, "Else"));
            open.Run();
            EngineLoop.RunSeconds(2);
            Assert.True(open.isBusy);
            // CancelChoice from another script closes the open choice, which takes Else and sets
            // state 4.
            Chain(new GameObject("Cancel"), Command("CancelChoice")).Run();
            EngineLoop.RunFrames(2);
            Assert.Null(player.CurrentSelection);
            Assert.Equal(4, State);
            Assert.False(open.isBusy);
        }

        [Fact]
        public void ChoiceNearScreenEdgeIsPulledIntoViewWithTailsHidden()
        {
            var player = SpawnPlayer();
            player.transform.position = new Vector3(8.7f, 0, 0); // the head 0.19 units inside the right edge (5 x 16/9)
            Build(new GameObject("Choice"), 1, Node(1, "EntryNodeContent", "{}", Port("Next", Link(2, "Last"))),
                Choice("310000001", "310000002", -1, "Left"), SetState(3, 1, "Left")).Run();
            EngineLoop.RunFrames(3);
            var sel = player.CurrentSelection;
            var corners = new Vector3[4];
            ((RectTransform)sel.transform).GetWorldCorners(corners);
            // Every corner must lie in the viewport's x range, with a small tolerance above 1.
            foreach (var c in corners) Assert.InRange(Camera.main.WorldToViewportPoint(c).x, 0f, 1.0001f);
            // The three tails are hidden once the prompt has been pulled away from the head.
            foreach (var name in new[] { "Left", "Right", "Top" }) Assert.False(sel.transform.Find(name + "/Background/Tail").gameObject.activeSelf);
        }

        [Fact]
        public void LanguageChangeUpdatesLabelsImagesFontsAndAlignment()
        {
            var go = new GameObject("Options");
            var text = go.AddComponent<Text>();
            text.text = "Options";
            text.alignment = TextAnchor.MiddleLeft;
            go.AddComponent<FontSwapper>();
            go.AddComponent<RealignRtlLabel>();
            go.AddComponent<LocalizedLabel>().auto = true;
            var fonts = FontManager.main;
            // Before any language change, the label uses the default font.
            Assert.Same(fonts.defaultZalrilixSansFont, text.font);

            // SetTextLanguage also accepts an index into supportedLanguages, and the index is
            // stored as the text_language setting.
            int hebrew = Dialog.supportedLanguages.IndexOf(SystemLanguage.Hebrew);
            Dialog.SetTextLanguage(hebrew);
            Assert.Equal(hebrew, Dialog.GetTextLanguageIndex());
            Assert.Equal(hebrew, SettingToggle.GetIntSetting("text_language", -1));
            Assert.Equal("תויורשפא", text.text);
            // RealignRtlLabel mirrors the left alignment for right-to-left Hebrew and restores it
            // when Japanese is selected.
            Assert.Equal(TextAnchor.MiddleRight, text.alignment);
            Dialog.SetTextLanguage(SystemLanguage.Japanese);
            Assert.Equal("Options", text.text);
            Assert.Same(fonts.japaneseZalrilixSansFont, text.font);
            Assert.Equal(TextAnchor.MiddleLeft, text.alignment);
            Dialog.SetTextLanguage(SystemLanguage.French);
            Assert.Equal("Réglages", text.text);
            Assert.Same(fonts.defaultZalrilixSansFont, text.font);

            // Images pick the language's sprite when enabled; an unknown image shows its translated backup text.
            var logo = new GameObject("Logo");
            // Both image objects are built inactive, so localizationID and the backup fields are
            // set before LocalizedImage runs on enable.
            logo.SetActive(false);
            var img = logo.AddComponent<Image>();
            logo.AddComponent<LocalizedImage>().localizationID = "350000001";
            logo.SetActive(true);
            Assert.Equal("Logo_French", img.sprite.name);
            var missing = new GameObject("Missing");
            missing.SetActive(false);
            var missingImg = missing.AddComponent<Image>();
            var li = missing.AddComponent<LocalizedImage>();
            li.localizationID = "999";
            li.backupTextLocalizationCategory = "Labels";
            li.backupTextLocalizationId = "370000002";
            li.backupText = new GameObject("Backup").AddComponent<Text>();
            missing.SetActive(true);
            // No image exists for 999, so the Image is switched off and the backup text shows
            // label 370000002 in French.
            Assert.False(missingImg.enabled);
            Assert.Equal("Réglages", li.backupText.text);
        }

        [Fact]
        public void SpeakerAndThoughtBubblesFollowTheHead()
        {
            MakeCamera();
            // The prefab brings its own Speaker and Head child, and one frame lets them start.
            var jonas = Object.Instantiate(Resources.Load<GameObject>("Prefabs/Characters/Jonas"));
            jonas.transform.position = new Vector3(3, 0, 0);
            EngineLoop.RunFrame();
            var head = jonas.transform.Find("Head");
            Dialog.LoadPackage(Pkg, false);
            jonas.GetComponent<Speaker>().PlayDialog(Dialog.GetLine(Pkg, "jonas_0001"), 0);
            EngineLoop.RunFrame();
            var bubble = Object.FindObjectOfType<SpeakerBubble>();
            Assert.Same(head, bubble.pivotPoint);
            // Bubbles sit 8 units toward the camera from the head, because the camera looks along
            // +z.
            Assert.Equal(head.position - Vector3.forward * 8, bubble.transform.position);
            Assert.Equal(Color.green, bubble.bubbleImage.color);
            // The 3 s clip has ended by 3.1 s. The bubble is destroyed within about 2 s after
            // that.
            EngineLoop.RunSeconds(3.1f);
            Assert.False(jonas.GetComponent<Speaker>().isPlaying);
            EngineLoop.RunSeconds(2.1f);
            Assert.True(bubble == null);

            var go = new GameObject("Thinking");
            var script = go.AddComponent<Script>();
            int icon = script.serializedObjects.AddObjectReference(Resources.Load<Sprite>("Sprites/ThoughtIcon"));
            Chain(go, Command("ShowThoughtBubble", Param("characterID", "jonas"), Param("sprite", icon))).Run();
            EngineLoop.RunFrame();
            var thought = Object.FindObjectOfType<ThoughtBubble>();
            Assert.True(ThoughtBubble.wasSpawnedRecently);
            Assert.Equal("ThoughtIcon", thought.characterImage.sprite.name);
            Assert.Equal(head.position - Vector3.forward * 8, thought.transform.position);
            Chain(new GameObject("Stop"), Command("HideThoughtBubble", Param("characterID", "jonas"))).Run();
            EngineLoop.RunFrame();
            Assert.True(thought == null);

            // A ghost's glow and noise ease toward the levels of its voice's loudness (silence here).
            var ghost = new GameObject("Ghost");
            ghost.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Ghost"));
            var voice = ghost.AddComponent<AudioSource>();
            voice.clip = Dialog.GetLine(Pkg, "alex_0001").audioClip;
            voice.Play();
            ghost.AddComponent<SampleAnalyzer>();
            ghost.AddComponent<GhostTalk>();
            EngineLoop.RunSeconds(1);
            Assert.Equal(0.02f, ghost.GetComponent<Renderer>().material.GetFloat("_NoiseAmount"), 3);
            Assert.Equal(0.5f, ghost.GetComponent<Renderer>().material.GetFloat("_Intensity"), 2);
        }

        // A second thought replaces the first bubble, so hiding leaves none on screen.
        [Fact]
        public void ASecondThoughtReplacesTheFirstBubble()
        {
            MakeCamera();
            Object.Instantiate(Resources.Load<GameObject>("Prefabs/Characters/Jonas"));
            EngineLoop.RunFrame();
            var go = new GameObject("Thinking");
            int icon = go.AddComponent<Script>().serializedObjects.AddObjectReference(Resources.Load<Sprite>("Sprites/ThoughtIcon"));
            string show = Command("ShowThoughtBubble", Param("characterID", "jonas"), Param("sprite", icon));
            // The same command string runs twice, so the second show finds a bubble already up for
            // jonas.
            Chain(go, show, show).Run();
            EngineLoop.RunFrames(2);
            Assert.Single(Object.FindObjectsOfType<ThoughtBubble>());
            Chain(new GameObject("Stop"), Command("HideThoughtBubble", Param("characterID", "jonas"))).Run();
            EngineLoop.RunFrame();
            Assert.Empty(Object.FindObjectsOfType<ThoughtBubble>());
        }

        [Fact]
        public void PromptsFollowDistanceAndControlMode()
        {
            Dialog.SetTextLanguage(SystemLanguage.French);
            var player = SpawnPlayer();
            // The player starts 20 units away. The ranks checked below are 1 at 4 units and 2 at 1
            // unit.
            player.transform.position = new Vector3(20, 0, 0);
            var door = new GameObject("Door");
            var interactable = door.AddComponent<Interactable>();
            interactable.buttonPromptPrefab = Resources.Load<ButtonPrompt>("Prefabs/ButtonPrompt");
            // label holds a localization key, and the prompt shows its French text.
            interactable.label = "320000001";
            EngineLoop.RunFrames(2);
            var prompt = Object.FindObjectOfType<ButtonPrompt>();
            var anim = prompt.GetComponent<Animator>();
            Assert.Equal("Regarder", prompt.label);
            player.transform.position = new Vector3(4, 0, 0);
            EngineLoop.RunFrames(2);
            Assert.Equal(1, anim.GetInteger("ProximityRank"));
            player.transform.position = new Vector3(1, 0, 0);
            EngineLoop.RunFrames(2);
            Assert.Equal(2, anim.GetInteger("ProximityRank"));
            Assert.True(prompt.GetComponent<BoxCollider>().enabled);
            // The prompt sits 3 units toward the camera from the door.
            Assert.Equal(door.transform.position - Vector3.forward * 3, prompt.transform.position);

            // Controller mode: the button icon for the pad, the hint panel shown, the prompt's tap image hidden.
            var hint = new GameObject("Hint");
            var panel = new GameObject("Panel");
            hint.SetActive(false);
            hint.AddComponent<HintUI>().hintPanel = panel;
            hint.SetActive(true);
            Assert.False(panel.activeSelf);
            // A pad press switches the control mode to Controller, which shows the hint panel.
            Press("Action4");
            Assert.Equal(ControlMode.Controller, ControlModeManager.main.controlMode);
            Assert.True(panel.activeSelf);
            var icon = new GameObject("Icon");
            icon.SetActive(false);
            icon.AddComponent<Image>();
            // Built inactive so the sprite is chosen on enable. Enabling it again later chooses
            // again for the new mode.
            icon.AddComponent<ControllerButtonSprite>();
            icon.SetActive(true);
            Assert.Equal("Action1_XboxOne", icon.GetComponent<Image>().sprite.name);
            // A touch that has just begun switches to Touch mode, which hides the hint panel and
            // shows the prompt's Tap image.
            FakeInput.SetTouches(new Touch { position = Vector2.one, phase = TouchPhase.Began });
            EngineLoop.RunFrame();
            Assert.Equal(ControlMode.Touch, ControlModeManager.main.controlMode);
            Assert.False(panel.activeSelf);
            Assert.True(prompt.GetComponentsInChildren<Image>().First(i => i.name == "Tap").enabled);
            icon.SetActive(false);
            icon.SetActive(true);
            Assert.Equal("Action1_Keyboard", icon.GetComponent<Image>().sprite.name);
        }

        [Fact]
        public void TutorialAndLetterboxThroughCommands()
        {
            var player = SpawnPlayer();
            // A height of 0.5 puts the tutorial 0.5 x 5 = 2.5 units above the player and 10 toward
            // the camera, as checked after one frame.
            Chain(new GameObject("Tut"), Command("ActivateTutorial", Param("tutorial", "tut_radio"), Param("height", 0.5f), Param("targetID", ""))).Run();
            var tut = player.GetComponent<OverheadTutorial>();
            Assert.True(tut.IsEnebleTutorial);
            var ui = Object.FindObjectsOfType<TutorialAnimation>().Single();
            // Before any pad press the keyboard animation plays; the pad press below switches it
            // to the pad animation.
            Assert.Equal(Animator.StringToHash("Radio_Keyboard"), ui.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).shortNameHash);
            EngineLoop.RunFrame();
            Assert.Equal(player.transform.position + Vector3.up * 0.5f * 5 - Vector3.forward * 10, ui.transform.position);
            // Leaving a state resets the prompt's elements (ResetTutorialState).
            var pressed = ui.transform.Find("Icon/Pressed").gameObject;
            pressed.SetActive(true);
            ui.transform.Find("Icon").localScale = Vector3.one * 2;
            Press("Action4");
            Assert.Equal(Animator.StringToHash("Radio_Xbox"), ui.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).shortNameHash);
            Assert.False(pressed.activeSelf);
            Assert.Equal(Vector3.one, ui.transform.Find("Icon").localScale);
            Chain(new GameObject("EndTut"), Command("EndTutorial")).Run();
            // EndTutorial takes effect during Run, with no frame stepped.
            Assert.False(tut.IsEnebleTutorial);

            Assert.False(Letterbox.isEngaged);
            Chain(new GameObject("Box"), Command("EngageLetterbox", Param("enable", true))).Run();
            Assert.True(Letterbox.isEngaged);
            Assert.True(Letterbox.main.GetComponent<Animator>().GetBool("Engaged"));
            // LetterboxMode with on set to false releases what EngageLetterbox engaged.
            Chain(new GameObject("Unbox"), Command("LetterboxMode", Param("on", false), Param("cam", 0))).Run();
            Assert.False(Letterbox.isEngaged);
        }

        [Fact]
        public void SignpostDialogueBoxAndAutoSelector()
        {
            var player = SpawnPlayer();
            var post = new GameObject("Signpost");
            post.transform.position = new Vector3(10, 0, 0);
            var sign = new GameObject("Sign");
            sign.transform.SetParent(post.transform, false);
            var anim = sign.AddComponent<Animator>();
            post.AddComponent<Signpost>();
            EngineLoop.RunFrame();
            Assert.False(anim.GetBool("open"));
            // The post is at x = 10. The sign is open 2 units away and still open at 3.1, and it
            // is closed again 10 units away.
            player.transform.position = new Vector3(8, 0, 0);
            EngineLoop.RunFrame();
            Assert.True(anim.GetBool("open"));
            player.transform.position = new Vector3(6.9f, 0, 0);
            EngineLoop.RunFrame();
            Assert.True(anim.GetBool("open"));
            player.transform.position = new Vector3(0, 0, 0);
            EngineLoop.RunFrame();
            Assert.False(anim.GetBool("open"));

            var box = Object.Instantiate(GlobalValueManager.main.defaultDialog);
            // The box is hidden first, so Show has to bring it back from hidden.
            box.Hide();
            box.Show("Is anyone there?");
            Assert.True(box.gameObject.activeSelf);
            Assert.Equal("Is anyone there?", box.text.text);

            // Three options with no input. The AutoDialogSelector with a one-second offset picks
            // Top after 1.1 s.
            var sel = player.InitiateChoice("A", "B", "C");
            sel.gameObject.AddComponent<AutoDialogSelector>().SecondsOffset = 1;
            EngineLoop.RunSeconds(1.1f);
            Assert.Equal(SelectedChoice.Top, sel.selected);
        }
    }
}
