/*
 * Tests of the script graph runtime. Graphs are built from nodes with Build, Node, Port and Link,
 * or with Chain for a straight line of commands, and each link is written on both of its ends.
 * They are started with Run or an entry point. EngineLoop advances frames and seconds so that
 * waits, pauses, stops and channel rules can be watched over time. ScriptFixture.Reset runs before
 * each test; ToolingTests cover components that fire scripts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static Tests.Graphs;

namespace Tests
{
    // Script graphs run through Script, ScriptThread, ScriptCommand and the ports, as the game runs them.
    public class ScriptTests
    {
        /// <summary>
        /// This runs before every test so that variables, channels and the open profile start
        /// empty.
        /// </summary>
        public ScriptTests() { ScriptFixture.Reset(); }

        static GlobalVariableManager Vars => GlobalVariableManager.main;
        /// <summary>
        /// This forces serialization and reads the private _serializedGraphList, the graph's stored
        /// form. It is a list of strings, one per node, which the Single filter below relies on.
        /// </summary>
        static List<string> SavedList(Script s) { s.graph.OnBeforeSerialize(); return (List<string>)typeof(SerializableGraph).GetField("_serializedGraphList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(s.graph); }

        [Fact]
        public void RunExecutesCommandsInOrderWithDataPortsAndCompletesOnce()
        {
            var go = new GameObject("Intro");
            // Node 1 is the entry. Node 2 sets scenestate from the arithmetic node 5, which uses
            // ariType 0 on the values 2 and 3 from nodes 6 and 7. Node 3 waits 0.5 s and node 4
            // adds 10. Node 8 is linked to nothing and names an unknown command.
            var script = Build(go, 1,
                Node(1, "EntryNodeContent", "{}", Port("Next", Link(2, "Last"))),
                Node(2, "ScriptCommandNodeContent", Command("SetInteger", Param("key", "global_scenestate"), Param("value", 0)),
                    Port("Last", Link(1, "Next")), Port("Next", Link(3, "Last")), Port("value", Link(5, "Return"))),
                Node(3, "ScriptCommandNodeContent", Command("Wait", Param("time", 0.5f)), Port("Last", Link(2, "Next")), Port("Next", Link(4, "Last"))),
                Node(4, "ScriptCommandNodeContent", Command("IncrementInteger", Param("key", "global_scenestate"), Param("increment", 10)), Port("Last", Link(3, "Next"))),
                Node(5, "ArithmeticNodeContent", "{\"ariType\":0}", Port("Return", Link(2, "value")), Port("LeftInput", Link(6, "Return")), Port("RightInput", Link(7, "Return"))),
                Node(6, "ScriptCommandNodeContent", Command("Integer", Param("value", 2)), Port("Return", Link(5, "LeftInput"))),
                Node(7, "ScriptCommandNodeContent", Command("Integer", Param("value", 3)), Port("Return", Link(5, "RightInput"))),
                Node(8, "ScriptCommandNodeContent", Command("NoSuchCommand", Param("x", 1)), Port("Last")));
            int completed = 0;
            script.onComplete += () => completed++;

            script.Run();
            EngineLoop.RunFrame();
            // After one frame SetInteger has run with 2 + 3 = 5, and the script is held on the
            // Wait, so it is still busy.
            Assert.Equal(5, Vars.GetInt("global_scenestate"));
            Assert.True(script.isBusy);
            EngineLoop.RunSeconds(1);
            // One more second ends the Wait, IncrementInteger makes 5 + 10 = 15, and onComplete
            // fires exactly once.
            Assert.Equal(15, Vars.GetInt("global_scenestate"));
            Assert.False(script.isBusy);
            Assert.Equal(1, completed);

            // A node whose command can't be found loads as UndefinedNodeContent and keeps its data through save and load.
            Assert.IsType<UndefinedNodeContent>(script.graph.GetNode(8).content);
            var again = new GameObject("Copy").AddComponent<Script>();
            // The saved list is copied into a fresh Script and deserialized, the way a load from
            // disk does it.
            typeof(SerializableGraph).GetField("_serializedGraphList", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(again.graph, SavedList(script).ToList());
            again.graph.OnAfterDeserialize();
            Assert.Contains("NoSuchCommand", SavedList(again).Single(n => n.Contains("UndefinedNodeContent")));

            // A stored node that can't be read at all fails the load, and saving keeps the stored list as it was.
            var stored = new List<string> { "" }.Concat(SavedList(script)).ToList();
            var broken = new GameObject("Broken").AddComponent<Script>();
            // A copy goes into the graph, so the comparison below is made against an untouched
            // list.
            typeof(SerializableGraph).GetField("_serializedGraphList", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(broken.graph, stored.ToList());
            broken.graph.OnAfterDeserialize();
            // Saving after the failed load must give back the stored list unchanged, so nothing of
            // the stored data is lost.
            Assert.Equal(stored, SavedList(broken));
        }

        [Fact]
        public void SynchronousRunCompletesOnce()
        {
            var script = Chain(new GameObject("Quick"), Command("SetFlag", Param("key", "global_gamestarted"), Param("value", true)));
            int completed = 0;
            script.onComplete += () => completed++;
            // No command in the chain waits, so the whole chain runs inside Run, and the flag and
            // the completion are visible without advancing a frame.
            script.Run();
            Assert.True(Vars.GetFlag("global_gamestarted"));
            Assert.Equal(1, completed);
            // Stopping it once it has finished changes nothing.
            script.Stop();
            Assert.Equal(1, completed);
        }

        [Fact]
        public void FlowCommandResultIsReadFromItsReturnPort()
        {
            var other = Chain(new GameObject("Other"), Command("Wait", Param("time", 5f)));
            var go = new GameObject("Checker");
            var script = go.AddComponent<Script>();
            // Other is added to this Script's own object table, and the returned id is what the
            // script parameters of IsScriptRunning and StopScript hold.
            int id = script.serializedObjects.AddObjectReference(other);
            // Node 2 asks whether Other is running, node 3 hard-stops Other, and node 4 takes its
            // value from node 2's Return port.
            Build(go, 1,
                Node(1, "EntryNodeContent", "{}", Port("Next", Link(2, "Last"))),
                Node(2, "ScriptCommandNodeContent", Command("IsScriptRunning", Param("script", id)), Port("Last", Link(1, "Next")), Port("Next", Link(3, "Last")), Port("Return", Link(4, "value"))),
                Node(3, "ScriptCommandNodeContent", Command("StopScript", Param("script", id), Param("soft", false)), Port("Last", Link(2, "Next")), Port("Next", Link(4, "Last"))),
                Node(4, "ScriptCommandNodeContent", Command("SetFlag", Param("key", "global_isdemo"), Param("value", false)), Port("Last", Link(3, "Next")), Port("value", Link(2, "Return"))));
            other.Run();
            script.Run();
            EngineLoop.RunFrames(2);
            Assert.False(other.isBusy);
            // IsScriptRunning ran while Other was busy; SetFlag must get that stored result, not a fresh call.
            Assert.True(Vars.GetFlag("global_isdemo"));
        }

        [Fact]
        public void ParallelPortsStartByNameAndByIndex()
        {
            // RemoteChoiceSplit on question 2 reads choice2, so this answer sends the flow out of
            // port Next_Answer 2.
            SocialDBTable.instance.choice2.choiceValue = 2;
            var go = new GameObject("Branches");
            // lineKeys is a list parameter with two keys, and PlayLines gets one numbered port per
            // line, Next_0 and Next_1.
            var lines = "{\"name\":\"lineKeys\",\"listValueType\":\"System.String\",\"value\":[" +
                "{\"name\":\"Elem0\",\"value\":\"a\",\"valueType\":\"System.String\"},{\"name\":\"Elem1\",\"value\":\"b\",\"valueType\":\"System.String\"}]}";
            var script = Build(go, 1,
                Node(1, "EntryNodeContent", "{}", Port("Next", Link(2, "Last"), Link(5, "Last"))),
                Node(2, "ScriptCommandNodeContent", Command("RemoteChoiceSplit", Param("question", 2)), Port("Last", Link(1, "Next")), Port("Next_Answer 1", Link(3, "Last")), Port("Next_Answer 2", Link(4, "Last"))),
                Node(3, "ScriptCommandNodeContent", Command("SetString", Param("key", "global_progress"), Param("value", "one")), Port("Last", Link(2, "Next_Answer 1"))),
                Node(4, "ScriptCommandNodeContent", Command("SetString", Param("key", "global_progress"), Param("value", "two")), Port("Last", Link(2, "Next_Answer 2"))),
                Node(5, "ScriptCommandNodeContent", Command("PlayLines", Param("package", "nopackage"), lines), Port("Last", Link(1, "Next")), Port("Next_0", Link(6, "Last")), Port("Next_1", Link(7, "Last"))),
                Node(6, "ScriptCommandNodeContent", Command("IncrementInteger", Param("key", "global_scenestate"), Param("increment", 1)), Port("Last", Link(5, "Next_0"))),
                Node(7, "ScriptCommandNodeContent", Command("IncrementInteger", Param("key", "global_scenestate"), Param("increment", 10)), Port("Last", Link(5, "Next_1"))));
            script.Run();
            EngineLoop.RunSeconds(3);
            Assert.Equal("two", Vars.GetString("global_progress"));
            // Each line port fires once, which gives 1 + 10 = 11, and the whole graph then
            // finishes.
            Assert.Equal(11, Vars.GetInt("global_scenestate"));
            Assert.False(script.isBusy);
        }

        /// <summary>
        /// A shared graph with three entries. The main entry waits 0.5 s and then adds 1. The
        /// custom entry door sets progress to door. The Exited trigger entry sets progress to left.
        /// </summary>
        static Script EntryGraph(GameObject go) => Build(go, 1,
            Node(1, "EntryNodeContent", "{}", Port("Next", Link(2, "Last"))),
            Node(2, "ScriptCommandNodeContent", Command("Wait", Param("time", 0.5f)), Port("Last", Link(1, "Next")), Port("Next", Link(3, "Last"))),
            Node(3, "ScriptCommandNodeContent", Command("IncrementInteger", Param("key", "global_scenestate"), Param("increment", 1)), Port("Last", Link(2, "Next"))),
            Node(10, "CustomEntryNodeContent", "{\"entryKey\":\"door\"}", Port("Next", Link(11, "Last"))),
            Node(11, "ScriptCommandNodeContent", Command("SetString", Param("key", "global_progress"), Param("value", "door")), Port("Last", Link(10, "Next"))),
            Node(20, "OnTriggerTypeEntryNodeContent", "{\"entryType\":" + (int)TriggerState.Exited + "}", Port("Next", Link(21, "Last"))),
            Node(21, "ScriptCommandNodeContent", Command("SetString", Param("key", "global_progress"), Param("value", "left")), Port("Last", Link(20, "Next"))));

        [Fact]
        public void EntryPointsStopPauseResumeAndMultipleCalls()
        {
            var script = EntryGraph(new GameObject("Control"));
            Assert.True(script.RunFromEntryPoint("door"));
            // No custom entry has the key window, so the call returns false and nothing runs.
            Assert.False(script.RunFromEntryPoint("window"));
            Assert.Equal("door", Vars.GetString("global_progress"));
            Assert.True(script.RunFromTriggerType(TriggerState.Exited));
            Assert.Equal("left", Vars.GetString("global_progress"));
            // No trigger entry exists for Stayed.
            Assert.False(script.RunFromTriggerType(TriggerState.Stayed));

            // Soft stop: the running command ends on its own, nothing after it runs.
            script.Run();
            script.Stop(true);
            Assert.True(script.isCancelling && script.isBusy);
            EngineLoop.RunSeconds(1);
            Assert.False(script.isBusy);
            // The increment after the Wait never ran.
            Assert.Equal(0, Vars.GetInt("global_scenestate"));

            // Hard stop: idle at once.
            script.Run();
            script.Stop(false);
            Assert.False(script.isBusy);
            EngineLoop.RunSeconds(1);
            Assert.Equal(0, Vars.GetInt("global_scenestate"));

            // Hard pause stops the command; Resume runs it again and the graph goes on.
            script.Run();
            script.Pause(false);
            EngineLoop.RunSeconds(1);
            // While hard-paused, passing time does not finish the Wait.
            Assert.Equal(0, Vars.GetInt("global_scenestate"));
            script.Resume();
            EngineLoop.RunSeconds(1);
            // After Resume the Wait runs again for 0.5 s and then adds 1, giving 0 + 1 = 1.
            Assert.Equal(1, Vars.GetInt("global_scenestate"));

            // Soft pause: the command finishes meanwhile, and Resume goes on at once without running it again.
            script.Run();
            script.Pause();
            EngineLoop.RunSeconds(1);
            script.Resume();
            // The increment runs inside Resume, so it is 1 + 1 = 2 without advancing a frame.
            Assert.Equal(2, Vars.GetInt("global_scenestate"));
            Assert.False(script.isBusy);

            // A soft stop after a hard pause leaves it idle: the stopped command won't report in.
            script.Run();
            script.Pause(false);
            script.Stop();
            Assert.False(script.isBusy);

            // A busy script ignores Run unless allowMultipleCalls is set.
            script.Run(); script.Run();
            EngineLoop.RunSeconds(1);
            Assert.Equal(3, Vars.GetInt("global_scenestate"));
            script.allowMultipleCalls = true;
            // With allowMultipleCalls both runs go through, giving 3 + 2 = 5.
            script.Run(); script.Run();
            EngineLoop.RunSeconds(1);
            Assert.Equal(5, Vars.GetInt("global_scenestate"));
            // A run from another entry keeps the first run's command tracked: still busy, and the graph goes on after it.
            script.Run(); script.RunFromEntryPoint("door");
            Assert.True(script.isBusy);
            EngineLoop.RunSeconds(1);
            Assert.Equal(6, Vars.GetInt("global_scenestate"));
        }

        [Fact]
        public void StopReachesTheRunningCommand()
        {
            Oxenfree.Dialog.UnloadPackage("Prologue", false);
            Oxenfree.Dialog.SetTextLanguage(SystemLanguage.English);
            // This local helper makes a Speaker whose characterName is the given key. The test
            // watches isPlaying on each speaker to see which line is playing.
            Speaker Talker(string key) { var s = new GameObject(key).AddComponent<Speaker>(); s.characterName = key; return s; }
            var jonas = Talker("jonas"); var alex = Talker("alex");
            var lines = "{\"name\":\"lineKeys\",\"listValueType\":\"System.String\",\"value\":[" +
                "{\"name\":\"Elem0\",\"value\":\"jonas_0001\",\"valueType\":\"System.String\"},{\"name\":\"Elem1\",\"value\":\"alex_0001\",\"valueType\":\"System.String\"}]}";
            var script = Build(new GameObject("Lines"), 1,
                Node(1, "EntryNodeContent", "{}", Port("Next", Link(2, "Last"))),
                Node(2, "ScriptCommandNodeContent", Command("PlayLines", Param("package", "Prologue"), lines), Port("Last", Link(1, "Next")), Port("Next_0", Link(3, "Last")), Port("Next_1", Link(4, "Last"))),
                Node(3, "ScriptCommandNodeContent", Command("IncrementInteger", Param("key", "global_scenestate"), Param("increment", 1)), Port("Last", Link(2, "Next_0"))),
                Node(4, "ScriptCommandNodeContent", Command("IncrementInteger", Param("key", "global_scenestate"), Param("increment", 10)), Port("Last", Link(2, "Next_1"))));
            int completed = 0;
            script.onComplete += () => completed++;

            // Soft stop mid-line: the 3 s line plays out, then PlayLines reads isCancelled and ends before the next line.
            script.Run();
            // RunUntil advances the loop until the condition holds or the time limit passes, and
            // returns whether it held.
            Assert.True(EngineLoop.RunUntil(() => jonas.isPlaying, 2));
            script.Stop(true);
            EngineLoop.RunSeconds(1);
            Assert.True(jonas.isPlaying && script.isBusy);
            Assert.False(EngineLoop.RunUntil(() => alex.isPlaying, 5));
            Assert.False(script.isBusy);
            Assert.Equal(1, completed);
            // Only the Next_0 branch ran (+1), so the port of the played line fires and the port
            // of the unplayed line does not.
            Assert.Equal(1, Vars.GetInt("global_scenestate"));

            // Hard stop: the line is cut and the script is idle at once.
            script.Run();
            Assert.True(EngineLoop.RunUntil(() => jonas.isPlaying, 2));
            script.Stop(false);
            // The hard stop still counts as a completion, so completed becomes 2, and the Next_0
            // increment also ran, giving 2.
            Assert.False(jonas.isPlaying || script.isBusy);
            Assert.Equal(2, completed);
            Assert.False(EngineLoop.RunUntil(() => alex.isPlaying, 5));
            Assert.Equal(2, Vars.GetInt("global_scenestate"));
        }

        [Fact]
        public void ChannelsTrackStopPauseAndResumeTheirScripts()
        {
            var channel = new GameObject("MainChannel").AddComponent<ScriptChannel>();
            var script = EntryGraph(new GameObject("Walk"));
            script.channel = channel;
            script.Run();
            // One frame lets the channel register the running script as busy.
            EngineLoop.RunFrame();
            Assert.True(channel.IsChannelBusy());
            channel.StopChannel(false);
            Assert.False(script.isBusy || channel.IsChannelBusy());

            // A paused script stays on its channel, so ResumeChannel picks it up later.
            script.Run();
            channel.PauseChannel(false);
            EngineLoop.RunSeconds(1);
            channel.ResumeChannel();
            EngineLoop.RunSeconds(1);
            // The pause falls during the Wait. After ResumeChannel the Wait runs again and adds 1,
            // and then the channel is empty.
            Assert.Equal(1, Vars.GetInt("global_scenestate"));
            Assert.False(channel.IsChannelBusy());
        }

        [Fact]
        public void BookmarksAreSetRunClearedAndSaved()
        {
            var channel = new GameObject("StoryChannel").AddComponent<ScriptChannel>();
            var script = Build(new GameObject("Story"), 1,
                Node(1, "EntryNodeContent", "{}", Port("Next", Link(2, "Last"))),
                Node(2, "ScriptCommandNodeContent", Command("SetBookmark", Param("entryPoint", "door")), Port("Last", Link(1, "Next"))),
                Node(10, "CustomEntryNodeContent", "{\"entryKey\":\"door\"}", Port("Next", Link(11, "Last"))),
                Node(11, "ScriptCommandNodeContent", Command("SetString", Param("key", "global_progress"), Param("value", "door")), Port("Last", Link(10, "Next"))));
            script.channel = channel;
            // SetBookmark only records the door entry on the channel and does not run it, so
            // progress stays empty until RunBookmark.
            script.Run();
            Assert.True(channel.HasBookmark());
            Assert.Equal("", Vars.GetString("global_progress"));
            channel.RunBookmark();
            Assert.Equal("door", Vars.GetString("global_progress"));

            SaveUtility.SaveGameAs("bookmarks");
            // The manager's entry records the script object by name and the bookmarked entry
            // point.
            var saved = SaveUtility.OpenProfile("bookmarks").GetEntry("ScriptChannelManager");
            Assert.Contains("\"scriptObject\":\"Story\"", saved);
            Assert.Contains("\"entryPoint\":\"door\"", saved);
            var manager = ScriptChannel.ScriptChannelManager.main;
            // After a reset and a load, the bookmark is found again by the active scene name and
            // the channel name.
            manager.ResetState();
            manager.LoadStateFromJSON(saved);
            var scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
            Assert.Equal("door", manager.RetrieveBookmark(scene, "StoryChannel").entryPoint);

            channel.ClearBookmark();
            Assert.False(channel.HasBookmark());
            Assert.DoesNotContain("door", manager.SaveStateToJSON());
        }

        [Fact]
        public void ChannelSystemStopsBackgroundAndSecondaryWhileMainIsBusy()
        {
            var sysGo = new GameObject("ScriptChannelSystem");
            // The object stays inactive while its fields are set, so the system's start-up code,
            // which Unity runs on activation, already sees the ruleset and both channels.
            sysGo.SetActive(false);
            var system = sysGo.AddComponent<ScriptChannelSystem>();
            system.ruleset = ScriptableObject.CreateInstance<ScriptChannelSystemRuleset>();
            // Crickets is listed as a background script and RadioChatter as a script that
            // interrupts.
            system.ruleset._scriptBackgroundChannel = new List<string> { "Crickets" };
            system.ruleset._scriptsThatInterrupt = new List<string> { "RadioChatter" };
            system.secondaryChannel = new GameObject("Secondary").AddComponent<ScriptChannel>();
            system.backgroundChannel = new GameObject("Background").AddComponent<ScriptChannel>();
            sysGo.SetActive(true);
            var main = new GameObject("Main").AddComponent<ScriptChannel>();
            EngineLoop.RunFrame();

            Script Waiting(string name, ScriptChannel ch) { var s = Chain(new GameObject(name), Command("Wait", Param("time", 5f))); if (ch != null) s.channel = ch; return s; }
            var crickets = Waiting("Crickets", null);
            // A script with no channel set, whose name is on the background list, is placed on the
            // background channel.
            Assert.Same(system.backgroundChannel, crickets.channel);
            var chatter = Waiting("RadioChatter", system.secondaryChannel);
            crickets.Run(); chatter.Run();
            EngineLoop.RunFrame();
            Assert.True(crickets.isBusy && chatter.isBusy);

            Waiting("Cutscene", main).Run();
            EngineLoop.RunFrame();
            // A busy main channel stops the background script but leaves the interrupting chatter
            // on the secondary channel running.
            Assert.False(crickets.isBusy);
            Assert.True(chatter.isBusy);

            // A script destroyed while listed on the secondary channel is passed over.
            var gone = Waiting("Gone", system.secondaryChannel);
            gone.Run();
            // Unity destroys the object at the end of the frame, so the Gone script is still
            // listed when Other starts.
            UnityEngine.Object.Destroy(gone.gameObject);
            var other = Waiting("Other", system.secondaryChannel);
            other.Run();
            EngineLoop.RunFrame();
            // The frame passes without failing on the destroyed entry, and neither Other nor the
            // chatter is left busy.
            Assert.False(other.isBusy || chatter.isBusy);
        }

        [Fact]
        public void GlobalVariablesThroughCommandsAndSave()
        {
            Assert.False(Vars.GetFlag("ngp_active"));
            Assert.Equal(0, Vars.GetInt("global_scenestate"));
            var go = new GameObject("Vars");
            // Progress becomes dock, and scenestate becomes 3 and then 4 through the default
            // increment. SetFlag takes its value from GetStringEqual(progress, "dock"), which is
            // true, instead of its own false. SetFloat takes 4 from GetInteger.
            var script = Build(go, 1,
                Node(1, "EntryNodeContent", "{}", Port("Next", Link(2, "Last"))),
                Node(2, "ScriptCommandNodeContent", Command("SetString", Param("key", "global_progress"), Param("value", "dock")), Port("Last", Link(1, "Next")), Port("Next", Link(3, "Last"))),
                Node(3, "ScriptCommandNodeContent", Command("SetInteger", Param("key", "global_scenestate"), Param("value", 3)), Port("Last", Link(2, "Next")), Port("Next", Link(4, "Last"))),
                Node(4, "ScriptCommandNodeContent", Command("IncrementInteger", Param("key", "global_scenestate")), Port("Last", Link(3, "Next")), Port("Next", Link(5, "Last"))),
                Node(5, "ScriptCommandNodeContent", Command("SetFlag", Param("key", "global_gamestarted"), Param("value", false)), Port("Last", Link(4, "Next")), Port("Next", Link(6, "Last")), Port("value", Link(8, "Return"))),
                Node(6, "ScriptCommandNodeContent", Command("SetFloat", Param("key", "radio_tune"), Param("value", 0)), Port("Last", Link(5, "Next")), Port("value", Link(7, "Return"))),
                Node(7, "ScriptCommandNodeContent", Command("GetInteger", Param("key", "global_scenestate")), Port("Return", Link(6, "value"))),
                Node(8, "ScriptCommandNodeContent", Command("GetStringEqual", Param("key", "global_progress"), Param("comparison", "dock")), Port("Return", Link(5, "value"))));
            script.Run();
            Assert.Equal(4, Vars.GetInt("global_scenestate"));
            Assert.True(Vars.GetFlag("global_gamestarted"));
            Assert.Equal(4f, Vars.GetFloat("radio_tune"));

            SaveUtility.SaveGameAs("vars");
            // ResetState drops variables that are not defined by default, so radio_tune is gone
            // until the load.
            Vars.ResetState();
            Assert.Equal("", Vars.GetString("global_progress"));
            Assert.Null(Vars.GetVariable("radio_tune"));
            Vars.LoadStateFromJSON(SaveUtility.OpenProfile("vars").GetEntry("GlobalVariables"));
            Assert.Equal("dock", Vars.GetString("global_progress"));
            Assert.Equal(4, Vars.GetInt("global_scenestate"));
            Assert.Equal(4f, Vars.GetFloat("radio_tune"));
            Assert.True(Vars.GetFlag("global_gamestarted"));
        }

        [Fact]
        public void ObjectParametersResolveLocalThenSceneIds()
        {
            var lamp = new GameObject("Lamp");
            var door = new GameObject("Door");
            var table = new GameObject("SerializedObjectReference").AddComponent<SerializedObjectReference>();
            // This puts Door into the scene table under id 40 through the private entry type.
            var entries = (IList)typeof(SerializedObjectReference).GetField("_objectRefs", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(table);
            entries.Add(Activator.CreateInstance(typeof(SerializedObjectReference).GetNestedType("SerializedObjectEntry", BindingFlags.NonPublic), 40, door));
            var go = new GameObject("Objects");
            // The local id comes from the Script's own table. Id 40 is not in that table, so the
            // second command finds Door through the scene table.
            int local = go.AddComponent<Script>().serializedObjects.AddObjectReference(lamp);
            var script = Chain(go, Command("ActivateObject", Param("obj", local), Param("active", false)), Command("ActivateObject", Param("obj", 40), Param("active", false)));
            script.Run();
            Assert.False(lamp.activeSelf);
            Assert.False(door.activeSelf);
        }
    }

    public class ToolingTests
    {
        public ToolingTests() { ScriptFixture.Reset(); }

        static int Count => GlobalVariableManager.main.GetInt("global_scenestate");

        [Fact]
        public void AutoTriggerExecutorFiresItsInteractableOnceEnabled()
        {
            var sysGo = new GameObject("ScriptChannelSystem");
            sysGo.SetActive(false);
            sysGo.AddComponent<ScriptChannelSystem>().ruleset = ScriptableObject.CreateInstance<ScriptChannelSystemRuleset>();
            sysGo.SetActive(true);
            var script = Chain(new GameObject("Radio"), Command("IncrementInteger", Param("key", "global_scenestate")));
            var go = new GameObject("Console");
            // The object stays inactive until the interactable and the executor are set up, so
            // both start with startEnabled false and an offset of 1 s.
            go.SetActive(false);
            var interactable = go.AddComponent<Interactable>();
            interactable.triggerable = script;
            interactable.startEnabled = false;
            interactable.buttonPromptPrefab = Resources.Load<ButtonPrompt>("Prefabs/ButtonPrompt");
            go.AddComponent<AutoTriggerExecutor>().SecondsOffset = 1;
            go.SetActive(true);
            EngineLoop.RunSeconds(3);
            // Three seconds pass, well past the 1 s offset, but the interactable is not enabled,
            // so nothing fires.
            Assert.Equal(0, Count);
            interactable.EnableUse(true);
            EngineLoop.RunSeconds(5);
            // Once use is enabled, the executor fires the script exactly once within 5 s.
            Assert.Equal(1, Count);
        }

        [Fact]
        public void SpawnObjectAfterSecondsClonesAScriptedPrefabWhereItStands()
        {
            var flare = new GameObject("Flare");
            var script = Chain(flare, Command("IncrementInteger", Param("key", "global_scenestate"), Param("increment", 10)));
            // StartTrigger runs the script when the object starts, so the flare itself adds 10 on
            // the first frame.
            flare.AddComponent<StartTrigger>().triggerable = script;
            var spawner = new GameObject("Spawner");
            spawner.SetActive(false);
            var spawn = spawner.AddComponent<SpawnObjectAfterSeconds>();
            spawn.prefab = flare;
            spawn.destroyAfter = 1;
            spawner.SetActive(true);
            EngineLoop.RunFrame();
            Assert.Equal(10, Count);
            spawner.transform.position = new Vector3(5, 0, 0);
            EngineLoop.RunSeconds(1.2f);
            var clone = GameObject.Find("Flare(Clone)");
            Assert.Equal(new Vector3(5, 0, 0), clone.transform.position);
            // The clone stands where the spawner is, and its own StartTrigger adds another 10,
            // giving 20.
            Assert.Equal(20, Count);
            EngineLoop.RunSeconds(1.2f);
            // Unity's == reports a destroyed object as null, which is the check that destroyAfter
            // removed the clone.
            Assert.True(clone == null);
        }
    }

    static class ScriptFixture
    {
        // A clean engine, and no save registrations left by objects an earlier test destroyed.
        public static void Reset()
        {
            EngineLoop.Reset();
            // Save registrations whose value is a destroyed Unity object compare equal to null and
            // are removed. The keys are copied to a list first, because removing entries while
            // enumerating the dictionary would throw.
            var saveables = (IDictionary)typeof(SaveUtility).GetField("_saveables", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            foreach (var key in saveables.Keys.Cast<object>().ToList())
                if (saveables[key] is UnityEngine.Object o && o == null) saveables.Remove(key);
            // Clearing the current profile means no profile opened by an earlier test stays open.
            typeof(SaveUtility).GetField("_currentProfile", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }
    }
}
