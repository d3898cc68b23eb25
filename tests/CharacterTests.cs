/*
 * Drives character behaviour end to end. Each test builds a scene with NavScene helpers, runs
 * command graphs through the script runtime, steps the EngineLoop and asserts on positions,
 * isMoving flags and the character database. xUnit makes a new instance for every test, so the
 * constructor resets the engine loop and empties the party each time; without that, static state
 * from one test would carry into the next. Commands that name scene objects get them through
 * NavScene.Ref on the script being built, so Run hands each command builder that script before
 * building the graph.
 */
using UnityEngine;
using VelveZo.Navigation2D;
using Xunit;

namespace Tests
{
    public class CharacterTests
    {
        public CharacterTests() { EngineLoop.Reset(); Party.ClearParty(); }

        /// <summary>
        /// Creates a bare named GameObject at a position and returns its transform, for use as a
        /// spawn point, destination or follow target.
        /// </summary>
        static Transform Locator(string name, Vector3 at) { var t = new GameObject(name).transform; t.position = at; return t; }

        /// <summary>
        /// The Script component is added first and passed to every builder, so NavScene.Ref
        /// registers references on the script that Chain then links into a graph on the same
        /// GameObject and starts at once. The script is returned so later commands can refer to it.
        /// </summary>
        static Script Run(params System.Func<Script, string>[] commands)
        {
            var go = new GameObject("Script");
            var script = go.AddComponent<Script>();
            var built = new string[commands.Length];
            for (int i = 0; i < commands.Length; i++) built[i] = commands[i](script);
            Graphs.Chain(go, built).Run();
            return script;
        }

        [Fact]
        public void NpcCommandsSpawnWalkWaitFollowTeleportAndStop()
        {
            NavScene.Floor();
            NavScene.MainCamera();
            // Leader starts on B, so once Jonas has arrived at B it is already beside the leader
            // it is told to follow.
            Transform a = Locator("A", new Vector3(1, 0, 3)), b = Locator("B", new Vector3(8, 0, 3)), leader = Locator("Leader", new Vector3(8, 0, 3));
            // MoveCharacterTo has wait set to false and is followed by WaitForDestination, so
            // NPCFollow with a target distance of 3 is reached only after the walk to B.
            Run(s => Graphs.Command("SpawnCharacter", Graphs.Param("characterID", "jonas"), Graphs.Param("locator", NavScene.Ref(s, a))),
                s => Graphs.Command("MoveCharacterTo", Graphs.Param("characterID", "jonas"), Graphs.Param("locator", NavScene.Ref(s, b)), Graphs.Param("includeDirection", false), Graphs.Param("wait", false), Graphs.Param("exact", false)),
                s => Graphs.Command("WaitForDestination", Graphs.Param("characterID", "jonas")),
                s => Graphs.Command("NPCFollow", Graphs.Param("characterID", "jonas"), Graphs.Param("followObj", NavScene.Ref(s, leader)), Graphs.Param("useWaypoints", false), Graphs.Param("targetDist", 3f)));
            // Two frames let the spawn and the move start. The lookup uses the display name Jonas,
            // while the commands used the id jonas.
            EngineLoop.RunFrames(2);
            var npc = (NonPlayerCharacter)Actor.GetActorWithName("Jonas");
            Assert.NotNull(npc);
            Assert.True(npc.isMoving);
            // RunUntil steps frames until the condition holds or 10 seconds pass. The walk from A
            // to B is 7 units along x.
            EngineLoop.RunUntil(() => !npc.isMoving, 10f);
            Assert.True((npc.transform.position - b.position).magnitude < 0.5f, "arrived at " + npc.transform.position);

            // Following: once the leader is more than 4 away, it walks to 2 from it.
            leader.position = new Vector3(1, 0, 0.5f);
            // After the move the leader is about 7.4 from B (7 along x, 2.5 along z), well past
            // the distance that makes the follower start.
            EngineLoop.RunFrames(3);
            Assert.True(npc.isMoving);
            EngineLoop.RunUntil(() => !npc.isMoving, 10f);
            Assert.InRange((npc.transform.position - leader.position).magnitude, 1.5f, 4f);

            var c = Locator("C", new Vector3(9, 0, 1));
            // The NPC is now passed as an object through the character parameter rather than by
            // id. StopNPCFollow runs before the teleport to C.
            Run(s => Graphs.Command("StopNPCFollow", Graphs.Param("character", NavScene.Ref(s, npc))),
                s => Graphs.Command("TeleportCharacter", Graphs.Param("character", NavScene.Ref(s, npc)), Graphs.Param("locator", NavScene.Ref(s, c)), Graphs.Param("includeDirection", false)));
            EngineLoop.RunFrames(2);
            Assert.True((npc.transform.position - c.position).magnitude < 0.2f, "teleported to " + npc.transform.position);
            // The leader ends up about 5.1 from C (5 along x, 1 along z). Ten still frames show
            // that following really ended.
            leader.position = new Vector3(14, 0, 0);
            EngineLoop.RunFrames(10);
            Assert.False(npc.isMoving);
        }

        // Two actors of one name: when the earlier one goes, the name still finds the later one.
        [Fact]
        public void ANameStillFindsTheLaterActorWhenTheEarlierOneGoes()
        {
            NavScene.Floor();
            // Two instances of the same prefab, spawned in this order. The test expects the
            // database entry for jonas to end up on the later one.
            var earlier = NavScene.Spawn<NonPlayerCharacter>("Prefabs/Characters/Jonas", new Vector3(2, 0, 1));
            var later = NavScene.Spawn<NonPlayerCharacter>("Prefabs/Characters/Jonas", new Vector3(6, 0, 1));
            Object.Destroy(earlier.gameObject);
            // Unity destroys objects at the end of the frame, so one frame must run before the
            // database is checked.
            EngineLoop.RunFrame();
            Assert.Same(later, CharacterDatabase.main.GetEntry("jonas").runtimeActor);
        }

        [Fact]
        public void WalkAheadLeadsThePlayerByWaypointsAndWaits()
        {
            NavScene.Floor();
            NavScene.MainCamera();
            // The player stands at (1, 0, 1), Jonas spawns one unit ahead at A, and End lies 7
            // units beyond A along x.
            var player = NavScene.Player(new Vector3(1, 0, 1));
            // The Waypoint lies 2 off the straight path z = 1, which is why the wait position is
            // checked with z above 2.
            var waypoint = Locator("Waypoint", new Vector3(4.5f, 0, 3)).gameObject.AddComponent<Waypoint>();
            Transform a = Locator("A", new Vector3(2, 0, 1)), end = Locator("End", new Vector3(9, 0, 1));
            Run(s => Graphs.Command("SpawnCharacter", Graphs.Param("characterID", "jonas"), Graphs.Param("locator", NavScene.Ref(s, a))),
                s => Graphs.Command("SetNPCWalkAhead", Graphs.Param("characterID", "jonas"), Graphs.Param("followObj", NavScene.Ref(s, player)), Graphs.Param("destination", NavScene.Ref(s, end)), Graphs.Param("aheadDist", 3f), Graphs.Param("waypoints", true)));
            EngineLoop.RunSeconds(4);
            var npc = (NonPlayerCharacter)Actor.GetActorWithName("Jonas");
            // The lead point 3 along the way (4, 0, 1) moves to the waypoint beside it; there it waits, and with the
            // waypoint gone and the player moved on, it leads on ahead of it.
            Assert.False(npc.isMoving);
            Assert.True((npc.transform.position - new Vector3(4.5f, 0, 3)).magnitude < 1f && npc.transform.position.z > 2, "waits at " + npc.transform.position);
            // Only the Waypoint component is destroyed, not its GameObject.
            Object.Destroy(waypoint);
            // The player is moved through its navigation agent to (7, 0, 1), 2 short of End.
            player.agentRef.Place(new Vector3(7, 0, 1));
            EngineLoop.RunSeconds(4);
            // The NPC must end more than 1 unit closer to End than the player. With the player
            // still 2 away, that means within about 1 of End.
            Assert.True((npc.transform.position - end.position).magnitude < (player.transform.position - end.position).magnitude - 1f, "led on to " + npc.transform.position + ", player at " + player.transform.position);
        }

        [Fact]
        public void DefaultSpawnPointSpawnsAfterThreeSecondsAndWalksThePlayerIn()
        {
            NavScene.Floor();
            NavScene.MainCamera();
            // A default spawn point with an enterFrom door. The player should appear at the door
            // and walk in to the spawn point.
            var spawn = new GameObject("Spawn").AddComponent<PlayerSpawnPoint>();
            spawn.transform.position = new Vector3(8, 0, 2);
            spawn.isDefault = true;
            spawn.enterFrom = Locator("Door", new Vector3(2, 0, 1));
            // The steps of 2.9 and 0.2 seconds fall on either side of the three-second spawn
            // delay.
            EngineLoop.RunSeconds(2.9f);
            Assert.True(PlayerCharacter.main == null);
            EngineLoop.RunSeconds(0.2f);
            var player = PlayerCharacter.main;
            Assert.NotNull(player);
            Assert.Same(player, spawn.characterRef);
            Assert.True(player.transform.position.x < 3f, "starts at the door: " + player.transform.position);
            EngineLoop.RunFrames(2);
            // Control is withheld while the walk-in runs. RunUntil returns true only if it comes
            // back within 10 seconds.
            Assert.False(player.isControllable);
            Assert.True(EngineLoop.RunUntil(() => player.isControllable, 10f));
            Assert.True((player.transform.position - spawn.transform.position).magnitude < 0.5f, "walked in to " + player.transform.position);
        }

        [Fact]
        public void SpawnPartyMakesMembersFollowThePlayer()
        {
            NavScene.Floor();
            NavScene.MainCamera();
            var player = NavScene.Player(new Vector3(9, 0, 2));
            // The constructor cleared the party, so jonas is its only member.
            Party.AddToParty("jonas");
            var spot = Locator("Spot", new Vector3(1, 0, 1));
            Run(s => Graphs.Command("SpawnParty", Graphs.Param("location", NavScene.Ref(s, spot)), Graphs.Param("autoFollow", true)));
            EngineLoop.RunFrames(2);
            var npc = (NonPlayerCharacter)Actor.GetActorWithName("Jonas");
            Assert.NotNull(npc);
            // Eight seconds lets Jonas cover the roughly 8.1 units from Spot to the player at (9,
            // 0, 2).
            EngineLoop.RunSeconds(8f);
            Assert.InRange((npc.transform.position - player.transform.position).magnitude, 1f, 4f);
        }
    }
}
