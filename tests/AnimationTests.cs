/*
 * Script commands, touch-mode walking and animator state behaviours are run through an engine
 * loop, and the scene state that results is checked. Chars builds the scenes: it places locators,
 * sets up objects while they are inactive and then wakes them, runs one-shot script chains, and
 * reads private look-at and animator fields by reflection. Each test class resets the engine loop
 * in its constructor, and some also seed Random so that random timings repeat. Within a test the
 * order matters: commands run, then frames or seconds pass, then the assertions read the outcome.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using VelveZo.Navigation2D;
using Xunit;

namespace Tests
{
    static class Chars
    {
        /// <summary>
        /// Makes a bare named transform at a point, for commands to use as a locator or look
        /// target.
        /// </summary>
        public static Transform Loc(string name, Vector3 at) { var t = new GameObject(name).transform; t.position = at; return t; }

        /// <summary>
        /// All builders get the same new Script component, so NavScene.Ref can register object
        /// references on it before the built command strings are chained on that object and run
        /// once.
        /// </summary>
        public static void Run(params System.Func<Script, string>[] commands)
        {
            var go = new GameObject("Script");
            var script = go.AddComponent<Script>();
            var built = new string[commands.Length];
            // Builders are invoked in argument order, so the references are registered in the same
            // order as the commands.
            for (int i = 0; i < commands.Length; i++) built[i] = commands[i](script);
            Graphs.Chain(go, built).Run();
        }

        /// <summary>
        /// Looks the field up on the object's runtime type; if the name is wrong, GetField returns
        /// null and the call throws.
        /// </summary>
        public static T Get<T>(object o, string field) => (T)o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        /// <summary>
        /// Takes the declaring type explicitly, because GetField with NonPublic and Instance does
        /// not find private fields declared on a base class when the instance is a subclass.
        /// </summary>
        static T Priv<T>(System.Type t, object o, string field) => (T)t.GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        public static float LookWeight(Animator a) => Priv<float>(typeof(Animator), a, "_lookAtWeight");
        /// <summary>
        /// Reads the private field through typeof(Actor), so it also works on a NonPlayerCharacter
        /// or another Actor subclass.
        /// </summary>
        public static Transform LookTarget(Actor a) => Priv<Transform>(typeof(Actor), a, "_targetLookAt");

        // An object holding the given game components, woken once they are all set up.
        public static GameObject Obj(string name, Vector3 at, System.Action<GameObject> setup)
        {
            var go = new GameObject(name);
            // While the object is inactive, components added by setup do not run Awake or OnEnable
            // with their default field values.
            go.SetActive(false);
            go.transform.position = at;
            setup(go);
            go.SetActive(true);
            return go;
        }
    }

    public class CharacterCommandTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test starts from a reset loop and
        /// from Random seed 7.
        /// </summary>
        public CharacterCommandTests() { EngineLoop.Reset(); UnityEngine.Random.InitState(7); }

        [Fact]
        public void CharacterCommandsSpawnTurnLookPropsFollowCopyPosessFlattenAndDespawn()
        {
            NavScene.Floor();
            NavScene.MainCamera();
            var player = NavScene.Player(new Vector3(8, 0, 2));
            Transform a = Chars.Loc("A", new Vector3(3, 0, 1)), left = Chars.Loc("Left", new Vector3(0, 0, 1)), look = Chars.Loc("Look", new Vector3(3, 1.5f, -2));
            var normal = new Material((Shader)null) { name = "Normal" };
            var scary = new Material((Shader)null) { name = "Scary" };
            // The follower starts disabled, so only the PreparePush command can enable it; its
            // 2-unit upward offset is checked later against jonas's position.
            var lantern = Chars.Obj("Lantern", Vector3.zero, g => { var f = g.AddComponent<FollowCharacter>(); f.characterID = "jonas"; f.offset = Vector3.up * 2; f.enabled = false; });
            // The Copycat is disabled until EnableCopycat switches it on later in the chain.
            var mirror = Chars.Obj("Mirror", new Vector3(0, 0, 9), g => g.AddComponent<Copycat>().enabled = false);
            // The light starts off; after SwitchFlashlight the test expects it to be enabled.
            var torch = Chars.Obj("Torch", Vector3.zero, g => { var l = g.AddComponent<Light>(); l.enabled = false; g.AddComponent<CharacterFlashlight>().lights = new[] { l }; });

            // Jonas spawns at locator A (3, 0, 1); two frames pass before the actor is looked up
            // by name.
            Chars.Run(s => Graphs.Command("SpawnCharacter", Graphs.Param("characterID", "jonas"), Graphs.Param("locator", NavScene.Ref(s, a))));
            EngineLoop.RunFrames(2);
            var jonas = Actor.GetActorWithName("Jonas");
            var anim = jonas.GetComponent<Animator>();
            Assert.True((jonas.transform.position - a.position).magnitude < 0.01f);

            // Ten commands run in one chain on one Script; each check below matches one of them.
            Chars.Run(s => Graphs.Command("SetCharacterDirection", Graphs.Param("characterID", "jonas"), Graphs.Param("locator", NavScene.Ref(s, left)), Graphs.Param("alignment", 0)),
                s => Graphs.Command("LookAt", Graphs.Param("characterID", "jonas"), Graphs.Param("locator", NavScene.Ref(s, look))),
                s => Graphs.Command("SetCharMaxSpeed", Graphs.Param("characterID", "jonas"), Graphs.Param("speed", 0.5f)),
                s => Graphs.Command("EnableProp", Graphs.Param("characterID", "jonas"), Graphs.Param("prop", "scary_eyes"), Graphs.Param("on", true)),
                s => Graphs.Command("SetCharacterMaterial", Graphs.Param("characterID", "jonas"), Graphs.Param("material", NavScene.Ref(s, normal))),
                s => Graphs.Command("SetCharacterLayer", Graphs.Param("characterID", "jonas"), Graphs.Param("layer", "Foreground")),
                s => Graphs.Command("PreparePush", Graphs.Param("followComp", NavScene.Ref(s, lantern.GetComponent<FollowCharacter>())), Graphs.Param("on", true)),
                s => Graphs.Command("EnableCopycat", Graphs.Param("copycat", NavScene.Ref(s, mirror.GetComponent<Copycat>())), Graphs.Param("on", true)),
                s => Graphs.Command("SetCopycatSetting", Graphs.Param("copycat", NavScene.Ref(s, mirror.GetComponent<Copycat>())), Graphs.Param("followPosRot", true)),
                s => Graphs.Command("SwitchFlashlight", Graphs.Param("flashlight", NavScene.Ref(s, torch.GetComponent<CharacterFlashlight>())), Graphs.Param("on", true)));
            // Holding A drives the player, which gives the copycat a nonzero InputSpeed and a
            // moving position to mirror.
            FakeInput.PressKey(KeyCode.A);
            // One second lets the turn, the look-at weight and the follower settle before anything
            // is read.
            EngineLoop.RunSeconds(1);
            Assert.True(jonas.transform.forward.x < -0.9f, "faces left: " + jonas.transform.forward);
            Assert.Same(look, Chars.LookTarget(jonas));
            // The look-at IK rises to its 0.2 cap and the look point reaches the target.
            Assert.Equal(0.2f, Chars.LookWeight(anim), 3);
            // The look point only needs to come within 0.5 of the target, since it may still be
            // easing.
            Assert.True((Chars.Get<Vector3>(anim, "_lookAtPosition") - look.position).magnitude < 0.5f);
            Assert.Equal(0.5f, jonas.curMaxSpeed);
            var props = jonas.GetComponent<CharacterProps>();
            Assert.True(props.GetProp("scary_eyes").activeSelf);
            Assert.Same(normal, props.characterRenderer.sharedMaterial);
            Assert.Equal("Foreground", props.characterRenderer.sortingLayerName);
            // This is exact equality: the lantern sits at jonas plus (0, 2, 0) with no lag.
            Assert.Equal(jonas.transform.position + Vector3.up * 2, lantern.transform.position);
            var playerAnim = player.GetComponent<Animator>();
            Assert.True(playerAnim.GetFloat("InputSpeed") > 0.5f);
            // The mirror copies both the player's InputSpeed and, because followPosRot is true,
            // its position.
            Assert.Equal(playerAnim.GetFloat("InputSpeed"), mirror.GetComponent<Animator>().GetFloat("InputSpeed"));
            Assert.Equal(player.transform.position, mirror.transform.position);
            Assert.True(torch.GetComponent<Light>().enabled);
            FakeInput.ReleaseKey(KeyCode.A);

            // LookAtCharacter aims at the other's head; LookAway lets the weight fall to nothing.
            var alexHead = player.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.Head);
            // bodyPart is passed as the int value of HumanBodyBones.Head, and the expected target
            // is the player's head bone.
            Chars.Run(s => Graphs.Command("LookAtCharacter", Graphs.Param("characterID", "jonas"), Graphs.Param("characterLookID", "alex"), Graphs.Param("bodyPart", (int)HumanBodyBones.Head)));
            Assert.Same(alexHead, Chars.LookTarget(jonas));
            // Disabling the copycat in the same chain is expected to drop the mirror's InputSpeed
            // to 0.
            Chars.Run(s => Graphs.Command("LookAway", Graphs.Param("characterID", "jonas")),
                s => Graphs.Command("EnableCopycat", Graphs.Param("copycat", NavScene.Ref(s, mirror.GetComponent<Copycat>())), Graphs.Param("on", false)));
            // 1.5 s is enough for the weight to fall from its 0.2 cap to 0 and for the target to
            // clear.
            EngineLoop.RunSeconds(1.5f);
            Assert.Null(Chars.LookTarget(jonas));
            Assert.Equal(0f, Chars.LookWeight(anim));
            Assert.Equal(0f, mirror.GetComponent<Animator>().GetFloat("InputSpeed"));

            // While Alex speaks, Jonas glances at Alex's head.
            Chars.Run(s => Graphs.Command("LoadDlgPack", Graphs.Param("packageName", "Prologue"), Graphs.Param("async", false)),
                s => Graphs.Command("PlayLine", Graphs.Param("speaker", NavScene.Ref(s, player.GetComponent<Speaker>())), Graphs.Param("packageName", "Prologue"), Graphs.Param("lineID", "alex_0001"), Graphs.Param("duration", 3f)));
            Assert.True(EngineLoop.RunUntil(() => Chars.LookTarget(jonas) == alexHead, 3f));

            // Possess and flatten run together: possession is expected to bring the scary_prt
            // prop, the scary material and the PosessedCharacters layer, and flattening squashes
            // the renderer's z scale to 0.05.
            Chars.Run(s => Graphs.Command("PosessCharacter", Graphs.Param("characterID", "jonas"), Graphs.Param("scaryMaterial", NavScene.Ref(s, scary))),
                s => Graphs.Command("FlattenCharacter", Graphs.Param("characterID", "jonas"), Graphs.Param("flat", true)));
            Assert.True(props.GetProp("scary_prt").activeSelf);
            Assert.Same(scary, props.characterRenderer.sharedMaterial);
            Assert.Equal(LayerMask.NameToLayer("PosessedCharacters"), jonas.gameObject.layer);
            Assert.Equal(0.05f, props.characterRenderer.transform.localScale.z, 3);
            Chars.Run(s => Graphs.Command("FlattenCharacter", Graphs.Param("characterID", "jonas"), Graphs.Param("flat", false)));
            Assert.Equal(1f, props.characterRenderer.transform.localScale.z, 3);
            // Two frames pass because Unity destroys objects at the end of a frame.
            Chars.Run(s => Graphs.Command("DespawnCharacter", Graphs.Param("characterID", "jonas")));
            EngineLoop.RunFrames(2);
            // This uses == null rather than Assert.Null, because a destroyed Unity object equals
            // null only through UnityEngine.Object's overloaded operator.
            Assert.True(Actor.GetActorWithName("Jonas") == null);
            Assert.True(CharacterDatabase.main.GetEntry("jonas").runtimeActor == null);
        }
    }

    public class TouchWalkTests
    {
        public TouchWalkTests() { EngineLoop.Reset(); }

        [Fact]
        public void InTouchModeAnNpcTurnsAndWalksWithNoPlayerSpawned()
        {
            NavScene.Floor();
            NavScene.MainCamera();
            // The manager is initialised and a stationary touch is faked before the first frame
            // runs, so touch input is present when the mode is chosen.
            Oxenfree.ControlModeManager.Init();
            FakeInput.SetTouches(new Touch { position = Vector2.one, phase = TouchPhase.Stationary });
            // No player is spawned; the NPC must walk on its own.
            var jonas = NavScene.Spawn<NonPlayerCharacter>("Prefabs/Characters/Jonas", new Vector3(2, 0, 1));
            // One frame wakes the NPC before SetDestination is called.
            EngineLoop.RunFrame();
            jonas.SetDestination(new Vector3(8, 0, 1));
            // 30 frames are enough for the turn toward +x to show but not for the walk to end.
            EngineLoop.RunFrames(30);
            Assert.Equal(ControlMode.Touch, Oxenfree.ControlModeManager.main.controlMode);
            Assert.True(jonas.transform.forward.x > 0.5f, "turned to " + jonas.transform.forward);
            // RunUntil returns false if the NPC still moves after 6 s, and that fails the test.
            Assert.True(EngineLoop.RunUntil(() => !jonas.isMoving, 6f));
            Assert.True(jonas.transform.position.x > 7f, "walked to " + jonas.transform.position);
        }
    }

    public class AnimationStateTests
    {
        /// <summary>
        /// Seed 3 fixes OcassionallyTriggerState's random timings, so the 2-second trigger check
        /// holds on every run.
        /// </summary>
        public AnimationStateTests() { EngineLoop.Reset(); UnityEngine.Random.InitState(3); }

        // A character as a scene holds one: agent, actor and an animator whose layer-0 machine holds the given behaviours.
        static Actor Character(string name, Vector3 at, params StateMachineBehaviour[] behaviours) => Chars.Obj(name, at, g =>
        {
            // The Head and RightHand children give name lookups something to find; RightHand is
            // the mount and the spawn point checked in the state behaviour test.
            new GameObject("Head").transform.SetParent(g.transform, false);
            new GameObject("RightHand").transform.SetParent(g.transform, false);
            g.AddComponent<Animator>().stateMachineBehaviours = new List<StateMachineBehaviour>(behaviours);
            g.AddComponent<Actor>().actorName = name;
        }).GetComponent<Actor>();

        /// <summary>
        /// Creates a behaviour asset and configures it through the callback before it is handed to
        /// the animator.
        /// </summary>
        static T New<T>(System.Action<T> set) where T : ScriptableObject { var b = ScriptableObject.CreateInstance<T>(); set(b); return b; }

        [Fact]
        public void MatchTargetTurnAroundAndKeepOnNavMeshStatesMoveTheCharacterOnTheMesh()
        {
            NavScene.Floor();
            // SetMatchTargetPosition samples the mesh 2 ahead; the match carries the root there over 0.1-0.4.
            var jumper = Character("Jumper", new Vector3(3, 0, 1),
                New<SetMatchTargetPosition>(b => b.offset = new Vector3(0, 0, 2)),
                New<MatchTargetAnimState>(b => { b.matchStart = 0.1f; b.matchEnd = 0.4f; b.tweenStart = 0.5f; b.rotationMatchWeight = 0f; }));
            // Root motion must be on for a match target to move the transform.
            var anim = jumper.GetComponent<Animator>();
            anim.applyRootMotion = true;
            anim.Play("Jump", 0, 0f);
            // 0.3 s after the jump starts, the animator is expected to be inside its match window.
            EngineLoop.RunSeconds(0.3f);
            Assert.True(anim.isMatchingTarget);
            EngineLoop.RunSeconds(0.5f);
            // The start (3, 0, 1) plus the sampled offset (0, 0, 2) gives the expected (3, 0, 3).
            Assert.True((jumper.transform.position - new Vector3(3, 0, 3)).magnitude < 0.05f, "matched to " + jumper.transform.position);
            // SetMatchPosition hands a locator to the match state.
            anim.stateMachineBehaviours.RemoveAt(0);
            jumper.SetMatchPosition(Chars.Loc("Ledge", new Vector3(6, 0, 2)));
            anim.Play("Jump", 0, 0f);
            EngineLoop.RunSeconds(0.8f);
            Assert.True((jumper.transform.position - new Vector3(6, 0, 2)).magnitude < 0.05f, "matched to " + jumper.transform.position);

            // On the lone edge facing +x, TurnAround ends facing -x on the edge.
            var turner = Character("Turner", new Vector3(12, 0, 0), New<TurnAroundState>(b => b.matchEnd = 0.5f));
            turner.transform.forward = Vector3.right;
            turner.GetComponent<Animator>().Play("TurnAround", 0, 0f);
            EngineLoop.RunSeconds(0.7f);
            Assert.True(turner.transform.forward.x < -0.99f, "turned to " + turner.transform.forward);
            // Exact equality: the turn must not shift the root along the edge.
            Assert.Equal(new Vector3(12, 0, 0), turner.transform.position);

            // SimpleKeepOnNavMesh puts a root lifted off the floor back on it.
            var keeper = Character("Keeper", new Vector3(5, 0, 2), New<SimpleKeepOnNavMeshState>(b => b.viableSurface = NavMeshSurfaceType.Normal));
            keeper.GetComponent<Animator>().Play("Idle", 0, 0f);
            // Lifting the root 3 units while Idle plays gives the keep-on-mesh state something to
            // correct.
            keeper.transform.position = new Vector3(5, 3, 2);
            EngineLoop.RunFrames(2);
            Assert.Equal(new Vector3(5, 0, 2), keeper.transform.position);
        }

        [Fact]
        public void AltTimingsApplyToTheLiveCharacterOfTheirId()
        {
            NavScene.Floor();
            NavScene.MainCamera();
            // The Jonas prefab gets one frame to wake before behaviours are added to its animator.
            var jonas = NavScene.Spawn<Actor>("Prefabs/Characters/Jonas", new Vector3(3, 0, 1));
            EngineLoop.RunFrame();
            var anim = jonas.GetComponent<Animator>();
            var match = New<MatchTargetAnimState>(b =>
            {
                // With the default timings the match would not even start until 0.8. The alt
                // timing for id jonas (0.1 to 0.3) ends early, so reaching the ledge by 0.6 s
                // shows that the alt timing was chosen from the character's id.
                b.matchStart = b.matchSet = 0.8f; b.matchEnd = 0.9f; b.tweenStart = 1f;
                b.altTimings.Add(new MatchTargetAnimState.MatchTiming { characterID = "jonas", matchStart = 0.1f, matchEnd = 0.3f, tweenStart = 1f, clipLength = 1f });
            });
            anim.stateMachineBehaviours.Add(match);
            jonas.SetMatchPosition(Chars.Loc("Ledge", new Vector3(6, 0, 2)));
            anim.Play("Jump", 0, 0f);
            EngineLoop.RunSeconds(0.6f);
            Assert.True((jonas.transform.position - new Vector3(6, 0, 2)).magnitude < 0.3f, "matched to " + jonas.transform.position);
        }

        [Fact]
        public void StateBehavioursPlayIdlesTriggersLayersLookCapsPropsSpawnsSoundsAndDestroy()
        {
            var clip = Resources.Load<AudioClip>("Audio/Player/Click");
            // Seven behaviours sit on one state, so a single Idle play exercises all of them at
            // once.
            var actor = Character("Alex", Vector3.zero,
                New<OcassionallyTriggerState>(b => { b.minTime = 1; b.maxTime = 2; b.maxVariation = 3; }),
                New<SetLayerInfluenceState>(b => { b.layer = "FullBody"; b.influence = 0.7f; }),
                New<CapLookAtInfluenceState>(b => b.cap = 0.1f),
                New<EnablePropState>(b => { b.prop = "torch"; b.mount = "RightHand"; b.delay = 0.5f; }),
                New<SpawnPrefabState>(b => { b.prefab = new GameObject("Spark"); b.delay = 0.5f; }),
                New<PlaySoundOnState>(b => { b.clip = clip; b.loop = true; }),
                New<IsMobileButton>(b => { }));
            var anim = actor.GetComponent<Animator>();
            // Naming layer 1 FullBody through the animator's private m_Layers list lets
            // SetLayerInfluenceState find it by name; its weight is read back by index 1.
            typeof(Animator).GetField("m_Layers", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(anim, new List<string> { "Base Layer", "FullBody" });
            var torch = new GameObject("Torch");
            torch.SetActive(false);
            // The torch starts inactive and is registered as prop torch, which EnablePropState
            // switches on after its delay.
            actor.gameObject.AddComponent<CharacterProps>().props.Add(new CharacterProps.Prop { name = "torch", prop = torch });
            // With control modes initialised, IsMobileButton is expected to leave IsMobile false.
            Oxenfree.ControlModeManager.Init();

            anim.Play("Idle", 0, 0f);
            EngineLoop.RunFrame();
            Assert.Equal(0.7f, anim.GetLayerWeight(1));
            Assert.False(anim.GetBool("IsMobile"));
            // The looping sound plays on entry through an object named temp_audio.
            Assert.NotNull(GameObject.Find("temp_audio"));
            // 0.6 s passes the 0.5 s delay of the prop and the spawn; by then the first temp_audio
            // is gone.
            EngineLoop.RunSeconds(0.6f);
            Assert.True(torch.activeSelf);
            Assert.Same(actor.transform.Find("RightHand"), torch.transform.parent);
            Assert.Equal(actor.transform.Find("RightHand").position, GameObject.Find("Spark(Clone)").transform.position);
            Assert.Null(GameObject.Find("temp_audio"));
            // Each loop of the state plays the sound again; the trigger fires within 2 s; the look cap eases to 0.1.
            EngineLoop.RunSeconds(0.5f);
            Assert.NotNull(GameObject.Find("temp_audio"));
            EngineLoop.RunSeconds(1f);
            // With maxVariation 3, AnimIndex must be 0, 1 or 2; the trigger is set between minTime
            // 1 and maxTime 2.
            Assert.True(anim.GetBool("PersistentAction"));
            Assert.InRange(anim.GetInteger("AnimIndex"), 0, 2);
            Assert.Equal(0.1f, Chars.Get<float>(actor, "_lookAtCap"), 2);

            // A random idle is cross-faded to; PlayStateOnEnter plays its clip on the named layer.
            var idle = New<RandomIdleAnimState>(b => b.idleAnimStates = new List<string> { "Idle_Stretch" });
            // The behaviours are called directly with OnStateEnter rather than being added to the
            // animator.
            idle.OnStateEnter(anim, anim.GetCurrentAnimatorStateInfo(0), 0);
            New<PlayStateOnEnter>(b => b.anim = "Wave").OnStateEnter(anim, anim.GetCurrentAnimatorStateInfo(0), 0);
            EngineLoop.RunSeconds(0.3f);
            Assert.True(anim.GetCurrentAnimatorStateInfo(0).IsName("Idle_Stretch"));
            Assert.True(anim.GetCurrentAnimatorStateInfo(1).IsName("Wave"));

            // Leaving a state with a DestroyOnExit behaviour removes the object.
            anim.stateMachineBehaviours.Add(New<DestroyOnExitState>(b => b.delay = 0.1f));
            anim.Play("Walk", 0, 0f);
            EngineLoop.RunSeconds(0.5f);
            // A destroyed component equals null only through Unity's overloaded ==.
            Assert.True(actor == null);
        }

        [Fact]
        public void AnimationEventsPlaySoundsAndFootstepsWhileMoving()
        {
            NavScene.Floor();
            NavScene.MainCamera();
            var jonas = NavScene.Spawn<NonPlayerCharacter>("Prefabs/Characters/Jonas", new Vector3(1, 0, 1));
            var clip = Resources.Load<AudioClip>("Audio/Player/Click");
            var events = jonas.gameObject.AddComponent<AnimationEvents>();
            events.footsteps.possibleSounds.Add(clip);
            // The footstep source is taken to be the AudioSource on the last child under the
            // AnimationEvents object.
            var steps = events.transform.GetChild(events.transform.childCount - 1).GetComponent<AudioSource>();
            EngineLoop.RunFrame();
            jonas.SendMessage("PlayFootstep");
            // A footstep sent while the NPC stands still is expected not to play.
            Assert.False(steps.isPlaying);
            jonas.SendMessage("PlaySound", clip);
            // PlaySound plays the clip on the character's own AudioSource.
            Assert.True(jonas.GetComponent<AudioSource>().isPlaying);
            jonas.SetDestination(new Vector3(9, 0, 1));
            EngineLoop.RunSeconds(1f);
            // After a second of walking, the same message does play the footstep.
            jonas.SendMessage("PlayFootstep");
            Assert.True(steps.isPlaying);
        }

        // A looping state left part way and entered again plays its sound once on entry.
        [Fact]
        public void LoopingStateSoundPlaysOnceOnReentry()
        {
            var actor = Character("Alex", Vector3.zero, New<PlaySoundOnState>(b => { b.clip = Resources.Load<AudioClip>("Audio/Player/Click"); b.loop = true; }));
            var anim = actor.GetComponent<Animator>();
            anim.Play("Idle", 0, 0f);
            EngineLoop.RunSeconds(0.6f);
            // Restarting Idle from 0 after 0.6 s re-enters the looping state partway through.
            anim.Play("Idle", 0, 0f);
            EngineLoop.RunFrames(3);
            // After three frames there must be exactly one temp_audio source, so entering again
            // does not stack sounds.
            Assert.Single(Object.FindObjectsOfType<AudioSource>(), s => s.name == "temp_audio");
        }
    }
}
