/*
 * Runs script commands from each category through the game's script runtime and checks their
 * effects on scene objects, global variables, audio, particles and the party. Graphs come from the
 * Graphs helpers: Chain links command strings in order from an entry node, while Build takes
 * explicit nodes and ports so that one node's Return output can feed another node's parameter.
 * Object parameters are ids in the Script component's serialized object table, so every referenced
 * object is added to that table before the graph is built. The constructor resets the shared
 * script fixture so each test starts from a fresh state.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;
using static Tests.Graphs;

namespace Tests
{
    // One graph per command category, run through the game's script runtime.
    public class CommandTests
    {
        public CommandTests() { ScriptFixture.Reset(); }

        /// <summary>
        /// Shortcut to the global variable store that the assertions read after SetString,
        /// SetFloat, SetFlag and IncrementInteger run.
        /// </summary>
        static GlobalVariableManager Vars => GlobalVariableManager.main;

        // Object parameters are ids in the script's own table, as the graph editor stores them.
        static Script Run(string name, Func<Func<UnityEngine.Object, int>, string[]> commands)
        {
            var go = new GameObject(name);
            var s = go.AddComponent<Script>();
            // The id function adds each object to the table of the Script on go and returns its
            // index. Chain is given that same GameObject, so the ids resolve against that table.
            var script = Chain(go, commands(o => s.serializedObjects.AddObjectReference(o)));
            script.Run();
            return script;
        }

        [Fact]
        public void General()
        {
            var boat = new GameObject("Boat");
            var dock = new GameObject("Dock");
            dock.transform.position = new Vector3(3, 0, 1);
            dock.transform.rotation = Quaternion.Euler(0, 90, 0);
            var trigger = new GameObject("Gate").AddComponent<Trigger>();
            var target = new GameObject("Target").AddComponent<Script>();
            var script = Run("General", id => new[] {
                Command("SetTimeScale", Param("timeScale", 0.5f)),
                Command("Wait", Param("time", 1f)),
                Command("SetObjectPosition", Param("obj", id(boat.transform)), Param("locator", id(dock.transform)), Param("rotation", true)),
                Command("ConnectTrigger", Param("trigger", id(trigger)), Param("triggerable", id(target))),
                Command("FadeToBlack", Param("time", 0.5f)),
                Command("SaveGame") });
            // At time scale 0.5 the one-second Wait lasts two seconds of loop time, so after 1.5
            // seconds the boat has not moved yet.
            EngineLoop.RunSeconds(1.5f);
            Assert.Equal(0.5f, Time.timeScale);
            Assert.Equal(Vector3.zero, boat.transform.position);
            // Three more seconds cover the rest of the wait and the 0.5 second fade, after which
            // SaveGame has run and the script is no longer busy.
            EngineLoop.RunSeconds(3);
            Assert.Equal(new Vector3(3, 0, 1), boat.transform.position);
            // Rotations are compared by angle with a tolerance rather than for exact equality.
            Assert.True(Quaternion.Angle(dock.transform.rotation, boat.transform.rotation) < 0.01f);
            Assert.Same(target, trigger.triggerable);
            Assert.True(ColorCard.main.isFade);
            Assert.False(script.isBusy);
            Assert.True(SaveUtility.DoesHaveSave(SaveUtility.currentProfile));
        }

        [Fact]
        public void Scripts()
        {
            // A second script with two entries. The main entry waits 0.5 s and then increments
            // global_scenestate. The custom entry door only sets global_progress.
            var other = Build(new GameObject("Other"), 1,
                Node(1, "EntryNodeContent", "{}", Port("Next", Link(2, "Last"))),
                Node(2, "ScriptCommandNodeContent", Command("Wait", Param("time", 0.5f)), Port("Last", Link(1, "Next")), Port("Next", Link(3, "Last"))),
                Node(3, "ScriptCommandNodeContent", Command("IncrementInteger", Param("key", "global_scenestate")), Port("Last", Link(2, "Next"))),
                Node(10, "CustomEntryNodeContent", "{\"entryKey\":\"door\"}", Port("Next", Link(11, "Last"))),
                Node(11, "ScriptCommandNodeContent", Command("SetString", Param("key", "global_progress"), Param("value", "door")), Port("Last", Link(10, "Next"))));
            // Neighbour sits on the channel with a ten-second wait, so only StopScriptsOnChannel
            // can end it within the test.
            var channel = new GameObject("Channel").AddComponent<ScriptChannel>();
            var neighbour = Chain(new GameObject("Neighbour"), Command("Wait", Param("time", 10f)));
            neighbour.channel = channel;
            neighbour.Run();
            var go = new GameObject("Director");
            go.AddComponent<Script>().channel = channel;
            var script = Run("Director", id => new[] {
                Command("RunScriptAndWait", Param("script", id(other))),
                Command("RunScript", Param("script", id(other))),
                Command("InterruptScript", Param("script", id(other)), Param("soft", false)),
                Command("Wait", Param("time", 1f)),
                Command("ResumeScript", Param("script", id(other))),
                Command("WaitForScript", Param("script", id(other))),
                Command("RunScriptFromEntry", Param("script", id(other)), Param("entryPoint", "door")),
                Command("StopScriptsOnChannel", Param("channel", id(channel)), Param("soft", false)) });
            // RunScriptAndWait takes 0.5 s and leaves the count at 1. RunScript starts other again
            // and InterruptScript stops it before its increment, so at 1.2 s the count is still 1
            // and the interrupted script still reports busy.
            EngineLoop.RunSeconds(1.2f);
            Assert.Equal(1, Vars.GetInt("global_scenestate"));
            Assert.True(other.isBusy);
            EngineLoop.RunSeconds(3);
            // Resumed at about 1.5 s, other finishes its half-second wait and brings the count to
            // 2. The door entry then skips the wait and the increment.
            Assert.Equal(2, Vars.GetInt("global_scenestate"));
            Assert.Equal("door", Vars.GetString("global_progress"));
            Assert.False(neighbour.isBusy || script.isBusy);
        }

        [Fact]
        public void DebugMathAndLiteralValues()
        {
            var a = new GameObject("A"); var b = new GameObject("B");
            b.transform.position = new Vector3(3, 4, 0);
            var go = new GameObject("Values");
            var s = go.AddComponent<Script>();
            int ia = s.serializedObjects.AddObjectReference(a.transform), ib = s.serializedObjects.AddObjectReference(b.transform);
            // Nodes 5 to 8 are not on the Next chain and are reached only through their Return
            // links. Integer 42 feeds IntToString, which gives SetString the text "42".
            // DistanceBetween of A at the origin and B at (3, 4, 0) gives SetFloat 5.
            var script = Build(go, 1,
                Node(1, "EntryNodeContent", "{}", Port("Next", Link(2, "Last"))),
                Node(2, "ScriptCommandNodeContent", Command("SetString", Param("key", "global_progress"), Param("value", "")), Port("Last", Link(1, "Next")), Port("Next", Link(3, "Last")), Port("value", Link(5, "Return"))),
                Node(3, "ScriptCommandNodeContent", Command("SetFloat", Param("key", "radio_tune"), Param("value", 0)), Port("Last", Link(2, "Next")), Port("Next", Link(4, "Last")), Port("value", Link(6, "Return"))),
                Node(4, "ScriptCommandNodeContent", Command("DebugLog", Param("Message", "")), Port("Last", Link(3, "Next")), Port("Message", Link(7, "Return"))),
                Node(5, "ScriptCommandNodeContent", Command("IntToString", Param("val", 0)), Port("Return", Link(2, "value")), Port("val", Link(8, "Return"))),
                Node(6, "ScriptCommandNodeContent", Command("DistanceBetween", Param("a", ia), Param("b", ib)), Port("Return", Link(3, "value"))),
                Node(7, "ScriptCommandNodeContent", Command("BoolToString", Param("val", true)), Port("Return", Link(4, "Message"))),
                Node(8, "ScriptCommandNodeContent", Command("Integer", Param("value", 42)), Port("Return", Link(5, "val"))));
            script.Run();
            Assert.Equal("42", Vars.GetString("global_progress"));
            Assert.Equal(5f, Vars.GetFloat("radio_tune"), 3);
            Assert.False(script.isBusy);
        }

        [Fact]
        public void Objects()
        {
            var door = new GameObject("Door");
            var col = door.AddComponent<BoxCollider>();
            var sprite = new GameObject("Sprite").AddComponent<SpriteRenderer>();
            var image = new GameObject("Image").AddComponent<Image>();
            var button = new GameObject("Button");
            // The button is inactive while Interactable is added, so the prompt prefab is set
            // before the component's OnEnable runs on SetActive(true).
            button.SetActive(false);
            var interactable = button.AddComponent<Interactable>();
            interactable.buttonPromptPrefab = Resources.Load<ButtonPrompt>("Prefabs/ButtonPrompt");
            button.SetActive(true);
            var go = new GameObject("Props");
            var s = go.AddComponent<Script>();
            int id(UnityEngine.Object o) => s.serializedObjects.AddObjectReference(o);
            // SetFlag takes its value from IsObjectActive on the door. ActivateObject has already
            // hidden the door by then, so the flag comes out false.
            var script = Build(go, 1,
                Node(1, "EntryNodeContent", "{}", Port("Next", Link(2, "Last"))),
                Node(2, "ScriptCommandNodeContent", Command("ActivateObject", Param("obj", id(door)), Param("active", false)), Port("Last", Link(1, "Next")), Port("Next", Link(3, "Last"))),
                Node(3, "ScriptCommandNodeContent", Command("SetFlag", Param("key", "global_isdemo"), Param("value", true)), Port("Last", Link(2, "Next")), Port("Next", Link(4, "Last")), Port("value", Link(9, "Return"))),
                Node(4, "ScriptCommandNodeContent", Command("EnableCollider", Param("collider", id(col)), Param("on", false)), Port("Last", Link(3, "Next")), Port("Next", Link(5, "Last"))),
                Node(5, "ScriptCommandNodeContent", Command("FadeObject", Param("sprite", id(sprite)), Param("alpha", 0.2f)), Port("Last", Link(4, "Next")), Port("Next", Link(6, "Last"))),
                Node(6, "ScriptCommandNodeContent", Command("FadeUIObject", Param("graphic", id(image)), Param("alpha", 0.3f), Param("duration", 0.5f)), Port("Last", Link(5, "Next")), Port("Next", Link(7, "Last"))),
                Node(7, "ScriptCommandNodeContent", Command("EnableInteractable", Param("trigger", id(interactable)), Param("enable", false)), Port("Last", Link(6, "Next"))),
                Node(9, "ScriptCommandNodeContent", Command("IsObjectActive", Param("obj", id(door))), Port("Return", Link(3, "value"))));
            script.Run();
            // One second covers the 0.5 second UI fade.
            EngineLoop.RunSeconds(1);
            Assert.False(door.activeSelf);
            Assert.False(Vars.GetFlag("global_isdemo"));
            Assert.False(col.enabled);
            Assert.Equal(0.2f, sprite.color.a, 2);
            Assert.Equal(0.3f, image.canvasRenderer.GetAlpha(), 2);
            Assert.False(interactable.IsEnabled);
        }

        [Fact]
        public void AnimationOnACharacterFromTheDatabase()
        {
            // Jonas comes from its prefab so that the characterID commands can find it through the
            // character database. CrossFadeToAnimation takes the Animator by object id instead.
            var jonas = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/Characters/Jonas"));
            var animator = jonas.GetComponent<Animator>();
            Run("Anim", id => new[] {
                Command("TriggerCharacter", Param("characterID", "jonas"), Param("trigger", "Wave"), Param("animIndex", 2)),
                Command("SetAnimatorBool", Param("characterID", "jonas"), Param("boolName", "Sitting"), Param("on", true)),
                Command("CrossFadeToAnimation", Param("animator", id(animator)), Param("layer", "Base Layer"), Param("animation", "Sit"), Param("fadeTime", 0f)) });
            EngineLoop.RunFrames(2);
            Assert.Equal(2, animator.GetInteger("AnimIndex"));
            Assert.True(animator.GetBool("Sitting"));
            Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Sit"));
        }

        [Fact]
        public void Audio()
        {
            // One clip serves the music source, the radio source and the one-shot sound.
            var clip = Resources.Load<AudioClip>("Audio/Radio/Static");
            var music = new GameObject("Music").AddComponent<AudioSource>();
            music.clip = clip;
            var radio = new GameObject("Radio").AddComponent<AudioSource>();
            // Radio is already playing, so StopSource has something to stop before
            // PlayClipOnSource starts it again with the clip, looping.
            radio.Play();
            var snapshot = Resources.Load<AudioMixer>("Audio/Mixer/Mixer").FindSnapshot("Quiet");
            Run("Audio", id => new[] {
                Command("PlaySource", Param("source", id(music)), Param("startTime", 0), Param("loop", false)),
                Command("SetSourceVolume", Param("source", id(music)), Param("volume", 0.5f)),
                Command("FadeSource", Param("source", id(music)), Param("volume", 0.1f), Param("time", 0.5f)),
                Command("FadePitch", Param("source", id(music)), Param("pitch", 2f), Param("time", 0.5f)),
                Command("StopSource", Param("source", id(radio))),
                Command("PlayClipOnSource", Param("source", id(radio)), Param("clip", id(clip)), Param("startTime", 0), Param("loop", true)),
                Command("FadeLevels", Param("snapshot", id(snapshot)), Param("fadeTime", 0f)),
                Command("PlaySoundOnce", Param("clip", id(clip)), Param("volume", 1f)) });
            // After one second both half-second fades have finished: volume eased from 0.5 to 0.1
            // and pitch to 2.
            EngineLoop.RunSeconds(1);
            Assert.True(music.isPlaying && !music.loop);
            Assert.Equal(0.1f, music.volume, 2);
            Assert.Equal(2f, music.pitch, 2);
            Assert.True(radio.isPlaying && radio.loop);
            Assert.Same(clip, radio.clip);
            // PlaySoundOnce leaves an object named Sound, which is gone two seconds later.
            Assert.NotNull(GameObject.Find("Sound"));
            EngineLoop.RunSeconds(2);
            Assert.Null(GameObject.Find("Sound"));
        }

        [Fact]
        public void Particles()
        {
            var sparks = new GameObject("Sparks").AddComponent<ParticleSystem>();
            var script = Run("Particles", id => new[] {
                Command("PlayParticle", Param("particle", id(sparks))),
                Command("ControllConstantParticlesCount", Param("particle", id(sparks)), Param("maxParticles", 50), Param("emissionRate", 8f)),
                Command("FadeParticles", Param("particle", id(sparks)), Param("targetRate", 2f), Param("duration", 0.5f)) });
            // After the 0.5 s fade the emission rate has gone from 8 to 2, while maxParticles
            // keeps the 50 set earlier.
            EngineLoop.RunSeconds(1);
            Assert.True(sparks.isPlaying);
            Assert.Equal(50, sparks.main.maxParticles);
            Assert.Equal(2f, sparks.GetEmissionRate(), 2);
            // Run starts the graph at once, so the stop shows without stepping the loop.
            Run("Stop", id => new[] { Command("StopParticle", Param("particle", id(sparks))) });
            Assert.False(sparks.isPlaying);
        }

        [Fact]
        public void PlatformStoreNewGamePlusAndParty()
        {
            // The demo flag starts true, so the first assertion shows that SetFlag wrote the false
            // returned by IsMobilePlatform.
            Vars.SetFlag("global_isdemo", true);
            var go = new GameObject("Misc");
            // Both SetFlag commands carry no value literal. Their value ports are linked to
            // IsMobilePlatform and IsFullGameUnlocked instead.
            var script = Build(go, 1,
                Node(1, "EntryNodeContent", "{}", Port("Next", Link(2, "Last"))),
                Node(2, "ScriptCommandNodeContent", Command("SetFlag", Param("key", "global_isdemo")), Port("Last", Link(1, "Next")), Port("Next", Link(3, "Last")), Port("value", Link(20, "Return"))),
                Node(3, "ScriptCommandNodeContent", Command("IsFullGameUnlocked"), Port("Last", Link(2, "Next")), Port("Next", Link(4, "Last")), Port("Return", Link(4, "value"))),
                Node(4, "ScriptCommandNodeContent", Command("SetFlag", Param("key", "global_hassuperradio")), Port("Last", Link(3, "Next")), Port("Next", Link(5, "Last")), Port("value", Link(3, "Return"))),
                Node(5, "ScriptCommandNodeContent", Command("PromptFullGameUnlock"), Port("Last", Link(4, "Next")), Port("Next", Link(6, "Last"))),
                Node(6, "ScriptCommandNodeContent", Command("SetNewGamePlus", Param("on", true)), Port("Last", Link(5, "Next")), Port("Next", Link(7, "Last"))),
                Node(7, "ScriptCommandNodeContent", Command("SetNGPActiveIfAvailable"), Port("Last", Link(6, "Next")), Port("Next", Link(8, "Last"))),
                Node(8, "ScriptCommandNodeContent", Command("AddToParty", Param("characterID", "jonas")), Port("Last", Link(7, "Next")), Port("Next", Link(9, "Last"))),
                Node(9, "ScriptCommandNodeContent", Command("AddToParty", Param("characterID", "alex")), Port("Last", Link(8, "Next")), Port("Next", Link(10, "Last"))),
                Node(10, "ScriptCommandNodeContent", Command("RemoveFromParty", Param("characterID", "alex")), Port("Last", Link(9, "Next"))),
                Node(20, "ScriptCommandNodeContent", Command("IsMobilePlatform"), Port("Return", Link(2, "value"))));
            script.Run();
            EngineLoop.RunFrames(2);
            Assert.False(Vars.GetFlag("global_isdemo"));
            Assert.True(Vars.GetFlag("global_hassuperradio"));
            Assert.True(Vars.GetFlag("ngp_active") && StaticScriptCommands.CheckNGPAvailable());
            // Alex was added and then removed again, which leaves only jonas.
            Assert.Equal(new[] { "jonas" }, Party.GetPartyMembers());
            // ClearParty takes effect during Run, with no frames stepped.
            Run("Clear", id => new[] { Command("ClearParty") });
            Assert.Empty(Party.GetPartyMembers());
        }
    }
}
