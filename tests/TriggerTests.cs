/*
 * Tests how triggers run their target scripts. Trigger zones are built from a trigger-mode
 * BoxCollider plus a Trigger component, and Unity's trigger messages are sent to them by hand. The
 * Counter script raises the int "global_scenestate" by 1 on its main entry and by 100 on its
 * Exited entry, so a single number records each kind of firing. Each test starts from
 * ScriptFixture.Reset, and most of them advance EngineLoop frames or seconds before asserting.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Tests.Graphs;

namespace Tests
{
    // Triggers firing scripts, gated by frequency and conditions, with the engine's trigger messages sent as Unity sends them.
    public class TriggerTests
    {
        /// <summary>
        /// xUnit builds a new instance for every fact, so this resets shared script and variable
        /// state before each test.
        /// </summary>
        public TriggerTests() { ScriptFixture.Reset(); }

        static GlobalVariableManager Vars => GlobalVariableManager.main;
        /// <summary>
        /// This is the value the Counter scripts increment, so 1 means one Entered firing and 100
        /// means one Exited firing.
        /// </summary>
        static int Count => Vars.GetInt("global_scenestate");

        // Entered (the main entry) adds 1, Exited adds 100.
        static Script Counter(string name) => Build(new GameObject(name), 1,
            Node(1, "EntryNodeContent", "{}", Port("Next", Link(2, "Last"))),
            Node(2, "ScriptCommandNodeContent", Command("IncrementInteger", Param("key", "global_scenestate"), Param("increment", 1)), Port("Last", Link(1, "Next"))),
            Node(3, "OnTriggerTypeEntryNodeContent", "{\"entryType\":" + (int)TriggerState.Exited + "}", Port("Next", Link(4, "Last"))),
            Node(4, "ScriptCommandNodeContent", Command("IncrementInteger", Param("key", "global_scenestate"), Param("increment", 100)), Port("Last", Link(3, "Next"))));

        /// <summary>
        /// Only the "Player" tag separates a player body from an NPC, and the tests count firings
        /// on that difference alone.
        /// </summary>
        static Collider Body(string name, bool player)
        {
            var go = new GameObject(name);
            if (player) go.tag = "Player";
            return go.AddComponent<BoxCollider>();
        }

        /// <summary>
        /// Wires the target and the frequency straight into the component, and every call creates a
        /// fresh GameObject; the frequency defaults to Always.
        /// </summary>
        static T Zone<T>(string name, Triggerable target, TriggerFrequency frequency = TriggerFrequency.Always) where T : Trigger
        {
            var go = new GameObject(name);
            go.AddComponent<BoxCollider>().isTrigger = true;
            var t = go.AddComponent<T>();
            t.triggerable = target;
            t.triggerFrequency = frequency;
            return t;
        }

        [Fact]
        public void BoxTriggerFiresEnteredAndExitedForPlayerColliders()
        {
            // Two player colliders stand for one player, so Entered fires on the first to enter
            // and Exited on the last to leave, and the untagged NPC fires nothing.
            var zone = Zone<BoxTrigger>("Gate", Counter("GateScript"));
            Collider a = Body("Alex", true), b = Body("AlexFeet", true), npc = Body("Jonas", false);
            // Lets the new objects pass their first frame before any trigger message reaches them.
            EngineLoop.RunFrame();
            zone.SendMessage("OnTriggerEnter", npc);
            Assert.Equal(0, Count);
            zone.SendMessage("OnTriggerEnter", a);
            zone.SendMessage("OnTriggerEnter", b);
            Assert.Equal(1, Count);
            zone.SendMessage("OnTriggerExit", a);
            Assert.Equal(1, Count);
            zone.SendMessage("OnTriggerExit", b);
            // After b leaves no player collider is inside, so Exited adds 100: 1 + 100 = 101.
            Assert.Equal(101, Count);

            // Turned off with the player inside it reports Exited, and once on again walking in reports Entered.
            zone.SendMessage("OnTriggerEnter", a);
            zone.gameObject.SetActive(false);
            // Re-entering adds 1 (102), and deactivating with a inside adds 100, giving 202.
            Assert.Equal(202, Count);
            zone.gameObject.SetActive(true);
            zone.SendMessage("OnTriggerEnter", a);
            Assert.Equal(203, Count);
        }

        [Fact]
        public void StartDelayedAndCompoundTriggers()
        {
            // A StartTrigger fires on its first frame with no message, so the count becomes 1.
            var start = Zone<StartTrigger>("Start", Counter("StartScript"));
            EngineLoop.RunFrame();
            Assert.Equal(1, Count);

            var counter = Counter("Delayed");
            // Both delayed triggers share this script, so this flag lets it be called more than
            // once.
            counter.allowMultipleCalls = true;
            var on = Zone<DelayedStartTrigger>("On", counter);
            var off = Zone<DelayedStartTrigger>("Off", counter);
            off.gameObject.SetActive(false);
            EngineLoop.RunFrame();
            // A frame alone does not fire delayed start triggers.
            Assert.Equal(1, Count);
            DelayedStartTrigger.TriggerAll();
            // TriggerAll fires only the active "On" trigger, and a second call adds nothing.
            Assert.Equal(2, Count);
            DelayedStartTrigger.TriggerAll();
            Assert.Equal(2, Count);

            var compound = Zone<CompoundTrigger>("Dock", Counter("DockScript"));
            // The child boxes have no target of their own; only the compound parent's script
            // changes the count.
            var left = Zone<BoxTrigger>("Left", null);
            var right = Zone<BoxTrigger>("Right", null);
            left.transform.SetParent(compound.transform);
            right.transform.SetParent(compound.transform);
            var alex = Body("Alex", true);
            EngineLoop.RunFrame();
            left.SendMessage("OnTriggerEnter", alex);
            right.SendMessage("OnTriggerEnter", alex);
            // Entering both children counts as one Entered for the compound: 2 + 1 = 3.
            Assert.Equal(3, Count);
            left.SendMessage("OnTriggerExit", alex);
            Assert.Equal(3, Count);
            right.SendMessage("OnTriggerExit", alex);
            // Leaving the second child empties the compound and adds 100, giving 103.
            Assert.Equal(103, Count);
        }

        [Fact]
        public void FrequenciesGateFiring()
        {
            // The 1-second Wait keeps this script running, and the frequency gates test against
            // that.
            var busy = Chain(new GameObject("Busy"), Command("Wait", Param("time", 1f)));
            int fired = 0;
            Trigger Make(TriggerFrequency f, string flag = "") { var t = Zone<Trigger>(f.ToString(), busy, f); t.conditionalFlag = flag; t.onTriggered += s => fired++; return t; }
            // Returns how many onTriggered calls one Entered firing produced, either 0 or 1.
            int Fire(Trigger t) { int before = fired; t.EditorTrigger(TriggerState.Entered); return fired - before; }

            var always = Make(TriggerFrequency.Always);
            Assert.Equal(1, Fire(always));
            Assert.Equal(1, Fire(always));
            // Stops the still-running script so the next frequency starts with it idle.
            busy.Stop(false);

            var untilDone = Make(TriggerFrequency.OnceUntilDone);
            Assert.Equal(1, Fire(untilDone));
            // The refusal happens while the Wait is running; 1.5 seconds passes the 1-second wait,
            // so the trigger fires again.
            Assert.Equal(0, Fire(untilDone));
            EngineLoop.RunSeconds(1.5f);
            Assert.Equal(1, Fire(untilDone));
            busy.Stop(false);

            var perLoad = Make(TriggerFrequency.OncePerLoad);
            Assert.Equal(1, Fire(perLoad));
            Assert.Equal(0, Fire(perLoad));
            // Reset re-arms a OncePerLoad trigger.
            perLoad.Reset();
            Assert.Equal(1, Fire(perLoad));

            var setFlag = Make(TriggerFrequency.IfNotFlagSet, "global_gamestarted");
            Assert.Equal(1, Fire(setFlag));
            // Firing sets the named flag itself, and the set flag then blocks any further firing.
            Assert.True(Vars.GetFlag("global_gamestarted"));
            Assert.Equal(0, Fire(setFlag));
            var ifFlag = Make(TriggerFrequency.IfFlag, "global_hassuperradio");
            // IfFlag fires only after the flag becomes true.
            Assert.Equal(0, Fire(ifFlag));
            Vars.SetFlag("global_hassuperradio", true);
            Assert.Equal(1, Fire(ifFlag));

            // Conditions: the trigger fires only while scene state is 2 or the progress is "dock".
            var gated = Make(TriggerFrequency.Always);
            var condition = new NestedTriggerCondition { conditionType = ConditionType.IfEqual, intName = "global_scenestate", compareValue = 2, combination = NestedTriggerCondition.Combination.Or };
            condition.nestedConditions.Add(new TriggerCondition { conditionType = ConditionType.IfStringEqual, stringName = "global_progress", compareString = "dock" });
            gated.conditions.Add(condition);
            // Neither branch holds yet, so nothing fires. The trigger then fires first through the
            // nested string branch and later through the int branch after the string is cleared.
            Assert.Equal(0, Fire(gated));
            Vars.SetString("global_progress", "dock");
            Assert.Equal(1, Fire(gated));
            Vars.SetString("global_progress", "");
            Vars.SetInt("global_scenestate", 2);
            Assert.Equal(1, Fire(gated));
        }

        [Fact]
        public void OncePerSaveIsKeptInTheTriggerDatabaseAcrossSaveAndLoad()
        {
            var t = Zone<Trigger>("Once", null, TriggerFrequency.OncePerSave);
            // The OnValidate message is delivered by hand before the trigger is used.
            t.SendMessage("OnValidate");
            int fired = 0;
            t.onTriggered += s => fired++;
            t.EditorTrigger(TriggerState.Entered);
            t.EditorTrigger(TriggerState.Entered);
            Assert.Equal(1, fired);

            SaveUtility.SaveGameAs("triggers");
            TriggerDatabase.main.ResetState();
            t.EditorTrigger(TriggerState.Entered);
            // ResetState clears the record that this trigger has fired, so it fires again.
            Assert.Equal(2, fired);
            TriggerDatabase.main.LoadStateFromJSON(SaveUtility.OpenProfile("triggers").GetEntry("TriggerDatabase"));
            t.EditorTrigger(TriggerState.Entered);
            // Loading the saved "TriggerDatabase" entry restores the fired record, so the count
            // stays at 2.
            Assert.Equal(2, fired);
        }

        [Fact]
        public void ProximityTriggerFillsItsRadioTriggerableByPlayerDistance()
        {
            var player = Object.Instantiate(Resources.Load<GameObject>("Prefabs/PlayerCharacter"));
            player.transform.position = new Vector3(5, 0, 0);
            var lamp = new GameObject("Lamp");
            var glow = lamp.AddComponent<GlowOnRadio>();
            glow.glow = lamp.AddComponent<GlowingObject>();
            var proximity = new GameObject("Proximity").AddComponent<ProximityTrigger>();
            proximity.triggerable = glow;
            // Two frames pass before reading the intensity; at distance 5 the test expects 2.5.
            EngineLoop.RunFrames(2);
            Assert.Equal(2.5f, glow.glow.intensity, 3);
            player.transform.position = new Vector3(20, 0, 0);
            EngineLoop.RunFrame();
            // At x = 20 the intensity is expected to drop to 1.
            Assert.Equal(1f, glow.glow.intensity, 3);
        }

        [Fact]
        public void ConditionalGroupShowsItsObjectByCondition()
        {
            Vars.SetFlag("global_isdemo", true);
            // Each group object is built inactive and gets its condition before activation, so the
            // condition is present when the object turns on.
            GameObject Group(string flag, ConditionType type)
            {
                var go = new GameObject(flag);
                go.SetActive(false);
                go.AddComponent<ConditionalTriggerGroup>().condition = new NestedTriggerCondition { conditionType = type, flagName = flag };
                go.SetActive(true);
                return go;
            }
            Assert.True(Group("global_isdemo", ConditionType.If).activeSelf);
            // The "global_isdemo" flag is set, so If keeps the object active and IfNot hides it.
            Assert.False(Group("global_isdemo", ConditionType.IfNot).activeSelf);
        }
    }
}
