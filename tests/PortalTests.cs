using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using Xunit;
using static Tests.RadioTests;

namespace Tests
{
    public class PortalTests
    {
        public PortalTests() { EngineLoop.Reset(); }

        static TriangleLink LinkPrefab()
        {
            var go = new GameObject("Link");
            var link = go.AddComponent<TriangleLink>();
            link.line = go.AddComponent<LineRenderer>();
            link.line.sharedMaterial = new Material(Shader.Find("Line"));
            link.lines1 = new GameObject("Lines1").AddComponent<ParticleSystem>();
            link.lines2 = new GameObject("Lines2").AddComponent<ParticleSystem>();
            link.lines1.transform.parent = link.lines2.transform.parent = go.transform;
            return link;
        }

        // A scene's three-frequency portal: markers, a link prefab, the flash and the starfield camera.
        static T MakePortal<T>(int triangles, out List<TriangleEffect> tris) where T : RadioTrigger
        {
            var go = new GameObject("Portal");
            go.SetActive(false);
            go.AddComponent<MeshFilter>();
            var mesh = go.AddComponent<MeshRenderer>();
            mesh.sharedMaterial = new Material(Shader.Find("Portal"));
            go.AddComponent<Animator>();
            go.AddComponent<RadioStation>();
            var p = go.AddComponent<T>();
            Station(95f, RadioStationType.Ghost, go);
            go.SetActive(false);
            tris = new List<TriangleEffect>();
            for (int i = 0; i < triangles; i++)
            {
                var t = new GameObject("Tri" + i);
                t.AddComponent<GlowingObject>();
                t.AddComponent<Animator>();
                t.transform.position = new Vector3(i % 3 * 2, i / 3, 0);
                tris.Add(t.AddComponent<TriangleEffect>());
            }
            var flash = new GameObject("Flash").AddComponent<MeshRenderer>();
            flash.transform.parent = go.transform;
            var star = new GameObject("Starfield");
            star.AddComponent<Camera>();
            var rtm = star.AddComponent<RenderToMaterial>();
            rtm.destination = mesh;
            rtm.setOnStart = false;
            var fields = new Dictionary<string, object>
            {
                ["triangles"] = tris, ["linkPrefab"] = LinkPrefab(), ["flash"] = flash, ["starfield"] = rtm,
                ["frequencies"] = new List<float> { 95f, 97f, 99f },
                ["connectedSounds"] = Enumerable.Repeat(Clip(), 3).ToList(), ["connectingSounds"] = Enumerable.Repeat(Clip(), 4).ToList(),
            };
            foreach (var f in fields) Set(p, f.Key, f.Value);
            p.fillSpeed = 2f;
            go.SetActive(true);
            return p;
        }

        [Fact]
        public void PortalCompletesOneTrianglePerFillAndFinishesOnce()
        {
            var cam = MainCamera();
            var radio = MakeRadio(new GameObject("Player").transform);
            var portal = MakePortal<Portal>(3, out var tris);
            var entered = 0;
            portal.onTriggered += s => { if (s == TriggerState.Entered) entered++; };
            radio.Invoke("TurnOn", 0);
            EngineLoop.RunFrames(2);
            var station = portal.GetComponent<RadioStation>();
            foreach (var f in new[] { 95f, 97f, 99f })
            {
                Assert.Equal(f, station.frequency);
                TuneTo(radio, f);
                Assert.True(EngineLoop.RunUntil(() => station.frequency != f, 3));
            }
            Assert.All(tris, t => Assert.True(t.isFull));
            Assert.Equal(0f, station.frequency);
            Assert.True(portal.flash.enabled && portal.GetComponent<MeshRenderer>().enabled);
            Assert.InRange(entered, 1, 2);
            EngineLoop.RunSeconds(5.5f);
            Assert.Equal(2f, portal.GetComponent<MeshRenderer>().material.GetFloat("_Intensity"), 3);
            Assert.Equal(3, portal.GetComponent<MeshFilter>().mesh.vertices.Length);
            // The completion's colour correction runs once: +0.15 on red.
            Assert.Equal(0.15f, cam.GetComponent<ColorCorrectionCurves>().redChannel.keys[0].value, 2);
            // Draining after completion does not break the portal's sounds.
            radio.Invoke("TurnOff", 0);
            EngineLoop.RunSeconds(2f);
            Assert.Equal(0f, portal.fillAmount);
        }

        static List<TriangleLink> Links(RadioTrigger p) => Get<List<TriangleLink>>(p, "_links");

        [Fact]
        public void PortalsRestoredFinishedFromTheSaveAndKilled()
        {
            MainCamera().transform.position = new Vector3(0, 0, -10);
            MakeRadio(new GameObject("Player").transform);
            GlobalVariableManager.main.SetFlag("global_gamestarted", true);
            var portal = MakePortal<Portal>(3, out var tris);
            var super = MakePortal<SuperPortal>(11, out var superTris);
            foreach (var p in new RadioTrigger[] { portal, super })
                p.conditions.Add(new NestedTriggerCondition { conditionType = ConditionType.IfNot, flagName = "global_gamestarted" });
            EngineLoop.RunFrames(3);
            // The starfield camera feeds the finished portal's material while the portal is seen.
            var mesh = portal.GetComponent<MeshRenderer>();
            var starCam = portal.starfield.GetComponent<Camera>();
            Assert.Same(starCam.targetTexture, mesh.material.mainTexture);
            Assert.True(mesh.enabled && starCam.enabled && !portal.flash.enabled);
            Assert.All(Links(portal), l => Assert.True(l.line.enabled));
            Assert.All(superTris, t => Assert.True(t.isFull));
            Assert.All(Links(super), l => Assert.True(l.line.enabled));
            mesh.enabled = false;
            EngineLoop.RunFrame();
            Assert.False(starCam.enabled);

            var runner = new GameObject("Script");
            Graphs.Chain(runner, Graphs.Command("KillPortal", Graphs.Param("portal", runner.AddComponent<Script>().serializedObjects.AddObjectReference(portal)))).Run();
            super.KillPortal();
            EngineLoop.RunFrame();
            Assert.All(tris.Concat(superTris), t => Assert.False(t.gameObject.activeSelf));
            Assert.All(Links(portal).Concat(Links(super)), l => Assert.True(l.line.enabled && l.line.material.color == Color.black && !l.lines1.emission.enabled));
        }

        [Fact]
        public void SuperPortalOpensInThreeStagesThenDrains()
        {
            var cam = MainCamera();
            var radio = MakeRadio(new GameObject("Player").transform);
            var p = MakePortal<SuperPortal>(11, out var tris);
            // One tuning hum per stage.
            Set(p, "connectingSounds", Enumerable.Repeat(Clip(), 3).ToList());
            var ghost = new GameObject("Ghost").AddComponent<FadeInOnRadio>();
            p.triggerable = ghost;
            radio.Invoke("TurnOn", 0);
            EngineLoop.RunFrames(2);
            var station = p.GetComponent<RadioStation>();
            var links = Links(p);
            TuneTo(radio, 95f);
            Assert.True(EngineLoop.RunUntil(() => station.frequency != 95f, 3));
            Assert.True(tris[9].isFull);
            Assert.False(tris[0].isFull || tris[10].isFull);
            // Stage 1: the spokes grow over the first half of the fill, the ring fills over the second.
            TuneTo(radio, 97f);
            foreach (var f in new[] { 0.3f, 0.8f })
            {
                Assert.True(EngineLoop.RunUntil(() => p.fillAmount > f, 3));
                var grown = Vector3.Lerp(tris[9].transform.position, tris[5].transform.position, Mathf.Clamp01(p.fillAmount * 2) / 2);
                Assert.True(Vector3.Distance(grown, links[4].lines1.transform.position) < 0.001f);
                Assert.Equal(Mathf.Lerp(0.25f, 3f, p.fillAmount * 2 - 1), tris[5].GetComponent<GlowingObject>().intensity, 3);
            }
            Assert.True(EngineLoop.RunUntil(() => station.frequency != 97f, 3));
            Assert.All(tris.Take(9), t => Assert.True(t.isFull));
            TuneTo(radio, 99f);
            Assert.True(EngineLoop.RunUntil(() => station.frequency == 0f, 3));
            Assert.True(tris[10].isFull && p.flash.enabled && p.GetComponent<MeshRenderer>().enabled);
            Assert.All(links, l => Assert.True(l.line.enabled));
            // With the radio off the finished portal drains, and its triggerable follows down.
            radio.Invoke("TurnOff", 0);
            EngineLoop.RunSeconds(0.5f);
            Assert.InRange(p.fillAmount, 0.3f, 0.7f);
            Assert.Equal(p.fillAmount, ghost.GetComponent<SpriteRenderer>().color.a, 3);
            EngineLoop.RunSeconds(5f);
            Assert.Equal(0.15f, cam.GetComponent<ColorCorrectionCurves>().redChannel.keys[0].value, 2);
        }

        [Fact]
        public void ClosePortalClosesInThreeStagesCompletesOnceAndRestarts()
        {
            MainCamera();
            var radio = MakeRadio(new GameObject("Player").transform);
            var p = MakePortal<ClosePortal>(3, out var tris);
            for (int i = 0; i < 3; i++)
            {
                var orb = new GameObject("Orb" + i).AddComponent<SpriteRenderer>();
                orb.sharedMaterial = new Material(Shader.Find("Glow"));
                p.glowOrbs.Add(orb);
                p.trisTriggers.Add(Graphs.Chain(new GameObject("TriScript" + i),
                    Graphs.Command("IncrementInteger", Graphs.Param("key", "global_scenestate"), Graphs.Param("increment", 1))));
                var explode = new GameObject("Explode" + i);
                explode.AddComponent<Animator>();
                explode.SetActive(false);
                p.explodeTris.Add(explode);
            }
            radio.Invoke("TurnOn", 0);
            EngineLoop.RunFrames(2);
            var station = p.GetComponent<RadioStation>();
            var vars = GlobalVariableManager.main;
            int state = vars.GetInt("global_scenestate");
            var freqs = new[] { 95f, 97f, 99f };
            for (int i = 0; i < 3; i++)
            {
                TuneTo(radio, freqs[i]);
                Assert.True(EngineLoop.RunUntil(() => p.fillAmount > 0.5f, 3));
                Assert.Equal(p.fillAmount * 3, p.glowOrbs[i].material.GetFloat("_Intensity"), 3);
                Assert.True(EngineLoop.RunUntil(() => tris[i].isFull, 3));
                Assert.True(p.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("ClosePortal02_Start0" + (i + 1)));
                Assert.True(p.explodeTris[i].activeSelf);
                Assert.Equal(state + i + 1, vars.GetInt("global_scenestate"));
                Assert.Equal(freqs[Mathf.Min(i + 1, 2)], station.frequency);
            }
            // Still tuned, the fill tops up once more and completes the portal; its hum then fades out.
            Assert.True(EngineLoop.RunUntil(() => p.flash.enabled, 3));
            Assert.True(p.GetComponent<MeshRenderer>().enabled);
            var hum = Get<AudioSource>(p, "_connectedSource");
            EngineLoop.RunSeconds(2.5f);
            Assert.InRange(hum.volume, 0.1f, 0.4f);

            // StartClosedPortal rebuilds it and plays the completion again.
            var runner = new GameObject("Script");
            Graphs.Chain(runner, Graphs.Command("StartClosedPortal", Graphs.Param("go", runner.AddComponent<Script>().serializedObjects.AddObjectReference(p.gameObject)))).Run();
            Assert.True(p.flash.enabled && p.GetComponent<MeshRenderer>().enabled);
        }

        [Fact]
        public void StandaloneTriangleFillsItsMarkerUntilReset()
        {
            var radio = MakeRadio(new GameObject("Player").transform);
            var go = new GameObject("Triangle");
            go.SetActive(false);
            var glow = go.AddComponent<GlowingObject>();
            go.AddComponent<Animator>();
            var marker = go.AddComponent<TriangleEffect>();
            marker.particle = new GameObject("Burst").AddComponent<ParticleSystem>();
            var tuned = new GameObject("Tuned").AddComponent<RadioParticle>();
            marker.triggerable = tuned;
            go.AddComponent<RadioStation>();
            var tri = go.AddComponent<StandaloneTriangle>();
            tri.fillSpeed = 2f;
            Station(95f, RadioStationType.Ghost, go);
            var fills = new List<float>();
            int filled = 0;
            var states = new List<TriggerState>();
            tri.onFillUpdated += fills.Add;
            tri.onFilled += () => filled++;
            marker.onTriggered += states.Add;
            radio.Invoke("TurnOn", 0);
            EngineLoop.RunFrames(2);
            TuneTo(radio, 95f);
            Assert.True(EngineLoop.RunUntil(() => tri.fillAmount > 0.5f, 3));
            Assert.Equal(marker.tuningColor, glow.color);
            Assert.Equal(tri.fillAmount, tuned.GetComponent<Animator>().GetFloat("Tuned"), 3);
            Assert.True(EngineLoop.RunUntil(() => filled > 0, 3));
            Assert.True(marker.isFull && marker.particle.isPlaying);
            Assert.Equal(3f, glow.intensity);
            Assert.Equal(marker.filledColor, glow.color);
            Assert.Equal(new[] { TriggerState.Entered }, states);
            Assert.Equal(1f, fills.Last());

            // Filled, it keeps its marker full while draining, until reset.
            radio.Invoke("TurnOff", 0);
            EngineLoop.RunFrames(10);
            Assert.True(marker.isFull);
            Assert.InRange(tri.fillAmount, 0.5f, 0.99f);
            tri.Reset();
            EngineLoop.RunFrame();
            Assert.False(marker.isFull);
            Assert.Equal(new[] { TriggerState.Entered, TriggerState.Exited }, states);
            Assert.Equal(marker.tuningColor, glow.color);

            // Filled again and drained to empty before the reset, the marker still reports Exited.
            int wasFilled = filled;
            radio.Invoke("TurnOn", 0);
            Assert.True(EngineLoop.RunUntil(() => filled > wasFilled, 3));
            radio.Invoke("TurnOff", 0);
            Assert.True(EngineLoop.RunUntil(() => tri.fillAmount == 0f, 3));
            tri.Reset();
            EngineLoop.RunFrame();
            Assert.Equal(new[] { TriggerState.Entered, TriggerState.Exited, TriggerState.Entered, TriggerState.Exited }, states);
        }
    }
}
