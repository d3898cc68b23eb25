using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using VelveZo.Navigation2D;
using Xunit;

namespace Tests
{
    // The scene pieces the navigation jobs rest on: a nav mesh filled as Unity loads it, a main camera, the player.
    public static class NavScene
    {
        public static string N(float x, float y, float z, float s) => MiniJSON.Json.Serialize(new Dictionary<string, object> { { "localPos_x", x }, { "localPos_y", y }, { "localPos_z", z }, { "scale", s } });
        public static string L(int a, int b, NavMeshSurfaceType t = NavMeshSurfaceType.Normal) => "{\"nodeIndex1\":" + a + ",\"nodeIndex2\":" + b + ",\"nodeLinkType\":" + (int)t + "}";
        public static string F(int a, int b, int c, NavMeshSurfaceType t = NavMeshSurfaceType.Normal) => "{\"nodeIndex1\":" + a + ",\"nodeIndex2\":" + b + ",\"nodeIndex3\":" + c + ",\"surfaceType\":" + (int)t + "}";

        public static NavMesh2D Mesh(List<string> nodes, List<string> links, List<string> faces)
        {
            var mesh = new GameObject("NavMesh").AddComponent<NavMesh2D>();
            foreach (var (f, v) in new[] { ("_serializedNodes", nodes), ("_serializedLinks", links), ("_serializedFaces", faces) })
                typeof(NavMesh2D).GetField(f, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(mesh, v);
            mesh.OnAfterDeserialize();
            return mesh;
        }

        // A floor 10 x 4 (faces 0-1-2, 1-3-2; scale 1 at x=0, 2 at x=10), an edge on to x=14, a climb up from node 3,
        // and an AIOnly edge from node 1 to node 6.
        public static NavMesh2D Floor(NavMeshSurfaceType secondFace = NavMeshSurfaceType.Normal) => Mesh(
            new List<string> { N(0, 0, 0, 1), N(10, 0, 0, 2), N(0, 0, 4, 1), N(10, 0, 4, 2), N(14, 0, 0, 2), N(10, 4, 4, 2), N(10, 0, -3, 2) },
            new List<string> { L(0, 1), L(1, 2), L(2, 0), L(1, 3), L(3, 2), L(1, 4), L(3, 5, NavMeshSurfaceType.Climb), L(1, 6, NavMeshSurfaceType.AIOnly) },
            new List<string> { F(0, 1, 2), F(1, 3, 2, secondFace) });

        // A floor rising toward the back (y = z / 2), so the camera sees it face-on enough to be clicked.
        public static NavMesh2D Slope() => Mesh(
            new List<string> { N(0, 0, 0, 1), N(10, 0, 0, 1), N(0, 2, 4, 1), N(10, 2, 4, 1) },
            new List<string> { L(0, 1), L(1, 2), L(2, 0), L(1, 3), L(3, 2) },
            new List<string> { F(0, 1, 2), F(1, 3, 2) });

        public static Camera MainCamera(float x = 4f, float y = 1f)
        {
            var go = new GameObject("Main Camera") { tag = "MainCamera" };
            go.transform.position = new Vector3(x, y, -10f);
            var cam = go.AddComponent<Camera>();
            cam.orthographic = true; cam.orthographicSize = 5f; cam.aspect = 16f / 9f;
            return cam;
        }

        public static T Spawn<T>(string prefab, Vector3 at) where T : Component =>
            ((GameObject)Object.Instantiate(Resources.Load<GameObject>(prefab), at, Quaternion.identity)).GetComponent<T>();

        // ConversationMode keeps the time of the last line spoken (a game static) while each test's clock restarts at 0:
        // clear it, or an earlier test's conversation lingers and caps the player's speed at 2.
        public static PlayerCharacter Player(Vector3 at)
        {
            typeof(ConversationMode).GetField("_lastActiveTime", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, float.NegativeInfinity);
            var p = Spawn<PlayerCharacter>("Prefabs/PlayerCharacter", at);
            EngineLoop.RunFrame();
            return p;
        }

        public static int Ref(Script script, Object obj) => script.serializedObjects.AddObjectReference(obj);
    }

    public class NavigationTests
    {
        public NavigationTests() { EngineLoop.Reset(); }

        [Fact]
        public void MeshRebuiltFromListsSamplesOntoAllowedSurfaces()
        {
            var mesh = NavScene.Floor();
            Assert.Equal(7, mesh.nodeCount);
            Assert.Equal(2, mesh.faceCount);
            var buf = new NavMeshPositionData();

            var onFace = mesh.SamplePosition(ref buf, new Vector3(3, 2, 1), NavMeshSurfaceType.Normal, Vector3.down);
            Assert.Equal(3, onFace.Count);
            Assert.Equal(new Vector3(3, 0, 1), onFace.position);
            Assert.Equal(NavMeshSurfaceType.Normal, mesh.EvaluateSurfaceType(onFace));

            // Beyond the floor's far side the point is clamped onto the edge 2-3.
            var outside = mesh.SamplePosition(ref buf, new Vector3(5, 0, 6), NavMeshSurfaceType.Normal, Vector3.down);
            Assert.Equal(5f, outside.position.x, 3); Assert.Equal(4f, outside.position.z, 3);

            // Along the lone edge to x=14; past its end it stays at the end node.
            var onEdge = mesh.SamplePosition(ref buf, new Vector3(12, 0, 0.2f), NavMeshSurfaceType.Normal, Vector3.zero);
            Assert.Equal(2, onEdge.Count);
            Assert.Equal(new Vector3(12, 0, 0), onEdge.position);
            var past = mesh.SamplePositionFromOldPosition(ref buf, onEdge, new Vector3(20, 0, 0), NavMeshSurfaceType.Normal, Vector3.zero);
            Assert.Equal(new Vector3(14, 0, 0), past.position);

            // The climb link is taken only when Climb is allowed.
            var start = mesh.SamplePosition(ref buf, new Vector3(10, 0, 4), NavMeshSurfaceType.Any, Vector3.zero);
            var climb = mesh.SamplePositionFromOldPosition(ref buf, start, new Vector3(10, 2, 4), NavMeshSurfaceType.Climb, Vector3.zero);
            Assert.Equal(new Vector3(10, 2, 4), climb.position);
            Assert.Equal(NavMeshSurfaceType.Climb, mesh.EvaluateSurfaceType(climb));
            var noClimb = mesh.SamplePositionFromOldPosition(ref buf, start, new Vector3(10, 2, 4), NavMeshSurfaceType.Normal, Vector3.zero);
            Assert.Equal(0f, noClimb.position.y);
        }

        [Fact]
        public void SetNavTypeAndSetNavJumpTypeChangeTheConstruct()
        {
            var mesh = NavScene.Floor();
            var sw = new GameObject("Switch").AddComponent<NavMeshTypeSwitch>();
            sw.nodeIndices = new List<int> { 1, 4 };
            var runner = new GameObject("Script");
            var script = Graphs.Chain(runner,
                Graphs.Command("SetNavType", Graphs.Param("navSwitch", NavScene.Ref(runner.AddComponent<Script>(), sw)), Graphs.Param("surfaceType", (int)NavMeshSurfaceType.Blocked)),
                Graphs.Command("SetNavJumpType", Graphs.Param("navSwitch", 0), Graphs.Param("up", 2), Graphs.Param("down", 3)));
            script.Run();
            EngineLoop.RunFrames(3);
            var link = mesh.GetNode(1).GetLinkTo(mesh.GetNode(4));
            Assert.Equal(NavMeshSurfaceType.Blocked, link.surfaceType);
            Assert.Equal(2, link.transitionAnimationIndexIn);
            Assert.Equal(3, link.transitionAnimationIndexOut);
            var buf = new NavMeshPositionData();
            var blocked = mesh.SamplePosition(ref buf, new Vector3(12, 0, 0), NavMeshSurfaceType.Normal, Vector3.zero);
            Assert.True(blocked.position.x <= 10f);
        }
    }

    public class WalkingTests
    {
        public WalkingTests() { EngineLoop.Reset(); }

        [Fact]
        public void ClickPicksAPointOnTheMeshAndThePlayerWalksThereAndStops()
        {
            NavScene.Slope();
            var cam = NavScene.MainCamera();
            var player = NavScene.Player(new Vector3(1, 0.5f, 1));
            var target = new Vector3(8, 1, 2);
            FakeInput.mousePosition = cam.WorldToScreenPoint(target);
            FakeInput.SetMouseButton(0, true);
            EngineLoop.RunFrame();
            FakeInput.SetMouseButton(0, false);
            EngineLoop.RunFrames(2);
            Assert.True(player.isMoving);
            Assert.True(player.navigationPoint.activeSelf);
            Assert.True((player.GetDestination() - target).magnitude < 0.01f, "destination " + player.GetDestination());
            EngineLoop.RunUntil(() => !player.isMoving, 10f);
            Assert.True((player.transform.position - target).magnitude < 0.5f, "stopped at " + player.transform.position);
            EngineLoop.RunFrames(2);
            Assert.False(player.navigationPoint.activeSelf);
        }

        // Three nodes linked in a triangle with no face: the search walks its bare links instead of throwing on the missing face.
        [Fact]
        public void DestinationAcrossAFaceLessTriangleIsReachedAlongItsLinks()
        {
            NavScene.Mesh(new List<string> { NavScene.N(0, 0, 0, 1), NavScene.N(10, 0, 0, 1), NavScene.N(10, 0, 4, 1) },
                new List<string> { NavScene.L(0, 1), NavScene.L(1, 2), NavScene.L(2, 0) }, new List<string>());
            NavScene.MainCamera();
            var player = NavScene.Player(new Vector3(2, 0, 0));
            player.SetDestination(new Vector3(10, 0, 2));
            Assert.True(player.isMoving);
            EngineLoop.RunUntil(() => !player.isMoving, 10f);
            Assert.True((player.transform.position - new Vector3(10, 0, 2)).magnitude < 0.5f, "stopped at " + player.transform.position);
        }

        // Near links and away from faces, the picked depth is weighted between the two nearest distinct links (front z=0, back z=4).
        [Fact]
        public void ClickBetweenTwoLinksPicksADepthWeightedBetweenThem()
        {
            var mesh = NavScene.Mesh(new List<string> { NavScene.N(0, 0, 0, 1), NavScene.N(10, 0, 0, 1), NavScene.N(0, 2, 4, 1), NavScene.N(10, 2, 4, 1) },
                new List<string> { NavScene.L(0, 1), NavScene.L(0, 2), NavScene.L(1, 3), NavScene.L(2, 3) }, new List<string>());
            var cam = NavScene.MainCamera();
            var screen = cam.WorldToScreenPoint(new Vector3(5, 0.8f, 0));
            var picked = mesh.FindClosestConstructPositionInScreenSpace(cam.ScreenToWorldPoint(screen), cam.ScreenPointToRay(screen));
            Assert.Equal(1.6f, picked.z, 3);
        }

        [Fact]
        public void MoveKeyWalksThePlayerAlongTheMeshScaledAndInsideTheCamera()
        {
            NavScene.Floor();
            var cam = NavScene.MainCamera();
            var player = NavScene.Player(new Vector3(2, 0, 1));
            Assert.Same(player, PlayerCharacter.main);
            FakeInput.PressKey(KeyCode.D);
            EngineLoop.RunSeconds(1.5f);
            var mid = player.transform.position;
            Assert.True(mid.x > 4f, "walked right: " + mid);
            Assert.Equal(0f, mid.y, 3);
            // Scale 1 at x=0 to 2 at x=10.
            Assert.Equal(1f + mid.x / 10f, player.transform.localScale.x, 1);
            EngineLoop.RunSeconds(5f);
            float xMax = cam.transform.position.x + cam.orthographicSize * cam.aspect;
            Assert.InRange(player.transform.position.x, 10f, xMax);
        }

        // Put from the floor onto the lone edge (scale 2) and back on the same floor point, the player takes the floor's scale again.
        [Fact]
        public void PlayerPutBackOnTheFloorTakesItsScaleAgain()
        {
            NavScene.Floor();
            NavScene.MainCamera();
            var player = NavScene.Player(new Vector3(2, 0, 1));
            Assert.Equal(1.2f, player.transform.localScale.x, 3);
            player.agentRef.Place(new Vector3(12, 0, 0));
            EngineLoop.RunFrame();
            Assert.Equal(2f, player.transform.localScale.x, 3);
            player.agentRef.Place(new Vector3(2, 0, 1));
            EngineLoop.RunFrame();
            Assert.Equal(1.2f, player.transform.localScale.x, 3);
        }

        // A path whose next construct is AIOnly (or Blocked) stops once its centre is within reach; a destination that
        // cannot be reached (on a Blocked face) but lies within 5 units stops the player after 3 s.
        [Fact]
        public void WalkStopsBeforeAnAIOnlyLinkAndOnTheTimeOut()
        {
            NavScene.Mesh(new List<string> { NavScene.N(0, 0, 0, 1), NavScene.N(6, 0, 0, 1), NavScene.N(0, 0, 4, 1), NavScene.N(6.5f, 0, 0, 1) },
                new List<string> { NavScene.L(0, 1), NavScene.L(1, 2), NavScene.L(2, 0), NavScene.L(1, 3, NavMeshSurfaceType.AIOnly) },
                new List<string> { NavScene.F(0, 1, 2) });
            NavScene.MainCamera();
            var player = NavScene.Player(new Vector3(3, 0, 1));
            player.SetDestination(new Vector3(6.45f, 0, 0));
            EngineLoop.RunUntil(() => !player.isMoving, 10f);
            Assert.True(Time.time < 3f, "stopped at " + Time.time);
            Assert.True(player.transform.position.x > 5.5f, "stopped at " + player.transform.position);

            EngineLoop.Reset();
            NavScene.Floor(NavMeshSurfaceType.Blocked);
            NavScene.MainCamera();
            player = NavScene.Player(new Vector3(2, 0, 1));
            player.SetDestination(new Vector3(8, 0, 3.5f));
            EngineLoop.RunSeconds(2.5f);
            Assert.True(player.isMoving);
            EngineLoop.RunUntil(() => !player.isMoving, 10f);
            Assert.InRange(Time.time, 3f, 6f);
        }

        // A slope with a lane (a lone edge) from its corner: running right along the lane, the player turns back (its
        // TurnAround state) and walks on left onto the slope, then to a clicked point.
        [Fact]
        public void RunningPlayerTurnsBackAndWalksOn()
        {
            NavScene.Mesh(new List<string> { NavScene.N(0, 0, 0, 1), NavScene.N(10, 0, 0, 1), NavScene.N(0, 2, 4, 1), NavScene.N(10, 2, 4, 1), NavScene.N(14, 0, 0, 1) },
                new List<string> { NavScene.L(0, 1), NavScene.L(1, 2), NavScene.L(2, 0), NavScene.L(1, 3), NavScene.L(3, 2), NavScene.L(1, 4) },
                new List<string> { NavScene.F(0, 1, 2), NavScene.F(1, 3, 2) });
            var cam = NavScene.MainCamera(12);
            var player = NavScene.Player(new Vector3(10.5f, 0, 0));
            FakeInput.PressKey(KeyCode.D);
            EngineLoop.RunSeconds(0.6f);
            FakeInput.ReleaseKey(KeyCode.D);
            FakeInput.PressKey(KeyCode.A);
            EngineLoop.RunSeconds(1.6f);
            FakeInput.ReleaseKey(KeyCode.A);
            Assert.True(player.transform.forward.x < -0.99f && player.transform.position.x < 10f, "at " + player.transform.position);
            var target = new Vector3(6, 1, 2);
            FakeInput.mousePosition = cam.WorldToScreenPoint(target);
            FakeInput.SetMouseButton(0, true); EngineLoop.RunFrame();
            FakeInput.SetMouseButton(0, false); EngineLoop.RunFrames(2);
            EngineLoop.RunUntil(() => !player.isMoving, 5f);
            Assert.True((player.transform.position - target).magnitude < 0.5f, "stopped at " + player.transform.position);
        }
    }
}
