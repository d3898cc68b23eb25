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
        public EffectsTests() { EngineLoop.Reset(); }

        static Script Run(GameObject owner, params string[] commands) { var s = Chain(owner, commands); s.Run(); return s; }

        [Fact]
        public void ScreenEffectCommandsDriveTheCameraEffects()
        {
            var cam = MainCamera();
            var ghost = cam.GetComponent<FullScreenGhostEffect>();
            ghost.useStages = true;
            var ccc = cam.GetComponent<ColorCorrectionCurves>();
            var runner = new GameObject("Script");
            var refs = runner.AddComponent<Script>().serializedObjects;
            int g = refs.AddObjectReference(ghost), anim = refs.AddObjectReference(cam.GetComponent<Animator>());
            cam.AddComponent<GlitchEffect>().enabled = false;
            cam.AddComponent<UnderwaterCamera>().enabled = false;

            Run(runner, Command("SetGhostEffect", Param("effectObj", g), Param("stage", 5)), Command("ScreenShake", Param("weight", 0.5f)),
                Command("SetColorShift", Param("r", -0.2f), Param("g", 0f), Param("b", 0f)), Command("UnderWaterEffect", Param("on", true)),
                Command("GlitchEffectV2", Param("camera", anim), Param("last", true)));
            EngineLoop.RunFrames(30);
            Assert.True(ghost.enabled && ghost.noiseAmount > 0f && ghost.noiseThreshold < 1f);
            Assert.Equal(0.5f, cam.GetComponent<Animator>().GetLayerWeight(2));
            Assert.True(ccc.enabled);
            Assert.Equal(-0.2f, ccc.redChannel.keys[0].value, 3);
            Assert.Equal(0.8f, ccc.rgbRamp[255].r, 2);
            Assert.True(cam.GetComponent<UnderwaterCamera>().enabled);
            Assert.True(cam.GetComponent<GlitchEffect>().enabled);
            EngineLoop.RunSeconds(1.1f);
            Assert.False(cam.GetComponent<GlitchEffect>().enabled);

            Run(runner, Command("InvertColorShift"), Command("GlitchEffect", Param("camera", g), Param("time", 0.25f)));
            EngineLoop.RunFrame();
            Assert.Equal(0f, ccc.redChannel.keys[1].value);
            Assert.Equal(10f, ghost.brightnessOffset);
            EngineLoop.RunSeconds(0.3f);
            Assert.False(ghost.enabled);
            Run(runner, Command("ResetColorCorrect"), Command("SetNoiseAmount", Param("camera", g), Param("amount", 0.3f)),
                Command("QuickColorShift", Param("r", 0f), Param("g", 0.5f), Param("b", 0f), Param("colorshitftime", 0.5f), Param("stay", false)));
            EngineLoop.RunFrame();
            Assert.InRange(ghost.noiseAmount, 0.29f, 0.3f);
            Assert.True(ghost.enabled);
            Assert.Equal(1.5f, ccc.greenChannel.keys[1].value, 3);
            Assert.Equal(1f, ccc.redChannel.keys[1].value, 3);
            EngineLoop.RunSeconds(0.6f);
            Assert.Equal(1f, ccc.greenChannel.keys[1].value, 3);
            Run(runner, Command("QuickGlitch", Param("intensity", 0.2f), Param("glitchtime", 0.2f), Param("stay", false)));
            EngineLoop.RunFrame();
            Assert.Equal(0.2f, ghost.noiseAmount);
            EngineLoop.RunSeconds(0.3f);
            Assert.False(ghost.enabled);
        }

        [Fact]
        public void TeleportTransitionEasesTheGhostEffectTowardItsStage()
        {
            var ghost = MainCamera().GetComponent<FullScreenGhostEffect>();
            var transition = new GameObject("Teleport").AddComponent<PortalTeleportTransition>();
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
            Run(runner, Command("StopParticle", Param("particle", 2)), Command("EnableFire", Param("fire", 1), Param("on", false)));
            EngineLoop.RunFrame();
            Assert.False(flames.isPlaying || f.isOn || flames.emission.enabled);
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
            Assert.Same(mvm.sfxMenu, ui.GetComponent<AudioSource>().outputAudioMixerGroup);
            Assert.True(ui.GetComponent<AudioSource>().ignoreListenerPause);
            mvm.ProcessAudioSource(src);
            Assert.Same(mvm.globalMusicMixer, src.outputAudioMixerGroup);
            EngineLoop.RunSeconds(2.1f);
            Assert.True(src.volume >= 1f);
            Assert.Null(music.GetComponent<AudioFade>());

            // SimpleMusic fades out and goes away once another scene loads.
            src.clip = Clip();
            src.loop = true;
            src.Play();
            var sm = music.AddComponent<SimpleMusic>();
            sm.fadeTime = 1f;
            EngineLoop.RunFrame();
            SceneManager.LoadScene("Other");
            EngineLoop.RunSeconds(0.1f);
            Assert.True(src.volume < 1f);
            EngineLoop.RunSeconds(0.3f);
            Assert.True(music == null);

            // Buttons play their submit and cancel sounds, three frames apart at least.
            var button = new GameObject("Button");
            var ba = button.AddComponent<ButtonAudio>();
            ba.onSubmit = new GameObject("Submit").AddComponent<AudioSource>();
            ba.onCancel = new GameObject("Cancel").AddComponent<AudioSource>();
            ba.onSubmit.clip = ba.onCancel.clip = Clip();
            EngineLoop.RunFrames(3);
            ExecuteEvents.Execute(button, new BaseEventData(null), ExecuteEvents.submitHandler);
            ExecuteEvents.Execute(button, new BaseEventData(null), ExecuteEvents.cancelHandler);
            Assert.True(ba.onSubmit.isPlaying);
            Assert.False(ba.onCancel.isPlaying);
            EngineLoop.RunFrames(3);
            ExecuteEvents.Execute(button, new BaseEventData(null), ExecuteEvents.cancelHandler);
            Assert.True(ba.onCancel.isPlaying);
        }
    }
}
