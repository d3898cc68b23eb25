using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using VelveZo.CameraChain;
using Xunit;

namespace Tests
{
    public class CameraTests
    {
        public CameraTests() { EngineLoop.Reset(); }

        // A rig as a scene holds it: its node list serialized by the nodes' own Serialize, then woken.
        static CameraRig Rig(Vector3 at, params CameraNode[] nodes)
        {
            var go = new GameObject("Rig");
            go.SetActive(false);
            go.transform.position = at;
            var rig = go.AddComponent<CameraRig>();
            var list = new List<string>();
            foreach (var n in nodes) { n.SetObjectReference(rig); list.Add(n.Serialize()); }
            typeof(CameraRig).GetField("_serializedNodes", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(rig, list);
            go.SetActive(true);
            return rig;
        }

        [Fact]
        public void RigRunsItsChainEachFrameAndCutsAndLocks()
        {
            NavScene.Floor();
            var cam = NavScene.MainCamera();
            var player = NavScene.Player(new Vector3(3, 0, 1));
            var rig = Rig(new Vector3(0, 0, 0), new CameraNodeSetOrtho { orthoSize = 4.5f }, new CameraNodeFollowPlayer(), new CameraNodeOffset { offsetY = 1.5f });
            int updates = 0;
            CameraRig.onAfterCameraUpdate += () => updates++;
            rig.CutTo();
            EngineLoop.RunFrame();
            Assert.Same(rig, CameraRig.current);
            Assert.Same(rig.transform, cam.transform.parent);
            Assert.Equal(4.5f, cam.orthographicSize, 3);
            Assert.Equal(3f, cam.transform.position.x, 2);
            Assert.Equal(1.5f, cam.transform.position.y, 2);
            Assert.True(updates > 0);

            // Locked, a second rig's cut is refused; unlocked, CutToCam moves the camera to it.
            var other = Rig(new Vector3(20, 5, 0), new CameraNodeSetOrtho { orthoSize = 7.5f }, new CameraNodeInitialPos());
            var go = new GameObject("Script");
            var script = go.AddComponent<Script>();
            Graphs.Chain(go, Graphs.Command("LockCamera", Graphs.Param("doLock", true)),
                Graphs.Command("CutToCam", Graphs.Param("cam", NavScene.Ref(script, other)), Graphs.Param("hardCut", true), Graphs.Param("cutPos", -1), Graphs.Param("cutOrtho", 0f))).Run();
            EngineLoop.RunFrames(2);
            Assert.Same(rig, CameraRig.current);
            Graphs.Chain(go, Graphs.Command("LockCamera", Graphs.Param("doLock", false)),
                Graphs.Command("CutToCam", Graphs.Param("cam", NavScene.Ref(script, other)), Graphs.Param("hardCut", true), Graphs.Param("cutPos", -1), Graphs.Param("cutOrtho", 0f))).Run();
            EngineLoop.RunFrames(2);
            Assert.Same(other, CameraRig.current);
            Assert.Equal(new Vector2(20, 5), (Vector2)cam.transform.position);
            Assert.Equal(7.5f, cam.orthographicSize, 3);
        }
    }
}
