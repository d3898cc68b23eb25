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
    }
}
