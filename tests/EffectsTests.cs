/*
 * Scripted commands and scene components are run through a simulated engine loop, and the tests
 * check the camera effects, lights, audio, particles and materials they change. Each test builds
 * its objects by hand and registers the targets in a Script's serialized object list. It then runs
 * command chains that refer to those targets by index and advances frames or seconds so that eased
 * or timed changes can settle before the assertions. The shared engine loop is reset for every
 * test, so no state carries over between tests.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityStandardAssets.ImageEffects;
using Xunit;
using static Tests.Graphs;
using static Tests.RadioTests;

namespace Tests
{
    public class EffectsTests
    {
        /// <summary>
        /// xUnit creates a new instance of the class for each test, so this reset runs before every
        /// test method.
        /// </summary>
        public EffectsTests() { EngineLoop.Reset(); }

        /// <summary>
        /// Builds a command chain on the owner and runs it at once. The script is returned so a
        /// caller could inspect it, but the tests here ignore it.
        /// </summary>
        static Script Run(GameObject owner, params string[] commands) { var s = Chain(owner, commands); s.Run(); return s; }

        [Fact]
        public void ScreenEffectCommandsDriveTheCameraEffects()
        {
            var cam = MainCamera();
            var ghost = cam.GetComponent<FullScreenGhostEffect>();
            // Stage-driven ghost settings are enabled so that the SetGhostEffect stage below
            // decides the noise values.
            ghost.useStages = true;
            var ccc = cam.GetComponent<ColorCorrectionCurves>();
            var runner = new GameObject("Script");
            var refs = runner.AddComponent<Script>().serializedObjects;
            // AddObjectReference returns the index that Param values pass to commands. Ghost and
            // animator are registered first, so g and anim are the only valid object indices in
            // this test.
            int g = refs.AddObjectReference(ghost), anim = refs.AddObjectReference(cam.GetComponent<Animator>());
            // Both effects start disabled, so the later enabled asserts can only pass if the
            // commands turned them on.
            cam.AddComponent<GlitchEffect>().enabled = false;
            cam.AddComponent<UnderwaterCamera>().enabled = false;

            Run(runner, Command("SetGhostEffect", Param("effectObj", g), Param("stage", 5)), Command("ScreenShake", Param("weight", 0.5f)),
                Command("SetColorShift", Param("r", -0.2f), Param("g", 0f), Param("b", 0f)), Command("UnderWaterEffect", Param("on", true)),
                Command("GlitchEffectV2", Param("camera", anim), Param("last", true)));
            // Thirty frames give the eased ghost, shake and colour changes time to reach their
            // asserted values.
            EngineLoop.RunFrames(30);
            Assert.True(ghost.enabled && ghost.noiseAmount > 0f && ghost.noiseThreshold < 1f);
            Assert.Equal(0.5f, cam.GetComponent<Animator>().GetLayerWeight(2));
            Assert.True(ccc.enabled);
            Assert.Equal(-0.2f, ccc.redChannel.keys[0].value, 3);
            // A red shift of -0.2 is expected to lower the top of the red ramp from 1 to 0.8,
            // checked to two decimals.
            Assert.Equal(0.8f, ccc.rgbRamp[255].r, 2);
            Assert.True(cam.GetComponent<UnderwaterCamera>().enabled);
            Assert.True(cam.GetComponent<GlitchEffect>().enabled);
            // GlitchEffectV2 is expected to switch itself off again within about a second.
            EngineLoop.RunSeconds(1.1f);
            Assert.False(cam.GetComponent<GlitchEffect>().enabled);

            // GlitchEffect is given the ghost index here, so its effect shows on the ghost's
            // brightness offset (10 after one frame) and ends with the ghost disabled once its
            // 0.25 seconds have passed.
            Run(runner, Command("InvertColorShift"), Command("GlitchEffect", Param("camera", g), Param("time", 0.25f)));
            EngineLoop.RunFrame();
            Assert.Equal(0f, ccc.redChannel.keys[1].value);
            Assert.Equal(10f, ghost.brightnessOffset);
            EngineLoop.RunSeconds(0.3f);
            Assert.False(ghost.enabled);
            Run(runner, Command("ResetColorCorrect"), Command("SetNoiseAmount", Param("camera", g), Param("amount", 0.3f)),
                Command("QuickColorShift", Param("r", 0f), Param("g", 0.5f), Param("b", 0f), Param("colorshitftime", 0.5f), Param("stay", false)));
            EngineLoop.RunFrame();
            // The range allows the noise to sit slightly below the 0.3 target after one eased
            // frame.
            Assert.InRange(ghost.noiseAmount, 0.29f, 0.3f);
            Assert.True(ghost.enabled);
            // A green shift of 0.5 gives a green key of 1 + 0.5 = 1.5. Red has been reset to 1 by
            // ResetColorCorrect.
            Assert.Equal(1.5f, ccc.greenChannel.keys[1].value, 3);
            Assert.Equal(1f, ccc.redChannel.keys[1].value, 3);
            // With stay false, the quick shift lasts its 0.5 second colorshitftime and then
            // returns green to 1.
            EngineLoop.RunSeconds(0.6f);
            Assert.Equal(1f, ccc.greenChannel.keys[1].value, 3);
            Run(runner, Command("QuickGlitch", Param("intensity", 0.2f), Param("glitchtime", 0.2f), Param("stay", false)));
            EngineLoop.RunFrame();
            // QuickGlitch sets the noise to its intensity at once. With stay false it disables the
            // ghost after the 0.2 second glitchtime.
            Assert.Equal(0.2f, ghost.noiseAmount);
            EngineLoop.RunSeconds(0.3f);
            Assert.False(ghost.enabled);
        }

        [Fact]
        public void TeleportTransitionEasesTheGhostEffectTowardItsStage()
        {
            var ghost = MainCamera().GetComponent<FullScreenGhostEffect>();
            var transition = new GameObject("Teleport").AddComponent<PortalTeleportTransition>();
            // Stage 5 is expected, after one second of easing, to push the brightness offset above
            // 100 and the noise threshold below zero.
            transition.SetStage(5);
            EngineLoop.RunSeconds(1f);
            Assert.True(ghost.enabled);
            Assert.True(ghost.brightnessOffset > 100f && ghost.noiseThreshold < 0f);
        }

        [Fact]
        public void GlowFireAndParticleCommandsChangeTheWorld()
        {
            var lamp = new GameObject("Lamp");
            var glow = lamp.AddComponent<GlowingObject>();
            var fire = new GameObject("Fire");
            // The object stays inactive until its light and child particle system are attached,
            // because Unity does not run Awake or OnEnable on inactive objects.
            fire.SetActive(false);
            var f = fire.AddComponent<Fire>();
            f.lightObj = fire.AddComponent<Light>();
            f.lightObj.intensity = 0f;
            var flames = new GameObject("Flames").AddComponent<ParticleSystem>();
            flames.transform.parent = fire.transform;
            fire.SetActive(true);
            EngineLoop.RunFrame();
            var runner = new GameObject("Script");
            var refs = runner.AddComponent<Script>().serializedObjects;
            Run(runner, Command("SetGlow", Param("obj", refs.AddObjectReference(glow)), Param("target", 3f), Param("time", 0.5f)),
                Command("EnableFire", Param("fire", refs.AddObjectReference(f)), Param("on", true)),
                Command("PlayParticle", Param("particle", refs.AddObjectReference(flames))));
            EngineLoop.RunSeconds(1.2f);
            Assert.Equal(3f, glow.intensity);
            Assert.True(f.isOn);
            Assert.True(flames.emission.enabled);
            Assert.True(flames.isPlaying);
            Assert.Equal(1f, f.lightObj.intensity);
            // These indices depend on registration order above: glow is 0, the fire is 1 and the
            // flames are 2.
            Run(runner, Command("StopParticle", Param("particle", 2)), Command("EnableFire", Param("fire", 1), Param("on", false)));
            EngineLoop.RunSeconds(1.1f);
            // Turning the fire off is expected to stop its particles and emission and to bring the
            // light intensity back to zero.
            Assert.False(flames.isPlaying || f.isOn || flames.emission.enabled);
            Assert.Equal(0f, f.lightObj.intensity);
        }

        [Fact]
        public void GlowingObjectConstantUpdateReappliesToRenderersShownLater()
        {
            var lamp = new GameObject("Lamp");
            var bulb = new GameObject("Bulb");
            bulb.transform.parent = lamp.transform;
            var rend = bulb.AddComponent<MeshRenderer>();
            rend.sharedMaterial = new Material(Shader.Find("Glow"));
            rend.sharedMaterial.SetFloat("_Intensity", 0f);
            var glow = lamp.AddComponent<GlowingObject>();
            glow.constantUpdate = true;
            // The bulb is hidden while the intensity changes, so only the constant update can
            // apply 3 to it once it is shown again.
            bulb.SetActive(false);
            glow.intensity = 3f;
            bulb.SetActive(true);
            EngineLoop.RunFrame();
            Assert.Equal(3f, rend.material.GetFloat("_Intensity"));
        }

        [Fact]
        public void AudioFadesRoutesAndFollowsThePlayer()
        {
            var mvm = MasterVolumeManager.main;
            var music = new GameObject("Music");
            var src = music.AddComponent<AudioSource>();
            src.volume = 0f;
            src.outputAudioMixerGroup = Resources.Load<UnityEngine.Audio.AudioMixerGroup>("Audio/Mixer/Music");
            music.AddComponent<AudioFade>().approxSecondsToFade = 1;
            var ui = new GameObject("UI");
            ui.AddComponent<AudioSource>().outputAudioMixerGroup = Resources.Load<UnityEngine.Audio.AudioMixerGroup>("Audio/Mixer/SFX_Menu");
            ui.AddComponent<UISound>();
            // Adding UISound is expected to keep the menu SFX group on the source and to let it
            // play while the listener is paused.
            Assert.Same(mvm.sfxMenu, ui.GetComponent<AudioSource>().outputAudioMixerGroup);
            Assert.True(ui.GetComponent<AudioSource>().ignoreListenerPause);
            // A source routed to the Music group is expected to be moved to the manager's global
            // music mixer.
            mvm.ProcessAudioSource(src);
            Assert.Same(mvm.globalMusicMixer, src.outputAudioMixerGroup);
            EngineLoop.RunSeconds(2.1f);
            Assert.True(src.volume >= 1f);
            // After reaching full volume, AudioFade removes itself from the object.
            Assert.Null(music.GetComponent<AudioFade>());

            // SimpleMusic fades out and goes away once another scene loads.
            src.clip = Clip();
            src.loop = true;
            src.Play();
            var sm = music.AddComponent<SimpleMusic>();
            sm.fadeTime = 1f;
            EngineLoop.RunFrame();
            // Loading another scene is what starts SimpleMusic's one second fade. Within 0.4
            // seconds the music object is destroyed.
            SceneManager.LoadScene("Other");
            EngineLoop.RunSeconds(0.1f);
            Assert.True(src.volume < 1f);
            EngineLoop.RunSeconds(0.3f);
            // Unity's overloaded == reports a destroyed object as null, even though the C#
            // reference is still held.
            Assert.True(music == null);

            // Buttons play their submit and cancel sounds, three frames apart at least.
            var button = new GameObject("Button");
            var ba = button.AddComponent<ButtonAudio>();
            ba.onSubmit = new GameObject("Submit").AddComponent<AudioSource>();
            ba.onCancel = new GameObject("Cancel").AddComponent<AudioSource>();
            ba.onSubmit.clip = ba.onCancel.clip = Clip();
            // Three frames are run first so the submit sound is not blocked by the minimum
            // spacing.
            EngineLoop.RunFrames(3);
            ExecuteEvents.Execute(button, new BaseEventData(null), ExecuteEvents.submitHandler);
            ExecuteEvents.Execute(button, new BaseEventData(null), ExecuteEvents.cancelHandler);
            Assert.True(ba.onSubmit.isPlaying);
            // The cancel that comes right after a submit is swallowed because fewer than three
            // frames have passed.
            Assert.False(ba.onCancel.isPlaying);
            EngineLoop.RunFrames(3);
            ExecuteEvents.Execute(button, new BaseEventData(null), ExecuteEvents.cancelHandler);
            Assert.True(ba.onCancel.isPlaying);
        }

        [Fact]
        public void LightsLinesLeaksMirrorsAndFadesFollowTheirSources()
        {
            var cam = MainCamera();
            // The camera sits at z = -10. The light-leak quad's distance from it is checked below.
            cam.transform.position = new Vector3(0, 0, -10);
            var runner = new GameObject("Script");
            var refs = runner.AddComponent<Script>().serializedObjects;
            // The character's flashlight beam, followed onto the z target's plane by an environment light and its duplicate.
            var flashlight = new GameObject("Flashlight").AddComponent<CharacterFlashlight>();
            var beam = new GameObject("Beam").AddComponent<Light>();
            beam.transform.position = new Vector3(3, 2, -1);
            flashlight.lights = new[] { beam };
            var target = new GameObject("ZTarget").AddComponent<EnvFlashlightZTarget>();
            target.transform.position = new Vector3(0, 0, 5);
            // With a duplicate requested, a second follower is expected at the target plane plus
            // DuplicateZOffset, which is z = 5 + 2 = 7.
            target.NeedDuplicate = true;
            target.DuplicateZOffset = 2f;
            var env = new GameObject("EnvLight").AddComponent<EnvFlashlight>();
            env.gameObject.AddComponent<Light>();
            env.lightToFollow = beam;
            var arm = new GameObject("Arm");
            var lean = new GameObject("Lean").AddComponent<EnvFlashlight>();
            // A non-follower is only expected to turn its forward direction. Its asserted z
            // component is 0.5.
            lean.isFollower = false;
            lean.transform.parent = arm.transform;
            lean.transform.forward = Vector3.right;
            // LightDuplicate, TramCord, LightLeak, SwapToShader and IsMobileMaterial as a scene holds them.
            var from = new GameObject("From").AddComponent<Light>();
            from.color = Color.red;
            from.range = 7f;
            var dup = new GameObject("Dup").AddComponent<LightDuplicate>();
            Set(dup, "_lightDuplicateFrom", from);
            Set(dup, "_lightDuplicateTo", dup.gameObject.AddComponent<Light>());
            var cordGo = new GameObject("Cord");
            // The cord is kept inactive until its LineRenderer and all four posts and wheels are
            // set, so its start-up code sees a complete setup.
            cordGo.SetActive(false);
            cordGo.AddComponent<LineRenderer>().positionCount = 4;
            var cord = cordGo.AddComponent<TramCord>();
            Transform At(float x) { var t = new GameObject("P").transform; t.position = new Vector3(x, 1, 0); return t; }
            (cord.leftPost, cord.leftWheel, cord.rightWheel, cord.rightPost) = (At(0), At(1), At(2), At(3));
            cordGo.SetActive(true);
            var leak = new GameObject("Leak").AddComponent<LightLeak>();
            leak._leakObject = new GameObject("Quad").AddComponent<MeshRenderer>();
            var shaded = new GameObject("Shaded");
            // The renderer, the swap shader and the mobile material are all attached while the
            // object is inactive, so they are all in place when it becomes active.
            shaded.SetActive(false);
            var mat = new Material(Shader.Find("Old"));
            shaded.AddComponent<MeshRenderer>().sharedMaterial = mat;
            shaded.AddComponent<SwapToShader>().shader = Shader.Find("New");
            Set(shaded.AddComponent<IsMobileMaterial>(), "_mobileMaterial", new Material(Shader.Find("Mobile")));
            shaded.SetActive(true);
            EngineLoop.RunFrames(2);

            var followers = Object.FindObjectsOfType<EnvFlashlight>().Where(e => e.isFollower).ToList();
            Assert.Equal(2, followers.Count);
            // The follower takes the beam's x and y (3, 2) and the z target's depth (5).
            Assert.Contains(followers, e => !e.IsDublicate && e.transform.position == new Vector3(3, 2, 5));
            Assert.Contains(followers, e => e.IsDublicate && e.transform.position == new Vector3(3, 2, 7) && e.GetComponent<Light>().cullingMask == 28);
            // The duplicate gets its own culling mask, while the beam's mask stays at -1, which
            // includes every layer.
            Assert.Equal(-1, beam.cullingMask);
            Assert.Equal(0.5f, lean.transform.forward.z, 2);
            Run(runner, Command("SwitchFlashlight", Param("flashlight", refs.AddObjectReference(flashlight)), Param("on", false)));
            Assert.False(beam.enabled);
            Assert.Equal(Color.red, dup.GetComponent<Light>().color);
            Assert.Equal(7f, dup.GetComponent<Light>().range);
            cord.leftWheel.position = new Vector3(1, -1, 0);
            EngineLoop.RunFrame();
            // Moving the left wheel must show up in the cord's second line point after one frame,
            // while the other three points keep their post and wheel positions.
            Assert.Equal(new[] { At(0).position, new Vector3(1, -1, 0), At(2).position, At(3).position }, Enumerable.Range(0, 4).Select(cordGo.GetComponent<LineRenderer>().GetPosition));
            Assert.Equal(20f, Vector3.Distance(cam.transform.position, leak._leakObject.transform.position), 3);
            Assert.Equal(Vector3.back, leak._leakObject.transform.forward);
            Assert.Equal("New", mat.shader.name);
            // The shader is changed on the shared material itself, not on a copy, so the renderer
            // still holds the same material.
            Assert.Same(mat, shaded.GetComponent<Renderer>().sharedMaterial);
            // A follower without a z target takes itself away.
            Object.Destroy(target.gameObject);
            var lonely = new GameObject("Lonely").AddComponent<EnvFlashlight>();
            lonely.lightToFollow = beam;
            EngineLoop.RunFrames(2);
            // Object.Destroy takes effect at the end of a frame, so frames are run before the
            // follower and its missing target are checked.
            Assert.True(lonely == null);

            // EnableGhostMirror swaps the mirror camera's mask and its effects.
            var mirror = new GameObject("Mirror");
            // The mirror starts inactive so its masks and effect lists are filled before it
            // becomes active.
            mirror.SetActive(false);
            var mirrorCam = new GameObject("MirrorCam").AddComponent<Camera>();
            mirrorCam.transform.parent = mirror.transform;
            var gm = mirror.AddComponent<GhostMirror>();
            gm.normalMask = 1;
            gm.ghostMask = 256;
            var leakEffect = mirrorCam.gameObject.AddComponent<LightLeakEffect>();
            leakEffect.enabled = false;
            gm.imageEffectsToEnable.Add(leakEffect);
            gm.postEffectsToEnable.Add(cam.GetComponent<ColorCorrectionCurves>());
            mirror.SetActive(true);
            int m = refs.AddObjectReference(gm);
            Run(runner, Command("EnableGhostMirror", Param("mirror", m), Param("on", true), Param("includeEffects", true)));
            Assert.Equal(256, mirrorCam.cullingMask);
            Assert.True(leakEffect.enabled && cam.GetComponent<ColorCorrectionCurves>().enabled);
            Run(runner, Command("EnableGhostMirror", Param("mirror", m), Param("on", false), Param("includeEffects", false)));
            Assert.Equal(1, mirrorCam.cullingMask);
            // With includeEffects false, only the culling mask goes back to 1. The effects that
            // were enabled earlier stay on.
            Assert.True(leakEffect.enabled);

            // FadeGlowingObject, FadeParticle and FadeParticles ease to their targets.
            var glow = new GameObject("Glow").AddComponent<GlowingObject>();
            glow.intensity = 1f;
            var smoke = new GameObject("Smoke");
            smoke.SetActive(false);
            var puffs = new GameObject("Puffs").AddComponent<ParticleSystem>();
            puffs.transform.parent = smoke.transform;
            // The smoke emits at 10 per second, so a target percent of 0.5 is expected to ease it
            // to 10 × 0.5 = 5.
            puffs.SetEmissionRate(10f);
            var fp = smoke.AddComponent<FadeParticle>();
            smoke.SetActive(true);
            var sparks = new GameObject("Sparks").AddComponent<ParticleSystem>();
            sparks.SetEmissionRate(4f);
            Run(runner, Command("FadeGlowingObject", Param("obj", refs.AddObjectReference(glow)), Param("intensity", 3f), Param("duration", 0.5f)),
                Command("FadeParticle", Param("particle", refs.AddObjectReference(fp)), Param("targetPercent", 0.5f), Param("time", 0.5f)),
                Command("FadeParticles", Param("particle", refs.AddObjectReference(sparks)), Param("targetRate", 20f), Param("duration", 0.5f)));
            EngineLoop.RunSeconds(0.25f);
            // A quarter of a second into the half-second fade, the intensity must be between its
            // start of 1 and its target of 3.
            Assert.InRange(glow.intensity, 1.5f, 2.5f);
            EngineLoop.RunSeconds(1.5f);
            Assert.Equal(3f, glow.intensity, 3);
            Assert.Equal(5f, puffs.GetEmissionRate(), 3);
            Assert.Equal(20f, sparks.GetEmissionRate(), 3);
        }
    }
}
