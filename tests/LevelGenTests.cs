using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The level scene's generator: SUBGEN2 with its config and one BiomeSettings, pointed at the project's room prefabs.
public class LevelGenTests : GameTest
{
    static GameObject[] Load(BiomeSettings b, params string[] names)
    {
        return names.Select(n => Resources.Load<GameObject>(b.biomePrefabPath + n)).ToArray();
    }

    SUBGEN2 Generate(string seed, int zones = 0, bool mobs = false)
    {
        var go = new GameObject("SUBGEN");
        go.SetActive(false);
        BiomeSettings b = go.AddComponent<BiomeSettings>();
        b.roomGap = 6f;
        b.clusterRoomAngleSnap = 90f;
        b.clusterRoomCorridorChance = 0.3f;
        b.rooms = Load(b, "RoomCube", "RoomWide");
        b.clusterCorridors = Load(b, "ClusterCorridor");
        b.corridors = Load(b, "Corridor");
        b.flanges = Load(b, "Flange");
        b.doors = Load(b, "Door");
        b.blockedExits = Load(b, "BlockedExit");
        b.corridorLights = Load(b, "CorridorLight");
        b.lootCrates = Load(b, "LootCrate");
        b.eventRoomCrates = Load(b, "EventRoomCrate");
        b.eventRoomsLarge = Load(b, "EventRoomLarge");
        b.mobTiers = mobs ? new[] { new MobSpawnTier { minScore = 0f, maxScore = 1f, mobPool = MobPoolName.I_A_LOW } } : new MobSpawnTier[0];
        SUBGEN2 gen = go.AddComponent<SUBGEN2>();
        gen.world = new GameObject("World");
        gen._collisionLayers = LayerMask.GetMask("Environment", "StaticProps");
        SUBGEN2Config c = gen.config;
        c.seed = seed;
        c.randomizeSeed = false;
        c.numZones = zones;
        c.minNumSpawnsPerRoom = 1;
        c.teleporterPrefab = Resources.Load<Teleporter>(b.biomePrefabPath + "Teleporter");
        c.pickupTiers = new[] { new PickupSpawnTier { minScore = 0f, maxScore = 1f, dropPool = DropPoolName.A_LOW_CHEST } };
        c.startRooms = Load(b, "RoomStart");
        c.tutorialRooms = Load(b, "RoomTutorial");
        c.endRooms = Load(b, "RoomEnd");
        int before = log.Length;
        go.SetActive(true);
        for (int frames = 0; !log.Substring(before).Contains("Sublevel generated") && frames < 2000; frames++) Engine.Step();
        Assert.Contains("Sublevel generated", log.Substring(before));
        return gen;
    }

    static string Layout(SUBGEN2 gen)
    {
        return string.Join(";", gen.rooms.Select(r => r.name + r.transform.position.ToString("F1")));
    }

    [Fact]
    public void OneSeedBuildsClustersOfRoomsJoinedByCorridorsWithDoorsBlockedExitsPathnodesAndAPathFromStartToEnd()
    {
        Boot();
        SUBGEN2 gen = Generate("level one");

        Cluster[] clusters = gen.world.GetComponentsInChildren<Cluster>();
        Assert.True(clusters.Length >= 2);
        Assert.All(clusters, c => Assert.NotEmpty(c.rooms));
        Assert.Contains(clusters, c => c.corridors.Count > 0);
        Assert.NotEmpty(gen.world.GetComponentsInChildren<Door>(true));
        Assert.Contains(gen.rooms, r => r.allExits.Any(e => e.blockedExit != null));
        Assert.All(gen.rooms, r => Assert.True(r.radius > 0f));
        Room start = gen.rooms.Single(r => r.GetComponentInChildren<PlayerSpawner>() != null);
        Room end = gen.rooms.Single(r => r.isReactorRoom);
        List<Pathnode> path = new AStarSearch(start.zAlignedExit.pathnode.GetComponent<Pathnode>(), end.zAlignedExit.pathnode.GetComponent<Pathnode>()).GetPath();
        Assert.Contains(path, n => n.GetComponentInParent<Room>().isClusterCorridor);
        Assert.Equal(end.zAlignedExit.pathnode, path[path.Count - 1].gameObject);
    }

    [Fact]
    public void TheSameSeedGivesTheSameLevelAndAnotherSeedAnother()
    {
        Boot();
        string first = Layout(Generate("level one"));
        Restart();
        string again = Layout(Generate("level one"));
        Restart();
        string other = Layout(Generate("level two"));

        Assert.Equal(first, again);
        Assert.NotEqual(first, other);
    }

    [Fact]
    public void ALockedZoneHasItsDoorOfItsColourAndItsKeyOutsideIt()
    {
        Boot();
        SUBGEN2 gen = Generate("level one", 3);

        Room locked = gen.rooms.First(r => r.zone != null && r.zone.colour != DoorKeyColour.NONE);
        DoorKeyColour colour = locked.zone.colour;
        Assert.All(locked.zone.rooms, r => Assert.True(r.zoneLocked));
        Assert.Contains(gen.world.GetComponentsInChildren<Door>(true), d => d.keyColour == colour);
        DoorKeySpawn key = gen.world.GetComponentsInChildren<DoorKeySpawn>(true).Single(k => k.colour == colour);
        Assert.DoesNotContain(key.GetComponentInParent<Room>(), locked.zone.rooms);
    }

    [Fact]
    public void AfterGenerationTheStartRoomsSpawnerSpawnsThePlayer()
    {
        MainContext context = Boot();
        SUBGEN2 gen = Generate("level one");
        Engine.Run(10);

        Transform spawn = gen.world.GetComponentInChildren<PlayerSpawner>().transform;
        IPlayer_Mediator player = context.injectionBinder.GetInstance<ISetting<Dictionary<PlayerID, IPlayer_Mediator>>>().val[PlayerID.ONE];
        Assert.Equal(spawn.position, ((MonoBehaviour)player).transform.position);
    }

    [Fact]
    public void AfterGenerationTheRoomsSpawnersSpawnTheMobsThePoolsRolled()
    {
        Boot();
        SUBGEN2 gen = Generate("level one", 0, true);
        Engine.Run(300);

        MobSpawner[] spawners = gen.world.GetComponentsInChildren<MobSpawner>();
        Assert.NotEmpty(spawners);
        Assert.All(spawners, ms => Assert.Equal(ms.room, ms.mob.room));
        Assert.All(spawners, ms => Assert.StartsWith(ms.prefabName, ms.mob.name));
    }

    // the player's ship, flown into the start room's back wall, stops at it; turned to the room's exit, it flies out through
    // the exit's door into the corridor
    [Fact]
    public void AShipThrustingIntoTheStartRoomsWallStopsAtItAndLeavesThroughTheExit()
    {
        MainContext context = Boot();
        context.injectionBinder.GetInstance<ISettingWriter<bool>>(SGame.bTUTORIAL).val = false;
        SUBGEN2 gen = Generate("level one");
        Engine.Run(150);
        Transform ship = ((MonoBehaviour)context.injectionBinder.GetInstance<ISetting<Dictionary<PlayerID, IPlayer_Mediator>>>().val[PlayerID.ONE]).transform;
        Transform start = gen.rooms.Single(r => r.GetComponentInChildren<PlayerSpawner>() != null).transform;

        ship.rotation = Quaternion.LookRotation(-start.forward);
        Rewired.ReInput.SetAxis(0, InputReader.INAMES.MOVE_Z, 1f);
        Engine.Run(120);
        Assert.InRange(start.InverseTransformPoint(ship.position).z, -7.6f, -7.4f);
        ship.rotation = Quaternion.LookRotation(start.forward);
        Engine.Run(180);
        Assert.True(start.InverseTransformPoint(ship.position).z > 20f);
        Assert.DoesNotContain("Exception", log);
    }
}
