/*
 * Camera rigs built from node lists, the older movement chain, and scenery that follows the camera
 * or the nav mesh are all checked here. Rig builds a rig inactive, serializes each node after
 * pointing it at the rig, writes the strings into the private _serializedNodes list, and then
 * activates it so the rig reads them on wake. Cameras are switched both directly (CutTo, CutToAt,
 * TransitionTo) and through script commands, and frames pass before the main camera's parent,
 * position and ortho size are read. The expected x values assume a 16:9 view, so the view's
 * half-width is ortho × 16/9.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using VelveZo.CameraChain;
using Xunit;

namespace Tests
{
    public class CameraTests
    {
        /// <summary>
        /// Every test starts from a reset engine loop, since the current rig and chain persist
        /// otherwise.
        /// </summary>
        public CameraTests() { EngineLoop.Reset(); }

        // A rig as a scene holds it: its node list serialized by the nodes' own Serialize, then woken.
        static CameraRig Rig(Vector3 at, params CameraNode[] nodes)
        {
            var go = new GameObject("Rig");
            go.SetActive(false);
            go.transform.position = at;
            var rig = go.AddComponent<CameraRig>();
            var list = new List<string>();
            // Each node is given the rig as its object reference before it serializes, so the
            // stored data refers to this rig.
            foreach (var n in nodes) { n.SetObjectReference(rig); list.Add(n.Serialize()); }
            // The list is written while the object is inactive, so the rig sees it when it wakes.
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
            // Ortho 4.5, following the player at x 3 with a y offset of 1.5, gives a camera at (3,
            // 1.5).
            var rig = Rig(new Vector3(0, 0, 0), new CameraNodeSetOrtho { orthoSize = 4.5f }, new CameraNodeFollowPlayer(), new CameraNodeOffset { offsetY = 1.5f });
            int updates = 0;
            // The counter is attached to a static event, so it shows the rig's update has run at
            // least once.
            CameraRig.onAfterCameraUpdate += () => updates++;
            rig.CutTo();
            EngineLoop.RunFrame();
            Assert.Same(rig, CameraRig.current);
            // Cutting makes the rig's transform the camera's parent.
            Assert.Same(rig.transform, cam.transform.parent);
            Assert.Equal(4.5f, cam.orthographicSize, 3);
            Assert.Equal(3f, cam.transform.position.x, 2);
            Assert.Equal(1.5f, cam.transform.position.y, 2);
            Assert.True(updates > 0);

            // Locked, a second rig's cut is refused; unlocked, CutToCam moves the camera to it.
            var other = Rig(new Vector3(20, 5, 0), new CameraNodeSetOrtho { orthoSize = 7.5f }, new CameraNodeInitialPos());
            var go = new GameObject("Script");
            var script = go.AddComponent<Script>();
            // The lock comes first in the same chain, so the CutToCam that follows is refused.
            Graphs.Chain(go, Graphs.Command("LockCamera", Graphs.Param("doLock", true)),
                Graphs.Command("CutToCam", Graphs.Param("cam", NavScene.Ref(script, other)), Graphs.Param("hardCut", true), Graphs.Param("cutPos", -1), Graphs.Param("cutOrtho", 0f))).Run();
            EngineLoop.RunFrames(2);
            Assert.Same(rig, CameraRig.current);
            // The same chain with the lock off lets the cut through; hardCut moves the camera to
            // (20, 5) at ortho 7.5.
            Graphs.Chain(go, Graphs.Command("LockCamera", Graphs.Param("doLock", false)),
                Graphs.Command("CutToCam", Graphs.Param("cam", NavScene.Ref(script, other)), Graphs.Param("hardCut", true), Graphs.Param("cutPos", -1), Graphs.Param("cutOrtho", 0f))).Run();
            EngineLoop.RunFrames(2);
            Assert.Same(other, CameraRig.current);
            Assert.Equal(new Vector2(20, 5), (Vector2)cam.transform.position);
            Assert.Equal(7.5f, cam.orthographicSize, 3);
        }

        [Fact]
        public void NodesShapeTheViewAndRigsCutAndBlend()
        {
            NavScene.Floor();
            var cam = NavScene.MainCamera();
            var player = NavScene.Player(new Vector3(2, 0, 1));
            var jonas = NavScene.Spawn<Actor>("Prefabs/Characters/Jonas", new Vector3(8, 0, 1));
            var target = new GameObject("Target").transform;
            // The target starts at (10, 3, 0).
            target.position = new Vector3(10, 3, 0);
            // Ortho 10 (a whole number, saved as one) kept by a follower of x only, zoomed in 2 by the letterbox and 1 by the radio,
            // the centre pushed a quarter view right, the view kept inside x 50, turned 90 degrees.
            var rig = Rig(Vector3.zero, new CameraNodeSetOrtho { orthoSize = 10 }, new CameraNodeFollowObject { target = target, followY = false },
                new CameraNodeLetterboxZoom { amount = 2, speed = 100 }, new CameraZoomOnRadio { zoom = 1 }, new CameraNodeFrameOffset { xRatio = 0.25f },
                new CameraNodeBounds { minX = -50, maxX = 50 }, new CameraNodeSetRotation { rotation = 90 });
            // This 1 s transition time applies when TransitionTo later blends back to this rig.
            rig.transitionTime = 1;
            rig.CutTo();
            EngineLoop.RunFrames(3);
            Assert.Equal(10f, cam.orthographicSize, 3);
            // The letterbox and radio are still off, so the ortho stays 10. A quarter of the 20 ×
            // 16/9 view width is 10 × 16/9 / 2 = 8.89, so x = 18.89, and y stays 0 because followY
            // is false.
            Assert.Equal(10 + 10 * 16f / 9f / 2, cam.transform.position.x, 2);
            Assert.Equal(0f, cam.transform.position.y, 3);
            Assert.Equal(90f, rig.transform.eulerAngles.z, 2);
            target.position = new Vector3(40, 3, 0);
            var go = new GameObject("Script");
            var script = go.AddComponent<Script>();
            // Engaging the letterbox and the radio zooms in by 2 and 1, so after 1 s the ortho is
            // 10 − 2 − 1 = 7.
            Graphs.Chain(go, Graphs.Command("EngageLetterbox", Graphs.Param("enable", true)), Graphs.Command("SwitchRadio", Graphs.Param("on", true))).Run();
            EngineLoop.RunSeconds(1);
            Assert.Equal(7f, cam.orthographicSize, 2);
            // Unbounded, x would be 40 + 7 × 16/9 / 2 = 46.2; the bound caps it at 50 − 7 × 16/9 =
            // 37.56.
            Assert.Equal(50 - 7 * 16f / 9f, cam.transform.position.x, 2);

            // Framing the two characters (x 2 and 8) about a parallax centre at 0 scaled by a half; CutToAt starts it at a given view.
            var other = Rig(Vector3.zero, new CameraNodeSetOrtho { orthoSize = 2 }, new CameraNodeFrameCharacters { speed = 100 },
                new CameraNodeParallax { centerPoint = new GameObject("Centre").transform, scaleX = 0.5f });
            // The character list goes in as a serialized string-list parameter naming Alex and
            // Jonas.
            Graphs.Chain(go, Graphs.Command("SetCharactersToFrame", "{\"name\":\"characters\",\"listValueType\":\"System.String\",\"value\":[" +
                "{\"name\":\"Elem0\",\"valueType\":\"System.String\",\"value\":\"Alex\"},{\"name\":\"Elem1\",\"valueType\":\"System.String\",\"value\":\"Jonas\"}]}")).Run();
            // CutToAt applies x and y as the position and z as the ortho size at once, before any
            // frame runs.
            other.CutToAt(new Vector3(-5, 2, 6));
            Assert.Same(other, CameraRig.current);
            Assert.Equal(new Vector2(-5, 2), (Vector2)cam.transform.position);
            Assert.Equal(6f, cam.orthographicSize, 3);
            EngineLoop.RunFrames(2);
            // The midpoint of x 2 and 8 is 5; scaled by 0.5 about the centre at 0, that gives 2.5.
            Assert.Equal(2.5f, cam.transform.position.x, 2);
            Assert.Equal((3 + 2) / (16f / 9f), cam.orthographicSize, 2);

            // TransitionTo blends back to the first rig over its transition time.
            float from = cam.transform.position.x;
            rig.TransitionTo();
            EngineLoop.RunSeconds(0.5f);
            Assert.InRange(cam.transform.parent.position.x, from + 1, 50 - 7 * 16f / 9f - 1);
            EngineLoop.RunSeconds(0.6f);
            // After 1.1 s, past the 1 s transition, the camera is back at the first rig's bounded
            // x.
            Assert.Equal(50 - 7 * 16f / 9f, cam.transform.position.x, 2);
        }

        [Fact]
        public void OldChainByTriggerOrCutAndSceneryFollowingCameraAndMesh()
        {
            // The floor is kept so the cart's RotateToMatchNavMesh can be given it.
            var mesh = NavScene.Floor();
            var cam = NavScene.MainCamera(0, 0);
            // The camera needs an Animator so the chain's Shake state can be checked.
            cam.gameObject.AddComponent<Animator>();
            var chainGo = new GameObject("Chain");
            chainGo.transform.position = new Vector3(6, 1, 0);
            var chain = chainGo.AddComponent<CameraMovementChain>();
            chainGo.AddComponent<CameraMovement>();
            var hills = new GameObject("Hills").AddComponent<Parallax>();
            hills.parallaxMultiplier = new Vector3(0.5f, 0.5f, 0);
            var sign = new GameObject("Sign").AddComponent<FaceCamera>();
            var lamp = new GameObject("Lamp").AddComponent<VelveZo.Navigation2D.LockToNavMeshPlane>();
            // onlyInEditor is cleared so the component also acts at play time.
            lamp.onlyInEditor = false;
            var cart = new GameObject("Cart");
            // The cart is configured while inactive, so its tilt component wakes with the mesh
            // already set.
            cart.SetActive(false);
            cart.transform.position = new Vector3(2, 1, 1);
            var tilt = cart.AddComponent<RotateToMatchNavMesh>();
            tilt.onlyInEditor = false;
            tilt.navMesh = mesh;
            cart.SetActive(true);
            var start = new GameObject("Start");
            start.SetActive(false);
            // The StartTrigger is given the chain before it wakes and triggers it.
            start.AddComponent<StartTrigger>().triggerable = chain;
            start.SetActive(true);
            EngineLoop.RunSeconds(1);
            Assert.Same(chain, CameraMovementChain.current);
            Assert.Same(chainGo.transform, cam.transform.parent);
            Assert.Equal(new Vector2(6, 1), (Vector2)cam.transform.position);
            Assert.Equal(5f, cam.orthographicSize, 3);
            Assert.True(cam.GetComponent<Animator>().GetNextAnimatorStateInfo(0).IsName("Shake") || cam.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Shake"));
            // The camera at (6, 1) times the (0.5, 0.5, 0) multiplier gives (3, 0.5, 0).
            Assert.Equal(new Vector3(3, 0.5f, 0), hills.transform.position);
            Assert.Equal(Vector3.back, sign.transform.forward);
            Assert.Equal(-2f, lamp.transform.position.z);
            // The cart's up must be perpendicular to the (3, −1, 0) direction and lean toward +x.
            Assert.Equal(0f, Vector3.Dot(cart.transform.up, new Vector3(3, -1, 0).normalized), 2);
            Assert.True(cart.transform.up.x > 0.2f);

            // CutToStartingAt gives the chain the camera from a current rig at the given ortho; the rig leaves it be.
            Rig(Vector3.zero, new CameraNodeSetOrtho { orthoSize = 5 }).CutTo();
            var go = new GameObject("Script");
            var script = go.AddComponent<Script>();
            // CutToStartingAt passes the cart's transform as the start position and 4 as the
            // ortho.
            Graphs.Chain(go, Graphs.Command("CutToStartingAt", Graphs.Param("cam", NavScene.Ref(script, chain)), Graphs.Param("startPos", NavScene.Ref(script, cart.transform)), Graphs.Param("ortho", 4f))).Run();
            EngineLoop.RunFrames(2);
            Assert.Same(chainGo.transform, cam.transform.parent);
            // Two frames later the chain still holds the camera at ortho 4, so the rig has not
            // taken it back.
            Assert.Equal(4f, cam.orthographicSize, 3);
        }
    }
}
