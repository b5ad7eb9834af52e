/*
 * Tests mobs in a small level: each test calls Level to boot the game, seed the random generator
 * and build the World, a disabled SUBGEN2 with its layer masks and the player spawner, then places
 * mob spawners with Spawner. Generate then runs frames around the post-generate step and returns
 * player ONE's mediator. Tests step the engine and reach each mob through its spawner's mob with
 * Mob. Level stores the context in ctx, which Generate and the setting writers read, so Level must
 * run first.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Mobs as a level holds them: its World, the generator's object, the player's and the mobs' spawners, then the generator's end.
public class MobTests : GameTest
{
    /// <summary>
    /// Set only by Level; until then it is null, and Generate or any setting lookup through it
    /// throws NullReferenceException.
    /// </summary>
    MainContext ctx;

    void Level()
    {
        ctx = Boot();
        // A fixed seed makes Unity's random rolls, such as which mobs are picked, repeat from run
        // to run.
        Random.InitState(7);
        new GameObject("World");
        // the generator after it has built the level
        SUBGEN2 subgen = new GameObject("SUBGEN2").AddComponent<SUBGEN2>();
        // Disabled, so Unity calls none of its per-frame methods, while the layer masks set next
        // stay readable on it.
        subgen.enabled = false;
        subgen._collisionLayers = LayerMask.GetMask("Environment");
        subgen._pathnodeCollisionLayers = LayerMask.GetMask("Pathnode");
        new GameObject("PlayerSpawn").AddComponent<PlayerSpawner>().playerID = PlayerID.ONE;
    }

    /// <summary>
    /// Names the object "&lt;name&gt;Spawn" and turns it by yaw about Y only; the default 180 gives
    /// forward (0,0,-1), which for a spawner at z 80 points back at the player spawn at the origin.
    /// </summary>
    static MobSpawner Spawner(ChassisType type, string name, Vector3 pos, float yaw = 180f)
    {
        MobSpawner s = new GameObject(name + "Spawn").AddComponent<MobSpawner>();
        s.chassisType = type;
        s.prefabName = name;
        s.transform.position = pos;
        s.transform.rotation = Quaternion.Euler(0f, yaw, 0f);
        return s;
    }

    IPlayer_Mediator Generate()
    {
        // One frame runs before the post-generate call and five run after it; tests read the
        // player and the spawned mobs right after this returns.
        Engine.Run(1);
        SL0Wrapper.OnPostGenerate();
        Engine.Run(5);
        // The key ONE matches the playerID Level gives the PlayerSpawn; if no player was
        // registered under it, the indexer throws KeyNotFoundException.
        return ctx.injectionBinder.GetInstance<ISetting<Dictionary<PlayerID, IPlayer_Mediator>>>().val[PlayerID.ONE];
    }

    static AIChassis_Mediator Mob(MobSpawner s)
    {
        // Works only once the spawner has spawned; with a null mob the call fails instead of
        // returning null.
        return s.mob.GetComponent<AIChassis_Mediator>();
    }

    static int Count<T>() where T : Object
    {
        // FindObjectsOfType skips inactive objects, so deactivated pickups or views drop out of
        // the count.
        return Object.FindObjectsOfType<T>().Length;
    }

    [Fact]
    public void MobSpawnersSpawnTheirMobsWithTheirModelsAndAnUnknownNameIsNotFound()
    {
        Level();
        MobSpawner ship = Spawner(ChassisType.SHIP, "Sentinel", new Vector3(0f, 0f, 80f));
        MobSpawner ground = Spawner(ChassisType.GROUND, "Crawler", new Vector3(30f, -10f, 80f));
        Generate();

        // Both chassis types must sit exactly on their spawner, carry the prefab name as actorName
        // and start at full health equal to the reactive hull's maximum.
        foreach (MobSpawner s in new[] { ship, ground })
        {
            Assert.Equal(s.transform.position, s.mob.transform.position);
            Assert.Equal(s.prefabName, ((AIChassis_Model)Mob(s).model).actorName);
            Assert.Equal("HullReactive", Mob(s).inventory.activeHull.gameObject.name);
            Assert.Equal(Mob(s).inventory.activeHull.maxHealth, Mob(s).maxHealth);
            Assert.Equal(Mob(s).maxHealth, Mob(s).health);
        }
        Assert.Equal(ChassisType.GROUND, Mob(ground).chassisType);
        // Made after Generate with auto off, so nothing spawns it by itself; the direct Spawn call
        // below must throw with this exact message.
        MobSpawner unknown = Spawner(ChassisType.TURRET, "Nobody", Vector3.zero);
        unknown.auto = false;
        Engine.Run(1);
        Assert.Equal("Actor name not found: Nobody", Assert.Throws<KeyNotFoundException>(() => unknown.Spawn()).Message);
    }

    [Fact]
    public void AShipSeesThePlayerTurnsToItAndFiresAtIt()
    {
        Level();
        MobSpawner ship = Spawner(ChassisType.SHIP, "Sentinel", new Vector3(0f, 0f, 60f), 150f);
        IPlayer_Mediator player = Generate();
        Engine.Run(120);

        Assert.True(Mob(ship).canSeePlayer && Mob(ship).isAlert);
        // At yaw 150 the ship's forward is about (0.5,0,-0.87), 30 degrees off the line to the
        // player at the origin, so landing within 15 means it has turned.
        Assert.InRange(Vector3.Angle(ship.mob.transform.forward, player.pos - ship.mob.transform.position), 0f, 15f);
        // It started 60 units away, so under 50 means it has closed in.
        Assert.True(Vector3.Distance(ship.mob.transform.position, player.pos) < 50f);
        Assert.NotEmpty(Object.FindObjectsOfType<Projectile_View>());
        while (player.chassisModel.health == player.chassisModel.maxHealth && Time.time < 10f) Engine.Run(1);
        // The wait above stops at 10 s of game time, so this fails if no shot landed by then.
        Assert.True(player.chassisModel.health < player.chassisModel.maxHealth);
    }

    // a stunning hit from the player's gun holds the mob's fire for its stun time, then it fires again
    [Fact]
    public void AStunnedShipHoldsItsFireForItsStunThenGoesOn()
    {
        Level();
        MobSpawner ship = Spawner(ChassisType.SHIP, "Sentinel", new Vector3(0f, 0f, 60f), 180f);
        Generate();
        Engine.Run(150);
        // All three settings are written after the ship has had 150 frames to engage; min and max
        // are equal, so the stun length has no spread from the settings.
        ctx.injectionBinder.GetInstance<ISettingWriter<float>>(WorldFactor.ENEMY_STUN_CHANCE).val = 100f;
        ctx.injectionBinder.GetInstance<ISettingWriter<float>>(WorldFactor.ENEMY_STUN_TIME_MIN).val = 100f;
        ctx.injectionBinder.GetInstance<ISettingWriter<float>>(WorldFactor.ENEMY_STUN_TIME_MAX).val = 100f;
        List<float> shots = new List<float>();
        Mob(ship).inventory.activePrimary.onFire.AddListener((state, shake) => shots.Add(Time.time));
        List<MobHitData> hits = new List<MobHitData>();
        // The mob's hits[0] is read at each damage event, so the first entry of this list holds
        // the data of the first hit.
        Mob(ship).inventory.activeHull.onDamaged.AddListener((d, shake) => hits.Add(((IAIInterface)Mob(ship)).hits[0]));

        // Player 0 holds fire until the first hit lands or 20 s pass; the 900 frames after leave
        // time for the stun to end and firing to resume.
        Rewired.ReInput.SetButton(0, "Fire1", true);
        while (hits.Count == 0 && Time.time < 20f) Engine.Run(1);
        Rewired.ReInput.SetButton(0, "Fire1", false);
        Engine.Run(900);

        MobHitData stun = hits[0];
        // Shots in the first 0.5 s after the hit are allowed; for a hit at t 5 with stunTimeMin 3,
        // no shot may fall between 5.5 and 8, and at least one must fall between 8 and 6 plus
        // stunTimeMax.
        Assert.DoesNotContain(shots, t => t > stun.time + 0.5f && t < stun.time + stun.stunTimeMin);
        Assert.Contains(shots, t => t >= stun.time + stun.stunTimeMin && t <= stun.time + stun.stunTimeMax + 1f);
    }

    // on a wide floor the crawler stays on it for 10 s, turns its body to the player at its height 30 units away and hits it
    // (a crawler sunk through the floor fires under the player)
    [Fact]
    public void AGroundMobSitsOnTheFloorTurnsItsBodyToThePlayerAndFiresAtIt()
    {
        Level();
        GameObject floor = new GameObject("Floor");
        floor.layer = LayerMask.NameToLayer("Environment");
        floor.AddComponent<BoxCollider>().size = new Vector3(300f, 1f, 300f);
        // The 1-unit-thick box centred at y -20 has its top at -19.5, which is the bound the
        // lowest height is checked against.
        floor.transform.position = new Vector3(0f, -20f, 0f);
        // Yaw 90 faces +X, toward the player spawn 30 units along x at the same height of -18.
        MobSpawner ground = Spawner(ChassisType.GROUND, "Crawler", new Vector3(0f, -18f, 0f), 90f);
        GameObject.Find("PlayerSpawn").transform.position = new Vector3(30f, -18f, 0f);
        IPlayer_Mediator player = Generate();
        float health = player.chassisModel.health, lowest = ground.mob.transform.position.y;
        for (int i = 0; i < 600; i++)
        {
            // Steps one frame at a time so the lowest height is sampled every frame, not only at
            // the end.
            Engine.Step();
            lowest = Mathf.Min(lowest, ground.mob.transform.position.y);
            if (i == 120)
            {
                Vector3 toPlayer = player.pos - ground.mob.transform.position;
                // Height is removed so only the body's turn about Y is compared.
                toPlayer.y = 0f;
                Assert.InRange(Vector3.Angle(ground.mob.transform.forward, toPlayer), 0f, 20f);
                Assert.NotEmpty(Object.FindObjectsOfType<Projectile_View>());
            }
        }

        Assert.True(lowest > -19.5f);
        // The crawler must stay upright, within 5 degrees of world up.
        Assert.InRange(Vector3.Angle(ground.mob.transform.up, Vector3.up), 0f, 5f);
        Assert.True(player.chassisModel.health < health);
        // log comes from GameTest; no logged text may contain "Exception".
        Assert.DoesNotContain("Exception", log);
    }

    [Fact]
    public void ATurretTurnsItsHullAndGunToThePlayerFiresAndWhenRammedToDeathExplodesDropsItsLootAndIsDestroyed()
    {
        Level();
        MobSpawner turret = Spawner(ChassisType.TURRET, "Turret", new Vector3(0f, 10f, 40f), 130f);
        IPlayer_Mediator player = Generate();
        Engine.Run(120);

        AIChassis_Mediator mob = Mob(turret);
        // The hull keeps exactly its spawn yaw of 130; only weaponMesh is expected to aim at the
        // player.
        Assert.Equal(Quaternion.Euler(0f, 130f, 0f).eulerAngles, turret.mob.transform.rotation.eulerAngles);
        Assert.InRange(Vector3.Angle(mob.weaponMesh.forward, player.pos - mob.weaponMesh.position), 0f, 10f);
        Assert.NotEmpty(Object.FindObjectsOfType<Projectile_View>());
        Engine.Run(120);
        Assert.True(player.chassisModel.health < player.chassisModel.maxHealth);

        int pickups = Count<Pickup>();
        // Hits with the player's engine as damager until dead; the loop has no cap, so a hull that
        // never dies hangs the test.
        while (!mob.isDead)
        {
            mob.inventory.activeHull.Damage(player.inventory.activeEngine as IDamager, mob.transform.position, null);
        }
        Engine.Run(150);
        // A destroyed Unity object compares equal to null, so this checks the mob was destroyed.
        Assert.True(turret.mob == null);
        Assert.NotEmpty(Object.FindObjectsOfType<KillAfterTime>());
        Assert.True(Count<Pickup>() > pickups);
        Assert.DoesNotContain("Exception", log);
    }

    // a mob destroyed within the shake radius (100) shakes the player's camera with an explosion, weaker the farther it is
    // beyond 50 (at 60, 0.8 of its full 2); one beyond it does not
    [Fact]
    public void AMobDestroyedNearThePlayerShakesItsCamera()
    {
        Level();
        MobSpawner near = Spawner(ChassisType.TURRET, "Turret", new Vector3(0f, 0f, 60f));
        MobSpawner far = Spawner(ChassisType.TURRET, "Turret", new Vector3(0f, 0f, 160f));
        IPlayer_Mediator player = Generate();
        // Reflection reads the private shakeAmps list of the player's CameraController; the checks
        // see entries added to that same list object.
        var shakes = (List<ShakeData>)typeof(CameraController).GetField("shakeAmps", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .GetValue(player.gameObject.GetComponentInChildren<CameraController>());
        bool Exploding() { return shakes.Exists(s => s.channel == ShakeType.EXPLODE); }

        // The far turret at z 160 is beyond the 100 shake radius, so its destruction adds no
        // EXPLODE entry.
        Object.Destroy(far.mob.gameObject);
        Engine.Run(1);
        Assert.False(Exploding());
        Object.Destroy(near.mob.gameObject);
        Engine.Run(1);
        Assert.True(Exploding());
        // At 60, (100-60)/(100-50) is 0.8, and 0.8 of 2 is 1.6, checked with a 0.01 margin.
        Assert.InRange(shakes.Find(s => s.channel == ShakeType.EXPLODE).amp, 1.59f, 1.61f);
    }

    [Fact]
    public void SwarmDronesGatherAndCloseInOnThePlayer()
    {
        Level();
        MobSpawner[] drones = {
            Spawner(ChassisType.SHIP, "Drone", new Vector3(-5f, 0f, 70f)),
            Spawner(ChassisType.SHIP, "Drone", new Vector3(5f, 0f, 70f)),
            Spawner(ChassisType.SHIP, "Drone", new Vector3(0f, 5f, 70f)) };
        IPlayer_Mediator player = Generate();
        Engine.Run(90);
        // Each of the three drones must list the other two in its swarm.
        foreach (MobSpawner d in drones) Assert.Equal(2, Mob(d).swarm.Count);

        // Holds once every drone is under 40 units from the player; they start about 70 away.
        bool closeIn() => System.Array.TrueForAll(drones, d => Vector3.Distance(d.mob.transform.position, player.pos) < 40f);
        while (!closeIn() && Time.time < 10f) Engine.Run(1);
        Assert.True(closeIn());
    }

    [Fact]
    public void ADropperDropsDronesAndReinforcementsFromItsPool()
    {
        Level();
        // With enemy damage at 0 the player survives while the dropper works.
        ctx.injectionBinder.GetInstance<ISettingWriter<float>>(WorldFactor.ENEMY_DMG).val = 0f;
        Spawner(ChassisType.SHIP, "DroneElite", new Vector3(0f, 0f, 40f));
        Generate();
        while (Count<AIChassis_View>() < 3 && Time.time < 20f) Engine.Run(1);

        Assert.True(Count<AIChassis_View>() >= 3);
        // At least one of the views must have come from a drop, not from a spawner.
        Assert.NotEmpty(System.Array.FindAll(Object.FindObjectsOfType<AIChassis_View>(), v => v.dropped));
    }

    // the boss's room with its manual spawners, as the level's boss room holds them
    static Room BossRoom()
    {
        Room room = new GameObject("BossRoom").AddComponent<Room>();
        room.mapMesh = new GameObject("Map");
        // Five drones at x -20 to 20 in steps of 10, each with auto off so only the room spawns
        // them, and a ParticleSystem added on each.
        MobSpawner[] manual = new MobSpawner[5];
        for (int i = 0; i < manual.Length; i++)
        {
            manual[i] = Spawner(ChassisType.SHIP, "Drone", new Vector3(i * 10f - 20f, 0f, 90f));
            manual[i].auto = false;
            manual[i].gameObject.AddComponent<ParticleSystem>();
        }
        // The first two form the first wave and the last three the second.
        room.manualMobs = new[] { manual[0], manual[1] };
        room.manualMobs2 = new[] { manual[2], manual[3], manual[4] };
        return room;
    }

    [Fact]
    public void ABossArmoursItselfHidesItsGeneratorsCallsItsMobsThenReleasesTheArmourAndShowsTheGenerators()
    {
        Level();
        // the player outlives the fight: it only has to be seen
        ctx.injectionBinder.GetInstance<ISettingWriter<float>>(WorldFactor.ENEMY_DMG).val = 0f;
        Room room = BossRoom();
        MobSpawner boss = Spawner(ChassisType.SHIP, "SentinelElite", new Vector3(0f, 0f, 40f));
        MobSpawner[] generators = {
            Spawner(ChassisType.TURRET, "Generator", new Vector3(-15f, 0f, 40f)),
            Spawner(ChassisType.TURRET, "Generator", new Vector3(15f, 0f, 40f)) };
        Generate();
        Engine.Run(90);

        // Subtracting the boss, the two generators and every mob the room's spawners made must
        // leave exactly 3 other AI views.
        Assert.Equal(3, Count<AIChassis_View>() - 3 - CountSpawned(room));
        Assert.True(Mob(boss).invincible);
        foreach (MobSpawner g in generators)
        {
            Assert.True(Mob(g).invincible);
            Assert.False(Mob(g).hullMesh.GetComponent<Renderer>().enabled);
        }
        Assert.NotNull(room.manualMobs[0].mob);
        Assert.NotNull(room.manualMobs[1].mob);

        Engine.Run(600);
        // Armour pieces are found by their clone name and must no longer be kinematic once
        // released.
        foreach (AIChassis_View armour in System.Array.FindAll(Object.FindObjectsOfType<AIChassis_View>(), v => v.name == "ArmorMob(Clone)"))
        {
            Assert.False(armour.GetComponent<Rigidbody>().isKinematic);
        }
        foreach (MobSpawner g in generators)
        {
            Assert.False(Mob(g).invincible);
            Assert.True(Mob(g).hullMesh.GetComponent<Renderer>().enabled);
        }
        // Releasing the armour and showing the generators does not end the boss's invincibility.
        Assert.True(Mob(boss).invincible);
    }

    /// <summary>
    /// Counts spawners across both waves whose mob is not null; a destroyed mob compares equal to
    /// null, so killed ones are left out.
    /// </summary>
    static int CountSpawned(Room room)
    {
        int n = 0;
        foreach (MobSpawner s in room.manualMobs) if (s.mob != null) n++;
        foreach (MobSpawner s in room.manualMobs2) if (s.mob != null) n++;
        return n;
    }

    [Fact]
    public void AGeneratorThatSeesThePlayerCallsAPortalAndTheRoomsSecondWave()
    {
        Level();
        Room room = BossRoom();
        Spawner(ChassisType.TURRET, "Generator", new Vector3(0f, 0f, 40f));
        Generate();
        Engine.Run(120);

        GameObject portal = GameObject.Find("EnemyPortal(Clone)");
        Assert.NotNull(portal);
        // The portal stands at the generator's spawn point raised 6 units.
        Assert.Equal(new Vector3(0f, 6f, 40f), portal.transform.position);
        foreach (MobSpawner s in room.manualMobs2)
        {
            Assert.NotNull(s.mob);
            // Every second-wave spawner must hold a mob whose prefab is one of these three.
            Assert.Contains(s.prefabName, new[] { "Drone", "Sentinel", "Hunter" });
        }
        // The first wave must stay unspawned.
        Assert.Null(room.manualMobs[0].mob);
    }

    [Fact]
    public void AnAIDriverMobSeeksDodgesAndFiresAtThePlayer()
    {
        Level();
        MobSpawner hunter = Spawner(ChassisType.SHIP, "Hunter", new Vector3(0f, 0f, 45f));
        IPlayer_Mediator player = Generate();
        bool boosted = false;
        // OR-ing each boost event keeps boosted true once any boost has started.
        Mob(hunter).inventory.activeEngine.onBoost.AddListener(on => boosted |= on);
        int shots = 0;
        Mob(hunter).inventory.activePrimary.onFire.AddListener((state, shake) => shots++);
        float closest = float.MaxValue;
        // The hunter starts 45 units away; the closest distance over 300 frames must fall under
        // 20.
        for (int i = 0; i < 300; i++)
        {
            Engine.Run(1);
            closest = Mathf.Min(closest, Vector3.Distance(hunter.mob.transform.position, player.pos));
        }

        Assert.True(closest < 20f);
        Assert.True(boosted);
        Assert.True(shots > 0);
    }

    [Fact]
    public void ASingleRollFromAPoolWithALockedElitesSubpoolNeverComesBackEmpty()
    {
        // Only boots the game, with no level built, and seeds 5 so the 300 rolls repeat.
        Boot();
        Random.InitState(5);
        for (int i = 0; i < 300; i++)
        {
            List<string> rolled = SL0Wrapper.RollMob(MobPoolName.I_A_HIGH, 1, 1, 1, 0.5f);
            // rolled[0] throws if a roll comes back empty, so every one of the 300 rolls must give
            // one of these names.
            Assert.Contains(rolled[0], new[] { "Drone", "Sentinel", "Hunter" });
        }
    }
}
