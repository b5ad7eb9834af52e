/*
 * Drives the player's ship through a booted context the way a level runs it. Tests feed Rewired
 * input and step the engine frame by frame, then check modules, saving, movement, boost heat,
 * camera effects, HUD, weapons, ramming and damage zones. StartLevel boots, seeds Random, turns
 * the tutorial off, lets a test place level objects, spawns player one and runs the level start;
 * Spawn can also be called alone for later ships. StartLevel and Restart set the context field and
 * Get reads it, so Get works only after one of them. Several tests end by checking that the log
 * holds no exception.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The player's ship from its prefab and class model, spawned and started as a level does it.
public class ShipTests : GameTest
{
    /// <summary>
    /// Set by StartLevel and by Restart; each Get reads whichever context was stored last.
    /// </summary>
    MainContext context;

    T Get<T>(object name = null)
    {
        // With a name, the binding registered under that key is fetched; otherwise the unnamed one
        // is.
        return name == null ? context.injectionBinder.GetInstance<T>() : context.injectionBinder.GetInstance<T>(name);
    }

    Player_Mediator Spawn(PlayerID id, SaveMode mode, string shipClass, Vector3 at, float yaw = 0f)
    {
        // A new transform carries the position and the yaw about the vertical axis at which the
        // ship appears.
        Transform point = new GameObject("Spawn" + id).transform;
        point.position = at;
        point.rotation = Quaternion.Euler(0f, yaw, 0f);
        Get<SpawnPlayerSignal>().Dispatch(point, id, new PlayerSpawnData { mode = mode, name = shipClass });
        // Five frames let the spawn finish before the ship is looked up; First throws if no ship
        // with that id appeared.
        Engine.Run(5);
        return Object.FindObjectsOfType<Player_Mediator>().First(m => m.playerID == id);
    }

    // boots, spawns player one's ship and starts the level: the spawners run and the start fade gives the ship its input
    Player_Mediator StartLevel(SaveMode mode = SaveMode.PREFAB, string shipClass = "Striker", System.Action placeLevel = null)
    {
        context = Boot();
        // Seeding Random makes rolled values and spawns repeat between runs.
        Random.InitState(1);
        Get<ISettingWriter<bool>>(SGame.bTUTORIAL).val = false;
        // placeLevel runs before the spawn and before OnPostGenerate, so anything it places is
        // there when the level's spawners run.
        placeLevel?.Invoke();
        Player_Mediator ship = Spawn(PlayerID.ONE, mode, shipClass, Vector3.zero);
        SL0Wrapper.OnPostGenerate();
        Engine.Run(150);
        return ship;
    }

    static string[] Equipped(IInventory inv)
    {
        // The order is hull, engine, primary, secondary, matching the arrays the tests compare
        // with.
        return new string[] { inv.activeHull.actorName, inv.activeEngine.actorName, inv.activePrimary.actorName, inv.activeSecondary.actorName };
    }

    [Fact]
    public void EachClassSpawnsWithItsModulesEquippedOnTheirHardpointsAndItsItemHeld()
    {
        Player_Mediator striker = StartLevel(SaveMode.PREFAB, "Striker");
        Assert.Equal(new[] { "HullLight", "EngineAfterburner", "Autocannon", "DartLauncher" }, Equipped(striker.inventory));
        // The repair kit is in the inventory but on no hardpoint, as its negative slot shows.
        Assert.Contains(striker.inventory.modules, m => m.actorName == "RepairKit" && m.currentSlot < 0);
        Assert.True(striker.inventory.activePrimary.gameObject.activeInHierarchy);
        // The chassis starts at the hull's full health.
        Assert.Equal(striker.inventory.activeHull.maxHealth, striker.chassisModel.health);
        // the class model's factors (0.5 of each range), not rolled ones
        Assert.Equal(110f, striker.inventory.activeHull.maxHealth, 3);
        Assert.Equal(6.6f, striker.inventory.activePrimary.damage, 3);
        Assert.Equal(52.5f, striker.inventory.activeEngine.speed, 3);

        // Object.Destroy takes effect at the end of the frame, so one frame runs before the next
        // ship is spawned with the same id.
        Object.Destroy(striker.gameObject);
        Engine.Run(1);
        Player_Mediator bastion = Spawn(PlayerID.ONE, SaveMode.PREFAB, "Bastion", Vector3.zero);
        Assert.Equal(new[] { "HullHeavy", "EngineBoost", "PlasmaRifle", "SwarmMissiles" }, Equipped(bastion.inventory));
        Assert.Equal(220f, bastion.inventory.activeHull.maxHealth, 3);
        Assert.DoesNotContain("Exception", log);
    }

    [Fact]
    public void ASavedShipComesBackWithItsModulesInTheNextSessionAndAnUnknownClassIsRefused()
    {
        Player_Mediator ship = StartLevel(SaveMode.PREFAB, "Bastion");
        var health = ship.inventory.activeHull.factors;
        // The health entry is replaced with factor 1 instead of the class model's 0.5, keeping
        // baseVal and range, so the saved ship can be told apart from a fresh one.
        health[ModuleFactor.HEALTH] = new ModuleFactorData { baseVal = health[ModuleFactor.HEALTH].baseVal, range = health[ModuleFactor.HEALTH].range, factor = 1f };
        Get<SavePlayerSignal>().Dispatch(ship);
        context = Restart();
        // The new context needs the tutorial turned off again.
        Get<ISettingWriter<bool>>(SGame.bTUTORIAL).val = false;

        // SaveMode.SAVE takes the ship from the save, so no class name is given.
        Player_Mediator saved = Spawn(PlayerID.ONE, SaveMode.SAVE, null, Vector3.zero);

        Assert.Equal(new[] { "HullHeavy", "EngineBoost", "PlasmaRifle", "SwarmMissiles" }, Equipped(saved.inventory));
        // 220 at factor 0.5 becomes 240 at factor 1, which shows the saved factor is used rather
        // than the class model's.
        Assert.Equal(240f, saved.inventory.activeHull.maxHealth, 3);
        // An unknown class name throws during Dispatch itself.
        KeyNotFoundException refused = Assert.Throws<KeyNotFoundException>(() =>
            Get<SpawnPlayerSignal>().Dispatch(new GameObject().transform, PlayerID.ONE, new PlayerSpawnData { mode = SaveMode.PREFAB, name = "Zeppelin" }));
        Assert.Equal("Actor name not found: Zeppelin", refused.Message);
    }

    [Fact]
    public void HeldAxesMoveAndTurnTheShipAndBoostPushesHarder()
    {
        Player_Mediator ship = StartLevel();
        Rigidbody body = ship.GetComponent<Rigidbody>();

        // Axis and button values are set for player index 0 and held until changed.
        Rewired.ReInput.SetAxis(0, "MoveZ", 1f);
        Engine.Run(60);
        float cruise = body.velocity.z;
        Rewired.ReInput.SetButton(0, "Boost", true);
        Engine.Run(60);
        float boosted = body.velocity.z;
        Rewired.ReInput.SetButton(0, "Boost", false);
        Rewired.ReInput.SetAxis(0, "MoveZ", 0f);
        Rewired.ReInput.SetAxis(0, "Pitch", 1f);
        Rewired.ReInput.SetAxis(0, "Roll", 1f);
        Engine.Run(30);

        // Boost must raise forward speed by more than half again.
        Assert.True(cruise > 10f);
        Assert.True(boosted > 1.5f * cruise);
        // Positive pitch and roll must turn the nose or the top by more than 30 degrees and leave
        // both the x and z spins negative.
        Assert.True(Vector3.Angle(Vector3.forward, ship.transform.forward) > 30f || Vector3.Angle(Vector3.up, ship.transform.up) > 30f);
        Assert.True(body.angularVelocity.x < 0f && body.angularVelocity.z < 0f);
    }

    [Fact]
    public void HeldBoostHeatsTheEngineUntilItOverheatsAndTheHudsHeatBarFollows()
    {
        Player_Mediator ship = StartLevel();
        List<bool> overheats = new List<bool>();
        // Each overheat event records its state: true when the engine overheats, false when it has
        // cooled.
        ship.inventory.activeEngine.onOverheat.AddListener(overheats.Add);
        HUDElement bar = ship.transform.Find("Hud/BoostOverheatBar").GetComponent<HUDElement>();

        Rewired.ReInput.SetAxis(0, "MoveZ", 1f);
        Rewired.ReInput.SetButton(0, "Boost", true);
        Engine.Run(60);
        // After the warm-up reading, frames are stepped one by one until the first overheat, with
        // 30 s of game time as the limit.
        float warm = bar.val;
        while (overheats.Count == 0 && Time.time < 30f) Engine.Run(1);

        Assert.True(warm > 0f);
        Assert.Equal(new[] { true }, overheats);
        Assert.True(bar.val > warm);
        // The warning element must be shown while the engine is overheated.
        Assert.True(ship.transform.Find("Hud/BoostOverheatWarn").gameObject.activeSelf);
        Rewired.ReInput.SetButton(0, "Boost", false);
        // Releasing boost for 120 frames lets the engine cool, which raises the false event and
        // drops the bar below its warm-up value.
        Engine.Run(120);
        Assert.Equal(new[] { true, false }, overheats);
        Assert.True(bar.val < warm);
    }

    // the cockpit's World camera: boost widens its view, a biome grades it, the settings and the debug toggles switch its effects
    [Fact]
    public void TheWorldCameraWidensOnBoostTakesTheBiomesGradeAndSwitchesItsEffects()
    {
        Player_Mediator ship = StartLevel();
        Camera world = ship.transform.Find("CameraRig/Mount/World").GetComponent<Camera>();
        // The base field of view is 60 degrees; 20 frames of boost widen it to 66, and 30 frames
        // without boost bring it back.
        Assert.Equal(60f, world.fieldOfView);

        Rewired.ReInput.SetAxis(0, "MoveZ", 1f);
        Rewired.ReInput.SetButton(0, "Boost", true);
        Engine.Run(20);
        Assert.Equal(66f, world.fieldOfView, 2);
        Rewired.ReInput.SetButton(0, "Boost", false);
        Engine.Run(30);
        Assert.Equal(60f, world.fieldOfView, 2);

        ship.GetComponentInChildren<CameraController>().SetBiome(Biome.LAVA);
        Engine.Run(150);
        // The grade list is a private field read by reflection; after 150 frames the lava grade
        // must be almost at full intensity.
        var grades = (List<MoodMachine.MoodInstance>)typeof(MoodMachine).GetField("instances", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(world.GetComponent<MoodMachine>());
        Assert.Contains(grades, g => g.mood.name == "LavaGrade" && g.intensity > 0.99f);

        // Each antialiasing value must enable only its own component and OFF must enable neither,
        // while post-processing stays off.
        ISettingWriter<AntialiasingMode> aa = Get<ISettingWriter<AntialiasingMode>>(SPerf.eANTIALIASING);
        (bool, bool) Switched() { return (world.GetComponent<Smaa.SMAA>().enabled, world.GetComponent<UnityStandardAssets.ImageEffects.Antialiasing>().enabled); }
        aa.val = AntialiasingMode.SMAA;
        Assert.Equal((true, false), Switched());
        aa.val = AntialiasingMode.FXAA;
        Assert.Equal((false, true), Switched());
        aa.val = AntialiasingMode.OFF;
        Assert.Equal((false, false), Switched());
        Assert.False(world.GetComponent<UnityEngine.PostProcessing.PostProcessingBehaviour>().enabled);

        // (the pixel toggle: SignalTests)
        CameraFilterPack_TV_Posterize posterise = world.GetComponent<CameraFilterPack_TV_Posterize>();
        Assert.False(posterise.enabled);
        // Each dispatch flips the posterise filter, so two dispatches restore it.
        Get<TogglePosteriseSignal>().Dispatch(default(SignalDummy));
        Assert.True(posterise.enabled);
        Get<TogglePosteriseSignal>().Dispatch(default(SignalDummy));
        Assert.False(posterise.enabled);
        Assert.DoesNotContain("Exception", log);
    }

    [Fact]
    public void TheDevMenusFpsToggleShowsTheCounterOnTheShip()
    {
        Player_Mediator ship = StartLevel();
        // The counter starts inactive under the HUD, so inactive children are included in the
        // search.
        HUDFPS fps = ship.transform.Find("Hud").GetComponentInChildren<HUDFPS>(true);
        Assert.False(fps.gameObject.activeSelf);

        // The dev menu's toggle is pressed, then 40 frames let the counter show and update its
        // text.
        MenuTests.PlaceDevMenu().UI_ToggleFPS();
        Engine.Run(40);

        Assert.True(fps.gameObject.activeInHierarchy);
        Assert.Equal("60.0 FPS", fps.GetComponent<Text>().text);
    }

    // the ship spawned with a harmless turret placed at a spot of the level
    Player_Mediator ShipAndTurret(string shipClass, Vector3 at, out AIChassis_Mediator target)
    {
        MobSpawner spawner = null;
        Player_Mediator ship = StartLevel(SaveMode.PREFAB, shipClass, () =>
        {
            // The spawner is made inside placeLevel so the level's spawner run creates its turret.
            // Enemy damage is set to 0 at the same time, so the turret cannot harm the ship.
            spawner = new GameObject("TurretSpawn").AddComponent<MobSpawner>();
            spawner.chassisType = ChassisType.TURRET;
            spawner.prefabName = "Turret";
            spawner.transform.position = at;
            Get<ISettingWriter<float>>(WorldFactor.ENEMY_DMG).val = 0f;
        });
        // spawner.mob is read only after StartLevel, once the turret exists.
        target = spawner.mob.GetComponent<AIChassis_Mediator>();
        return ship;
    }

    // a turret that the level's spawner puts 30 m ahead is the target; its shots do no harm
    [Theory]
    [InlineData("Striker")]
    [InlineData("Bastion")]
    public void FireUsesAmmoShownOnTheHudAndPooledProjectilesHitTheTargetAsTheWeaponSays(string shipClass)
    {
        Player_Mediator ship = ShipAndTurret(shipClass, new Vector3(0f, 0f, 30f), out AIChassis_Mediator target);
        IModuleWeapon_Mediator primary = ship.inventory.activePrimary, secondary = ship.inventory.activeSecondary;
        List<float> hits = new List<float>();
        // Every hit on the turret's hull is recorded, and each ammo change on the ship is kept for
        // counting shots.
        target.inventory.activeHull.onDamaged.AddListener((d, shake) => hits.Add(d.damage));
        List<AmmoEvent> spent = new List<AmmoEvent>();
        ship.chassisModel.onUpdateAmmo.AddListener((a, pid, by) => spent.Add(a));
        Text hudAmmo = ship.transform.Find("Hud/AmmoBarLeft/Val").GetComponent<Text>();

        Rewired.ReInput.SetButton(0, "Fire1", true);
        Engine.Run(60);
        Rewired.ReInput.SetButton(0, "Fire1", false);
        Engine.Run(90);

        // A shot is an event of the primary's ammo type in which the ammo went down.
        List<AmmoEvent> primaryShots = spent.FindAll(a => a.ammoType == primary.ammoType && a.newAmmo < a.oldAmmo);
        // Over the 60 held frames, the count must lie between three quarters of fireRate and
        // fireRate plus one.
        Assert.InRange(primaryShots.Count, 0.75f * primary.fireRate, primary.fireRate + 1);
        // The HUD shows the last remaining ammo rounded to a whole number.
        Assert.Equal(Mathf.Round(primaryShots.Last().newAmmo).ToString(), hudAmmo.text);
        // Every shot must hit, each for the weapon's damage.
        Assert.Equal(primaryShots.Count, hits.Count);
        Assert.All(hits, h => Assert.Equal(primary.damage, h, 2));
        Assert.True(target.chassisModel.health < target.chassisModel.maxHealth);
        // FindObjectsOfType finds only active objects, so fewer active player projectiles than
        // shots means spent ones were taken out of play.
        Assert.True(Object.FindObjectsOfType<Projectile_View>().Count(p => p.playerID == PlayerID.ONE) < primaryShots.Count);

        // The secondary is fired briefly and must spend its own ammo.
        Rewired.ReInput.SetButton(0, "Fire2", true);
        Engine.Run(30);
        Rewired.ReInput.SetButton(0, "Fire2", false);
        Engine.Run(30);
        Assert.Contains(spent, a => a.ammoType == secondary.ammoType && a.newAmmo < a.oldAmmo);
    }

    // a turret 80 m ahead: boosting into it rams it, flying into it without boost only bumps it
    [Theory]
    [InlineData("Striker", true)]
    [InlineData("Bastion", true)]
    [InlineData("Striker", false)]
    public void BoostingIntoATurretRamsItAndFlyingIntoItWithoutBoostDoesNot(string shipClass, bool boost)
    {
        Player_Mediator ship = ShipAndTurret(shipClass, new Vector3(0f, 0f, 80f), out AIChassis_Mediator target);
        int rams = 0, bumps = 0;
        ship.inventory.activeEngine.onRam.AddListener(se => rams++);
        // Only collisions with the target turret count as bumps.
        ship.onCollide.AddListener(c => bumps += c.gameObject.GetComponentInParent<AIChassis_Mediator>() == target ? 1 : 0);

        Rewired.ReInput.SetAxis(0, "MoveZ", 1f);
        Rewired.ReInput.SetButton(0, "Boost", boost);
        while (bumps == 0 && Time.time < 20f) Engine.Run(1);
        // Frames run one by one until the first bump or 20 s of game time; ten more frames would
        // catch a second bump or a late ram.
        Engine.Run(10);

        // There must be exactly one bump. A boosted hit also counts one ram and takes the engine's
        // ram value off the turret's health; an unboosted one leaves it whole.
        Assert.Equal(1, bumps);
        Assert.Equal(boost ? 1 : 0, rams);
        Assert.Equal(target.chassisModel.maxHealth - (boost ? ship.inventory.activeEngine.ram : 0f), target.chassisModel.health, 2);
        Assert.DoesNotContain("Exception", log);
    }

    // the turret 7 degrees off the nose, inside the weapon's auto-aim cone but wide of a straight shot
    [Fact]
    public void SwarmMissilesAimAtATargetOffTheNoseAndHitIt()
    {
        // At 30 m, the 7 degree turn puts the turret about 30 × sin 7° ≈ 3.7 m to the side.
        Player_Mediator ship = ShipAndTurret("Bastion", Quaternion.Euler(0f, 7f, 0f) * new Vector3(0f, 0f, 30f), out AIChassis_Mediator target);
        List<float> hits = new List<float>();
        target.inventory.activeHull.onDamaged.AddListener((d, shake) => hits.Add(d.damage));

        Rewired.ReInput.SetButton(0, "Fire2", true);
        Engine.Run(30);
        Rewired.ReInput.SetButton(0, "Fire2", false);
        // 120 frames give the missiles time to reach the target.
        Engine.Run(120);

        Assert.NotEmpty(hits);
        // Each hit must deal the secondary's damage.
        Assert.All(hits, h => Assert.Equal(ship.inventory.activeSecondary.damage, h, 2));
        Assert.DoesNotContain("Exception", log);
    }

    [Fact]
    public void LavaWearsTheHullDownAndTheShipDiesOnce()
    {
        Player_Mediator ship = StartLevel();
        List<IPlayer_Mediator> deaths = new List<IPlayer_Mediator>();
        Get<KillPlayerSignal>().AddListener((dead, damage) => deaths.Add(dead));
        // A trigger sphere of radius 40 at z = 60 reaches from z = 20 to z = 100.
        GameObject lava = new GameObject("Lava", typeof(SphereCollider), typeof(DamageZone));
        lava.GetComponent<SphereCollider>().isTrigger = true;
        lava.GetComponent<SphereCollider>().radius = 40f;
        lava.transform.position = new Vector3(0f, 0f, 60f);
        float full = ship.chassisModel.health;

        // Forty frames of thrust carry the ship into the zone, and then it stops inside.
        Rewired.ReInput.SetAxis(0, "MoveZ", 1f);
        Engine.Run(40);
        Rewired.ReInput.SetAxis(0, "MoveZ", 0f);
        Engine.Run(60);
        // Health read after 60 frames in the zone must already be lower.
        float hurt = ship.chassisModel.health;
        // 3000 frames give the zone time to wear the hull down to death.
        Engine.Run(3000);

        Assert.True(hurt < full);
        Assert.False(ship.isAlive);
        // Health ends at exactly 0, and the kill signal fires once, for this ship only.
        Assert.Equal(0f, ship.chassisModel.health);
        Assert.Equal(new IPlayer_Mediator[] { ship }, deaths);
        Assert.DoesNotContain("Exception", log);
    }

    [Fact]
    public void TheHudShowsTheShipsWeaponsItsAmmoAndHealthAndMessagesToItsPlayer()
    {
        Player_Mediator ship = StartLevel();
        Transform hud = ship.transform.Find("Hud");

        // The message is sent only to player one; a frame later it must show as "Picked up the
        // blue key".
        Get<IMsgMgr>().Narrowcast(PlayerID.ONE, "messages", "pickup_key", new[] { "", "blue key" });
        Engine.Run(1);

        string Shown(string path) { return hud.Find(path).GetComponent<Text>().text; }
        Assert.Equal("Autocannon", Shown("WepLeft/Name"));
        Assert.StartsWith("Bullets", Shown("WepLeft/Ammo"));
        // Display names can differ from actor names: DartLauncher shows as "Dart Launcher".
        Assert.Equal("Dart Launcher", Shown("WepRight/Name"));
        // The starting ammo shown is 1000 on the left bar and 50 on the right.
        Assert.Equal("1000", Shown("AmmoBarLeft/Val"));
        Assert.Equal("50", Shown("AmmoBarRight/Val"));
        // The health bar shows current health rounded to a whole number.
        Assert.Equal(Mathf.Round(ship.chassisModel.health).ToString(), Shown("HealthBar/Val"));
        Assert.Contains(hud.Find("Messages").GetComponentsInChildren<Text>(), t => t.text == "Picked up the blue key");
    }
}
