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

    // the level's mob tiers (L_A for Lava_A, C_A for Crystal_A) and its event room pools; a failed attempt fails the test
    SUBGEN2 Generate(string seed, int zones = 0, string tiers = "L_A", int spawns = 1)
    {
        var go = new GameObject("SUBGEN");
        go.SetActive(false);
        BiomeSettings b = go.AddComponent<BiomeSettings>();
        b.roomGap = 8f;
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
        b.mobTiers = new[] { "LOW", "MED", "HIGH" }.Select((t, i) => new MobSpawnTier { minScore = i / 3f, maxScore = (i + 1) / 3f,
            mobPool = (MobPoolName)System.Enum.Parse(typeof(MobPoolName), tiers + "_" + t) }).ToArray();
        SUBGEN2 gen = go.AddComponent<SUBGEN2>();
        gen.world = new GameObject("World");
        gen._collisionLayers = LayerMask.GetMask("Environment", "StaticProps");
        SUBGEN2Config c = gen.config;
        c.seed = seed;
        c.randomizeSeed = false;
        c.numZones = zones;
        c.minNumSpawnsPerRoom = spawns;
        c.teleporterPrefab = Resources.Load<Teleporter>(b.biomePrefabPath + "Teleporter");
        c.pickupTiers = new[] { new PickupSpawnTier { minScore = 0f, maxScore = 1f, dropPool = DropPoolName.A_LOW_CHEST } };
        c.startRooms = Load(b, "RoomStart");
        c.tutorialRooms = Load(b, "RoomTutorial");
        c.endRooms = Load(b, "RoomEnd");
        c.eventMobPool = MobPoolName.EVENT1;
        c.eventMinibossMobPool = MobPoolName.EVENT1_MB;
        c.eventLootPool = DropPoolName.MED_LOCKCHEST;
        int before = log.Length;
        Random.InitState(7);
        go.SetActive(true);
        for (int frames = 0; !log.Substring(before).Contains("Sublevel generated") && frames < 2000; frames++) Engine.Step();
        Assert.Contains("Sublevel generated", log.Substring(before));
        Assert.DoesNotContain("SUBGEN attempt", log.Substring(before));
        return gen;
    }

    int unloaded;

    // a scene's bootstrap, with the camera and its fades
    static MainContext Scene()
    {
        GameBootstrap boot = new GameObject("Bootstrap").AddComponent<GameBootstrap>();
        new GameObject("Cam").AddComponent<Camera>().gameObject.AddComponent<CameraWorldFade>().transform.SetParent(boot.transform, false);
        Engine.Run(3);
        return (MainContext)boot.context;
    }

    // the campaign started with the Striker: its first level's scene, with the generator still to place
    MainContext CampaignLevel()
    {
        MainContext context = Scene();
        context.injectionBinder.GetInstance<IGamePrefsMgr>().tutorial = false;
        UnityEngine.SceneManagement.SceneManager.sceneUnloaded += s => unloaded++;
        context.injectionBinder.GetInstance<CampaignStartSignal>().Dispatch(new Dictionary<PlayerID, PlayerSpawnData>
            { { PlayerID.ONE, new PlayerSpawnData { name = "Striker", mode = SaveMode.PREFAB, level = 0 } } }, false);
        for (int i = 0; i < 400 && unloaded == 0; i++) Engine.Step();
        return Scene();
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
        // a corridor that collided and was taken down leaves no link to it behind
        Assert.All(gen.rooms, r => Assert.DoesNotContain(r.neighbours, n => n == null));
        Assert.All(gen.rooms, r => Assert.DoesNotContain(r.allExits, e => e.connectingExit != null && e.connectingExit.room == null && !ReferenceEquals(e.connectingExit.room, null)));
    }

    [Fact]
    public void TheSameSeedGivesTheSameLevelAndAnotherSeedAnother()
    {
        Boot();
        string first = Layout(Generate("level one"));
        // the seed's number is fixed, not the process's string hash, so another run of the program builds it too
        Assert.Equal(-1657769014, SL0Wrapper.subgenSeed);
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
    public void EnteringARoomSetsTheCamerasAndTheMusicsBiomeToTheRooms()
    {
        MainContext context = Boot();
        SUBGEN2 gen = Generate("level one");
        Engine.Run(10);
        IPlayer_Mediator player = context.injectionBinder.GetInstance<ISetting<Dictionary<PlayerID, IPlayer_Mediator>>>().val[PlayerID.ONE];
        RoomTrigger door = gen.world.GetComponentsInChildren<RoomTrigger>().First(t => !t.room.isClusterCorridor && !t.room.GetComponentInChildren<PlayerSpawner>());
        ((MonoBehaviour)player).transform.position = door.transform.position;
        Engine.Run(2);

        Assert.Equal(Biome.INDUSTRIAL, door.room.biome);
        Assert.Equal(Biome.INDUSTRIAL, context.injectionBinder.GetInstance<IMusicMgr>().biome);
        CameraController cam = Object.FindObjectOfType<CameraController>();
        Color fog = (Color)typeof(CameraController).GetField("_fogColTarget", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(cam);
        Assert.Equal(context.injectionBinder.GetInstance<ISetting<Dictionary<Biome, Color>>>().val[Biome.INDUSTRIAL], fog);
    }

    // rooms given the config's most spawns (12) run out of pathnodes to try: the seed's level is still generated, without a retry
    [Fact]
    public void RoomsWithMoreSpawnsThanPathnodesStillGenerateTheSeedsLevel()
    {
        Boot();
        SUBGEN2 gen = Generate("level one", 0, "L_A", 12);

        Assert.False(gen.config.randomizeSeed);
    }

    // two players in the start room fly one after the other into the next room: both are in it and nothing throws
    [Fact]
    public void TwoPlayersLeavingTheStartRoomOneAfterTheOtherBothEnterTheNextRoom()
    {
        MainContext context = Boot();
        SUBGEN2 gen = Generate("level one");
        Engine.Run(10);
        Player_Mediator one = Object.FindObjectOfType<Player_Mediator>();
        context.injectionBinder.GetInstance<SpawnPlayerSignal>().Dispatch(one.transform, PlayerID.TWO, new PlayerSpawnData { mode = SaveMode.PREFAB, name = "Striker" });
        Engine.Run(10);
        Player_Mediator two = Object.FindObjectsOfType<Player_Mediator>().Single(m => m.playerID == PlayerID.TWO);
        Room start = one.chassisModel.room;
        Assert.Same(start, two.chassisModel.room);
        RoomTrigger door = gen.world.GetComponentsInChildren<RoomTrigger>().First(t => !t.room.isClusterCorridor && t.room != start);

        foreach (Player_Mediator ship in new[] { one, two })
        {
            ship.transform.position = door.transform.position;
            Engine.Run(2);
        }

        Assert.Same(door.room, one.chassisModel.room);
        Assert.Same(door.room, two.chassisModel.room);
        Assert.DoesNotContain("Exception", log);
    }

    // the level's text log: flying into it and using it opens it in the ship's log viewer, with its header and its text,
    // and unlocks the next log
    [Fact]
    public void FlyingIntoALevelsTextLogShowsItInTheLogViewerAndUnlocksTheNext()
    {
        MainContext context = CampaignLevel();
        SUBGEN2 gen = Generate("level two");
        Engine.Run(10);

        Player_Mediator ship = Object.FindObjectOfType<Player_Mediator>();
        TextLogSpawn spawn = gen.world.GetComponentInChildren<TextLogSpawn>();
        Assert.Equal("Log01", spawn.log.name.Replace("(Clone)", ""));
        ship.transform.position = spawn.transform.position;
        Engine.Run(2);
        Rewired.ReInput.SetButton(0, InputReader.INAMES.USE, true);
        Engine.Run(2);
        Rewired.ReInput.SetButton(0, InputReader.INAMES.USE, false);
        Engine.Run(30);

        Transform viewer = ship.transform.Find("ShipMenu/Log");
        Assert.StartsWith("The reactor core is stable for now. Tech. Milo Rusk", viewer.Find("Content").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal("From: Dr. Ines Hale", viewer.Find("HSender").GetComponent<UnityEngine.UI.Text>().text);
        Assert.True(context.injectionBinder.GetInstance<IUnlockMgr>().IsUnlocked(UnlockCat.TEXT, "9a6188ee-65cf-573a-b4f5-7a78f6131263"));
        Assert.DoesNotContain("Exception", log);
    }

    // Lava_A's and Crystal_A's tiers: the rooms' spawners spawn the mobs the pools rolled; an event room holds its event mobs
    // and its miniboss at its own pathnodes, waiting for its crate
    [Theory]
    [InlineData("L_A")]
    [InlineData("C_A")]
    public void AfterGenerationTheRoomsSpawnersSpawnTheMobsThePoolsRolled(string tiers)
    {
        Boot();
        SUBGEN2 gen = Generate("level one", 0, tiers);
        Engine.Run(300);

        MobSpawner[] spawners = gen.world.GetComponentsInChildren<MobSpawner>().Where(ms => ms.auto).ToArray();
        Assert.NotEmpty(spawners);
        Assert.All(spawners, ms => Assert.Equal(ms.room, ms.mob.room));
        Assert.All(spawners, ms => Assert.True(ms.mob.name.StartsWith(ms.prefabName), ms.prefabName + " spawned " + ms.mob.name));
        Room eventRoom = gen.rooms.First(r => r.isEventRoom);
        Assert.InRange(eventRoom.eventMobs.Count, 4, 7);
        Assert.All(eventRoom.eventMobs, ms => Assert.Contains(eventRoom.pathnodes, n => Vector3.Distance(n.transform.position, ms.transform.position) < 0.01f));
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

    // the campaign's first level as the scene holds it: the player, steered from its spawn along the level's path, flies into
    // the end room, whose reactor is shown on the map; shot to death it explodes, drops its loot and leaves the exit portal,
    // and flying into the portal wins the level and, once its stats are done, loads the campaign's next level
    [Fact]
    public void ThePlayerDestroysTheEndRoomsReactorAndFliesThroughItsPortalToTheNextLevel()
    {
        CampaignLevel();
        SUBGEN2 gen = Generate("level three");
        Engine.Run(150);

        Player_Mediator ship = Object.FindObjectOfType<Player_Mediator>();
        Room start = gen.rooms.Single(r => r.GetComponentInChildren<PlayerSpawner>() != null);
        Room end = gen.rooms.Single(r => r.isReactorRoom);
        MobSpawner reactor = end.GetComponentsInChildren<MobSpawner>().Single(ms => ms.name == "Reactor");
        List<Pathnode> path = new AStarSearch(start.zAlignedExit.pathnode.GetComponent<Pathnode>(), end.zAlignedExit.pathnode.GetComponent<Pathnode>()).GetPath();
        path.Add(end.GetComponentsInChildren<Pathnode>().First());
        Rewired.ReInput.SetAxis(0, InputReader.INAMES.MOVE_Z, 1f);
        foreach (Pathnode node in path)
            for (int i = 0; i < 600 && Vector3.Distance(ship.transform.position, node.transform.position) > 4f; i++)
            {
                ship.transform.rotation = Quaternion.LookRotation(node.transform.position - ship.transform.position);
                Engine.Step();
            }
        Rewired.ReInput.SetAxis(0, InputReader.INAMES.MOVE_Z, 0f);
        Engine.Run(60);
        Assert.Same(end, ship.chassisModel.room);
        Assert.Same(reactor.gameObject, end.reactor);
        Assert.True(reactor.mob.transform.Find("Map").gameObject.activeSelf);

        int pickups = Object.FindObjectsOfType<Pickup>().Length;
        AIChassis_Mediator mob = reactor.mob.GetComponent<AIChassis_Mediator>();
        Rewired.ReInput.SetButton(0, "Fire1", true);
        for (int i = 0; i < 900 && !mob.isDead; i++)
        {
            ship.transform.rotation = Quaternion.LookRotation(mob.transform.position - ship.transform.position);
            Engine.Step();
        }
        Rewired.ReInput.SetButton(0, "Fire1", false);
        Assert.True(mob.isDead);
        Engine.Run(150);
        Assert.True(reactor.mob == null);
        Assert.NotEmpty(Object.FindObjectsOfType<KillAfterTime>());
        Assert.True(Object.FindObjectsOfType<Pickup>().Length > pickups);
        Portal portal = Object.FindObjectOfType<Portal>();

        ship.transform.rotation = Quaternion.LookRotation(portal.transform.position - ship.transform.position);
        Rewired.ReInput.SetAxis(0, InputReader.INAMES.MOVE_Z, 1f);
        for (int i = 0; i < 300 && Vector3.Distance(ship.transform.position, portal.transform.position) > 2f; i++) Engine.Step();
        Rewired.ReInput.SetAxis(0, InputReader.INAMES.MOVE_Z, 0f);
        Engine.Run(180);
        Click(ship, "ShipMenu/Stats/ButtonsOnWinLevel/Continue");
        for (int i = 0; i < 400 && unloaded == 1; i++) Engine.Step();

        Assert.Contains(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, new[] { "Lava_A", "Lava_B" });
        Assert.DoesNotContain("Exception", log);
    }

    // a point of the door's leaf, closed or slid its full height open, inside the box of a room, corridor or flange
    static bool Reaches(BoxCollider leaf, bool open, Room piece)
    {
        Bounds box = piece.mainMesh.GetComponent<MeshFilter>().sharedMesh.bounds;
        box.extents -= Vector3.one * 0.1f;
        for (int x = 0; x <= 10; x++)
            for (int y = 0; y <= 10; y++)
                for (int z = 0; z <= 2; z++)
                {
                    Vector3 p = leaf.center + Vector3.Scale(leaf.size, new Vector3(x / 10f, y / 10f, z / 2f) - Vector3.one * 0.5f);
                    Vector3 world = leaf.transform.parent.TransformPoint(leaf.transform.localPosition + (open ? Vector3.up * 10f : Vector3.zero) + p);
                    if (box.Contains(piece.mainMesh.transform.InverseTransformPoint(world))) return true;
                }
        return false;
    }

    // each door fits its exit's opening, the 10 by 10 flange that joins it, with the margin (a little more where a corridor's
    // end meets the opening turned); its leaf, closed or open, stays out of every room, corridor and flange but the two it
    // joins and the flange between them
    [Fact]
    public void EachDoorFitsItsOpeningAndItsLeafStaysOutOfThePiecesBesideIt()
    {
        Boot();
        SUBGEN2 gen = Generate("level one", 3);

        Room[] pieces = gen.world.GetComponentsInChildren<Room>();
        RoomExit[] doors = pieces.SelectMany(r => r.allExits).Where(e => e.door != null).ToArray();
        Assert.True(doors.Length > 5);
        foreach (RoomExit exit in doors)
        {
            Assert.InRange(exit.door.transform.lossyScale.x, 1.199f, 1.3f);
            BoxCollider leaf = exit.door.GetComponentInChildren<BoxCollider>(true);
            Room[] joined = { exit.room, exit.connectingExit.room };
            foreach (Room piece in pieces.Where(p => !joined.Contains(p) && !(p.isFlange && joined.Contains(p.transform.parent.GetComponentInParent<Room>()))))
                Assert.False(Reaches(leaf, false, piece) || Reaches(leaf, true, piece), exit.room.name + "'s door reaches into " + piece.name);
        }
    }
}
