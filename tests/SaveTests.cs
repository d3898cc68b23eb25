/*
 * Tests of saving and loading. Each test starts from a clean boot, drives the game through the
 * main menu and the level loader, and writes a save through SaveUtility. It then checks either the
 * stored JSON or the state that is restored from it. The save file is a JSON object with one entry
 * per saveable, keyed by name. Calling Boot.Clean(keepSaves: true) and then Boot.ToMainMenu wipes
 * the engine but leaves the files on disk, so a test can check what a new boot reads back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MiniJSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class SaveTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so this clean runs before each one and no
        /// state from another test reaches the assertions.
        /// </summary>
        public SaveTests() { Boot.Clean(); }

        [Fact]
        public void SaveGameWritesEachSaveableAndLoadGameRestoresThem()
        {
            Boot.ToMainMenu();
            // LoadLevel only starts the load, and FinishLoad drives it through, so the save below
            // records Beach with spawn point dock.
            LevelLoader.main.LoadLevel("Beach", "dock");
            Boot.FinishLoad();
            GlobalVariableManager.main.SetString("global_progress", "night");
            SaveUtility.SaveGame();
            // Building the path from GAME_DATA_DIR, a save folder and the profile name with the
            // .nts extension checks where the file lands, not only that a save exists.
            string file = Path.Combine(Environment.GetEnvironmentVariable("GAME_DATA_DIR"), "save", SaveUtility.currentProfile + ".nts");
            var saved = (Dictionary<string, object>)Json.Deserialize(File.ReadAllText(file));
            // Each entry must equal what the saveable writes right now, so the stored value is its
            // SaveStateToJSON string unchanged.
            Assert.Equal(GlobalVariableManager.main.SaveStateToJSON(), saved["GlobalVariables"]);
            Assert.Equal(LevelLoader.main.SaveStateToJSON(), saved["LevelLoader"]);

            // The value is changed after saving so that the next assertion can only pass if
            // LoadGame really read the file back.
            GlobalVariableManager.main.SetString("global_progress", "day");
            SaveUtility.LoadGame(GlobalValueManager.main.defaultSaveKey);
            Assert.Equal("night", GlobalVariableManager.main.GetString("global_progress"));
            // LoadGame restores saveable state at once, but the switch to the saved scene happens
            // only after FinishLoad, as the scene check below shows.
            Assert.Equal("dock", LevelLoader.main.savedSpawnPoint);
            Boot.FinishLoad();
            Assert.Equal("Beach", SceneManager.GetActiveScene().name);
        }

        // The LoadScene command picks GlitchLoadSequence by name: it stages in LoadingScene-Glitch, whose GlitchLoadScreen
        // runs the target scene's script; the load autosaves, runs the queued callbacks, then raises LevelLoadingChanged.
        [Fact]
        public void LevelLoadRunsTheNamedSequenceAutosavesAndCallsBack()
        {
            // The staging scene is built in code: a GlitchLoadScreen with a background image and
            // one script mapped to the target scene. That script sets global_gamestarted, so the
            // flag shows that the screen ran it.
            EngineLoop.RegisterScene("LoadingScene-Glitch", s =>
            {
                GlitchLoadScreen screen = new GameObject("Screen", typeof(GlitchLoadScreen)).GetComponent<GlitchLoadScreen>();
                screen.bgImage = new GameObject("Bg", typeof(Image)).GetComponent<Image>();
                Script onCave = Graphs.Chain(new GameObject("OnCave"), Graphs.Command("SetFlag", Graphs.Param("key", "global_gamestarted"), Graphs.Param("value", true)));
                screen.scriptsPerScene.Add(new GlitchLoadScreen.ScriptForScene { scene = "SaveTests-Cave", script = onCave });
            });
            Boot.ToMainMenu();
            var changes = new List<bool>();
            // This records blockLoadCalls at each change. The first entry must be raised while
            // loads are blocked and the last one after they are released.
            LevelLoader.LevelLoadingChanged = () => changes.Add(LevelLoader.blockLoadCalls);
            Graphs.Chain(new GameObject("Script"), Graphs.Command("LoadScene", Graphs.Param("scene", "SaveTests-Cave"),
                Graphs.Param("spawnPoint", "mouth"), Graphs.Param("loadSequence", "GlitchLoadSequence"))).Run();
            // One frame only starts the load, so a callback queued now must not run before
            // FinishLoad, which the Null check confirms.
            EngineLoop.RunFrame();
            string sceneAfterLoad = null;
            LevelLoader.ExecuteAfterLoad(() => sceneAfterLoad = SceneManager.GetActiveScene().name);
            Assert.Null(sceneAfterLoad);
            Boot.FinishLoad();
            LevelLoader.LevelLoadingChanged = null;

            Assert.Equal("SaveTests-Cave", sceneAfterLoad);
            Assert.NotNull(GlitchLoadSequence.screengrab);
            Assert.True(GlobalVariableManager.main.GetFlag("global_gamestarted"));
            Assert.False(ColorCard.main.isFade);
            Assert.True(changes.Count >= 2 && changes[0] && !changes[changes.Count - 1]);
            // Here the file is found through GetSaveFilePath. It must hold the LevelLoader state
            // that the autosave took in the new scene.
            var saved = (Dictionary<string, object>)Json.Deserialize(File.ReadAllText(SaveUtility.GetSaveFilePath(SaveUtility.currentProfile)));
            Assert.Equal(LevelLoader.main.SaveStateToJSON(), saved["LevelLoader"]);
            Assert.Equal("SaveTests-Cave", LevelLoader.main.savedScene);
        }

        [Fact]
        public void ProfilesAreListedCheckedAndDeleted()
        {
            // With no profile chosen, SaveGame writes the "_velvezo_default" profile. SaveGameAs
            // adds slot1, and the expected arrays fix the listing order as default first.
            SaveUtility.SaveGame();
            Assert.True(SaveUtility.DoesHaveSave("_velvezo_default"));
            SaveUtility.SaveGameAs("slot1");
            Assert.Equal(new[] { "_velvezo_default", "slot1" }, SaveUtility.GetProfileNames().ToArray());
            SaveUtility.DeleteProfile("slot1");
            Assert.False(SaveUtility.DoesHaveSave("slot1"));
            Assert.Equal(new[] { "_velvezo_default" }, SaveUtility.GetProfileNames().ToArray());
        }

        [Fact]
        public void ALateSaveableIsLoadedFromTheOpenProfile()
        {
            Boot.ToMainMenu();
            GlobalVariableManager.main.SetFlag("global_gamestarted", true);
            SaveUtility.SaveGame();
            // After this clean, GlobalVariableManager is created again, once the profile is
            // already open. The flag coming back proves that a saveable registered late is filled
            // from the open profile.
            Boot.Clean(keepSaves: true);
            Boot.ToMainMenu();
            Assert.True(GlobalVariableManager.main.GetFlag("global_gamestarted"));
        }

        // Variables of an engine type, of an array type and of a list of an engine type (as a save holds it) come back.
        [Fact]
        public void VariablesOfAnyTypeComeBackFromTheSave()
        {
            Boot.ToMainMenu();
            // KeyCode is an engine enum, and it is stored as a typed variable.
            GlobalVariableManager.main.Set("global_pausekey", KeyCode.P);
            // This variable is added empty with an array type, and after the reload it must come
            // back as a ListParameter.
            GlobalVariableManager.main.AddVariable("global_codes", typeof(int[]));
            string key = typeof(KeyCode).AssemblyQualifiedName;
            // The list variable is written the way a save holds it. It has an assembly-qualified
            // valueType and listValueType, and each element is a named entry (Elem0, …) whose enum
            // value is stored as its int.
            var keys = new Dictionary<string, object> { { "name", "global_keys" }, { "valueType", typeof(List<KeyCode>).AssemblyQualifiedName }, { "listValueType", key },
                { "value", new List<object> { new Dictionary<string, object> { { "name", "Elem0" }, { "valueType", key }, { "value", (int)KeyCode.Q } } } } };
            // Serialize is applied twice: once for the variable and once for the list of variable
            // strings that LoadStateFromJSON reads.
            GlobalVariableManager.main.LoadStateFromJSON(Json.Serialize(new List<object> { Json.Serialize(keys) }));
            SaveUtility.SaveGame();
            Boot.Clean(keepSaves: true);
            Boot.ToMainMenu();
            Assert.Equal(KeyCode.P, GlobalVariableManager.main.Get("global_pausekey", KeyCode.None));
            Assert.IsType<ListParameter>(GlobalVariableManager.main.GetVariable("global_codes"));
            Assert.Equal(new List<KeyCode> { KeyCode.Q }, GlobalVariableManager.main.Get<List<KeyCode>>("global_keys", null));
        }
    }
}
