/*
 * Tests for Interactable. The first walks a player toward a door, checking how the button prompt's
 * ProximityRank rises with distance and that only the closest, enabled door runs its script on
 * Space; the script counts interactions in a global integer. The door is then disabled singly and
 * globally through script commands and static calls. The second test checks that an Interactable
 * destroyed by a scene load can be garbage-collected.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    public class InteractableTests
    {
        public InteractableTests() { EngineLoop.Reset(); }

        [Fact]
        public void PromptNearsAsThePlayerComesAndInteractRunsTheScriptUnlessDisabled()
        {
            NavScene.Floor();
            NavScene.MainCamera();
            Chars.Obj("ScriptChannelSystem", Vector3.zero, g => g.AddComponent<ScriptChannelSystem>().ruleset = ScriptableObject.CreateInstance<ScriptChannelSystemRuleset>());
            var player = NavScene.Player(new Vector3(1, 0, 1));
            var script = Graphs.Chain(new GameObject("DoorScript"), Graphs.Command("IncrementInteger", Graphs.Param("key", "global_scenestate"), Graphs.Param("increment", 1)));
            var door = Chars.Obj("Door", new Vector3(9, 0, 1), g =>
            {
                var i = g.AddComponent<Interactable>();
                i.buttonPromptPrefab = Resources.Load<ButtonPrompt>("Prefabs/ButtonPrompt");
                i.triggerable = script;
            }).GetComponent<Interactable>();
            EngineLoop.RunFrames(2);
            // ProximityRank on the prompt's Animator: 0 with the door at x=9 and the player at
            // x=1, 1 at x=5, and 2 at x=8.
            var rank = Object.FindObjectOfType<ButtonPrompt>().GetComponent<Animator>();
            int Count() => GlobalVariableManager.main.GetInt("global_scenestate");
            void At(float x) { player.agentRef.Place(new Vector3(x, 0, 1)); EngineLoop.RunFrames(2); }
            void Interact() { FakeInput.PressKey(KeyCode.Space); EngineLoop.RunFrame(); FakeInput.ReleaseKey(KeyCode.Space); EngineLoop.RunFrames(3); }

            Assert.Equal(0, rank.GetInteger("ProximityRank"));
            At(5);
            Assert.Equal(1, rank.GetInteger("ProximityRank"));
            // At rank 1 the door is not currentClose, so Space leaves the count at 0.
            Assert.Null(Interactable.currentClose);
            Interact();
            Assert.Equal(0, Count());
            At(8);
            Assert.Equal(2, rank.GetInteger("ProximityRank"));
            Assert.Same(door, Interactable.currentClose);
            Interact();
            Assert.Equal(1, Count());

            // Disabled one by one or all at once, the prompt drops to far and interacting does nothing.
            var runner = new GameObject("Runner");
            // The command's trigger parameter is the door, registered on the runner's Script
            // through NavScene.Ref.
            Graphs.Chain(runner, Graphs.Command("EnableInteractable", Graphs.Param("trigger", NavScene.Ref(runner.AddComponent<Script>(), door)), Graphs.Param("enable", false))).Run();
            EngineLoop.RunFrames(2);
            Assert.Equal(0, rank.GetInteger("ProximityRank"));
            Assert.Null(Interactable.currentClose);
            Interact();
            Assert.Equal(1, Count());
            // Chain reuses the runner's Script, so the reference registered above stays on it, and
            // the literal 0 takes the place of Ref's result. The door is enabled again, but
            // EnableAllInteractables(false) runs next and keeps the rank at 0.
            Graphs.Chain(runner, Graphs.Command("EnableInteractable", Graphs.Param("trigger", 0), Graphs.Param("enable", true)),
                Graphs.Command("EnableAllInteractables", Graphs.Param("enable", false))).Run();
            EngineLoop.RunFrames(2);
            Assert.Equal(0, rank.GetInteger("ProximityRank"));
            Interact();
            Assert.Equal(1, Count());
            // Global use back on restores rank 2, and the door responds once more, raising the
            // count to 2.
            Interactable.EnableGlobalUse(true);
            EngineLoop.RunFrames(2);
            Assert.Equal(2, rank.GetInteger("ProximityRank"));
            Interact();
            Assert.Equal(2, Count());
        }

        // A scene change destroys the interactable; the language event keeps no hold on it.
        [Fact]
        public void InteractableLeftBehindByASceneChangeIsReleased()
        {
            var door = Door();
            UnityEngine.SceneManagement.SceneManager.LoadScene("Next");
            EngineLoop.RunFrames(2);
            // Collect, wait for finalizers and collect again, so objects freed by a finalizer are
            // reclaimed too before IsAlive is checked.
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();
            Assert.False(door.IsAlive);
        }

        /// <summary>
        /// NoInlining keeps the door's only strong reference inside this frame, so nothing in the
        /// caller still holds it when the collector runs.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static System.WeakReference Door()
        {
            var door = new GameObject("Door").AddComponent<Interactable>();
            door.buttonPromptPrefab = Resources.Load<ButtonPrompt>("Prefabs/ButtonPrompt");
            EngineLoop.RunFrames(2);
            return new System.WeakReference(door);
        }
    }
}
