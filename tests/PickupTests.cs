using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Pickups, the inventory, crafting, perks, doors and keys, teleporters, the exit portal, loot boxes and event rooms,
// with the player's ship spawned and started as a level does.
public class PickupTests : GameTest
{
    MainContext ctx;
    Player_Mediator ship;
    Player_Model model { get { return (Player_Model)ship.chassisModel; } }
    readonly Dictionary<AmmoType, float> ammo = new Dictionary<AmmoType, float>();

    void Ship()
    {
        ctx = Boot();
        ctx.injectionBinder.GetInstance<ISettingWriter<bool>>(SGame.bTUTORIAL).val = false;
        Transform spawn = new GameObject("Spawn").transform;
        ctx.injectionBinder.GetInstance<SpawnPlayerSignal>().Dispatch(spawn, PlayerID.ONE, new PlayerSpawnData { mode = SaveMode.PREFAB, name = "Striker" });
        Engine.Run(5);
        SL0Wrapper.OnPostGenerate();
        Engine.Run(200);
        ship = Object.FindObjectOfType<Player_Mediator>();
        model.onUpdateAmmo.AddListener((a, p, m) => ammo[a.ammoType] = a.newAmmo);
        model.RefreshAmmo();
    }

    // flies the ship forward for the given frames
    void Fly(int frames)
    {
        Rewired.ReInput.SetAxis(0, InputReader.INAMES.MOVE_Z, 1f);
        Engine.Run(frames);
        Rewired.ReInput.SetAxis(0, InputReader.INAMES.MOVE_Z, 0f);
    }

    // flies the ship forward until it is within reach of the target
    void FlyTo(GameObject target, float reach)
    {
        Rewired.ReInput.SetAxis(0, InputReader.INAMES.MOVE_Z, 1f);
        for (int i = 0; i < 300 && Vector3.Distance(ship.transform.position, target.transform.position) > reach; i++) Engine.Step();
        Rewired.ReInput.SetAxis(0, InputReader.INAMES.MOVE_Z, 0f);
    }

    void Press(string action)
    {
        Rewired.ReInput.SetButton(0, action, true);
        Engine.Run(2);
        Rewired.ReInput.SetButton(0, action, false);
        Engine.Run(2);
    }

    // presses Use and waits for new pickups, which come out before the ship's attractor can pull them in
    bool UseAndSeeDrops()
    {
        int before = Object.FindObjectsOfType<Pickup>().Length;
        Press(InputReader.INAMES.USE);
        for (int i = 0; i < 120; i++, Engine.Step())
            if (Object.FindObjectsOfType<Pickup>().Length > before) return true;
        return false;
    }

    // drops from the level's drop pools until one of the given spawner type comes, placed ahead of the ship
    GameObject Drop(DropPool.DropType type, string name, int num, float ahead)
    {
        GameObject go = ctx.injectionBinder.GetInstance<IDropSpawner>(type).Drop(name, num)[0];
        go.transform.position = ship.transform.position + ship.transform.forward * ahead;
        return go;
    }

    [Fact]
    public void FlyingIntoAmmoNanitesAHealthShardAndModulesAddsThemAndAFullStoreLeavesThePickup()
    {
        Ship();
        model.AddHealth(-40f);
        model.AddAmmo(AmmoType.ENERGY, 1000f);
        float bulletsHad = ammo[AmmoType.BULLET];
        GameObject bullets = Drop(DropPool.DropType.AMMO, "BULLET", 50, 4f);
        GameObject energy = Drop(DropPool.DropType.AMMO, "ENERGY", 10, 7f);
        GameObject nanites = Drop(DropPool.DropType.NANITES, "NANITES", 10, 10f);
        GameObject shard = Drop(DropPool.DropType.HP, "HP", 5, 13f);
        Engine.Run(40);
        float health = model.health;
        int held = ship.inventory.modules.Count;
        Fly(60);
        Assert.False(bullets.activeSelf);
        Assert.Equal(bulletsHad + 50f, ammo[AmmoType.BULLET]);
        Assert.True(energy.activeSelf);
        Assert.False(nanites.activeSelf);
        Assert.Equal(10, model.totalNanites);
        Assert.False(shard.activeSelf);
        Assert.True(model.health > health);
        GameObject hull = Drop(DropPool.DropType.HULL, "HullHeavy", 1, 20f);
        Transform kitSpot = new GameObject("HealthSpot").transform;
        kitSpot.position = ship.transform.position + ship.transform.forward * 40f;
        kitSpot.gameObject.AddComponent<TEMPDropHealthOnStart>();
        Engine.Run(2);
        FlyTo(hull, 2f);
        Press(InputReader.INAMES.USE);
        GameObject kit = kitSpot.GetChild(0).gameObject;
        FlyTo(kit, 2f);
        Press(InputReader.INAMES.USE);
        Engine.Run(5);
        Assert.True(hull == null && kit == null);
        Assert.Equal(held + 2, ship.inventory.modules.Count);
        Assert.Contains(ship.inventory.modules, m => ((Component)m).name.StartsWith("HullHeavy"));
        Assert.Contains(ship.inventory.modules, m => ((Component)m).name.StartsWith("RepairKit"));
    }

    // a model whose hull has not yet set its ammo factors, as a new one, keeps the ammo it is given up to its base max
    [Fact]
    public void AModelBeforeItsHullSetsTheAmmoFactorsKeepsTheAmmoItIsGiven()
    {
        Player_Model fresh = new Player_Model();
        float bullets = -1f;
        fresh.onUpdateAmmo.AddListener((a, p, m) => bullets = a.newAmmo);
        fresh.AddAmmo(AmmoType.BULLET, 50f);
        Assert.Equal(1050f, bullets);
    }

    static void Click(Component ui)
    {
        ui.GetComponentInChildren<UnityEngine.UI.Button>(true).onClick.Invoke();
        Engine.Run(2);
    }

    IModule_Mediator Module(string name)
    {
        return ship.inventory.modules.Single(m => ((Component)m).name.StartsWith(name));
    }

    ModuleTile Tile(Component menu, IModule_Mediator mod)
    {
        return menu.GetComponentsInChildren<ModuleTile>(true).Single(t => t.module == mod);
    }

    // the ship picks up a blaster (into the free primary hardpoint) and a heavy hull (into the hold), uses its repair kit,
    // then in the inventory menu dequips the blaster, equips it over the autocannon, drops the autocannon and swaps the hull
    [Fact]
    public void APickedUpModuleTakesAFreeSlotAndTheInventoryMenuEquipsDequipsDropsAndSwapsTheHullAndAnItemIsUsed()
    {
        Ship();
        AddModuleSignal add = ctx.injectionBinder.GetInstance<AddModuleSignal>();
        add.Dispatch(ship, new ModuleData { name = "Blaster", mT = ModuleType.PRIMARY, slot = -1 });
        add.Dispatch(ship, new ModuleData { name = "HullHeavy", mT = ModuleType.HULL, slot = -1 });
        Engine.Run(5);
        IModule_Mediator blaster = Module("Blaster"), cannon = Module("Autocannon"), heavy = Module("HullHeavy"), light = Module("HullLight");
        Assert.Equal(1, blaster.currentSlot);
        Assert.Equal(-1, heavy.currentSlot);

        GuiInventory gui = ship.GetComponentInChildren<GuiInventory>(true);
        Transform menu = gui.transform;
        model.AddHealth(-40f);
        float health = model.health;
        Press(InputReader.INAMES.ITEM);
        Engine.Run(60);
        Assert.True(model.health > health);
        Assert.Equal("0", menu.Find("RepairKitCount").GetComponent<UnityEngine.UI.Text>().text);
        add.Dispatch(ship, new ModuleData { name = "RepairKit", mT = ModuleType.ITEM, slot = -1 });
        Engine.Run(5);

        Press(InputReader.INAMES.INVENTORY);
        Assert.True(gui.isOpen);
        Click(menu.Find("DropRepairKit"));
        Assert.DoesNotContain(ship.inventory.modules, m => m.actorName == "RepairKit");
        Assert.Contains(Object.FindObjectsOfType<ItemPickup>(), p => p.module.actorName == "RepairKit");
        Transform prims = menu.Find("PrimsParent");
        Assert.Same(blaster, prims.GetComponentsInChildren<ModuleTile>(true)[1].module);
        Click(prims.GetComponentsInChildren<ModuleTile>(true)[1]);
        Click(menu.Find("Dequip"));
        Assert.Equal(-1, blaster.currentSlot);
        Assert.Null(prims.GetComponentsInChildren<ModuleTile>(true)[1].module);

        Click(Tile(menu.Find("InvGrid"), blaster));
        Click(menu.Find("Equip"));
        Click(menu.Find("Prim1Sel"));
        Assert.Equal(0, blaster.currentSlot);
        Assert.Same(blaster, prims.GetComponentsInChildren<ModuleTile>(true)[0].module);
        Assert.Equal(-1, cannon.currentSlot);

        Click(Tile(menu.Find("InvGrid"), cannon));
        Click(menu.Find("Drop"));
        Assert.DoesNotContain(cannon, ship.inventory.modules);
        Assert.Contains(Object.FindObjectsOfType<ItemPickup>(), p => p.module == cannon);

        Click(Tile(menu.Find("InvGrid"), heavy));
        Click(menu.Find("Equip"));
        Assert.Same(heavy, ship.inventory.activeHull);
        Assert.Same(heavy, Tile(menu.Find("EngHullParent"), heavy).module);
        Assert.Equal(-1, light.currentSlot);
        Tile(menu.Find("InvGrid"), light);
        Transform seats = ((Component)heavy).transform.Find("Hardpoints");
        Assert.NotNull(seats.Find("Primaries/Slot0/Mount").GetComponentInChildren<ModuleMesh>());
        Assert.NotNull(seats.Find("Secondaries/Slot0/Mount").GetComponentInChildren<ModuleMesh>());
        Assert.NotNull(seats.Find("Engine/Slot0/Mount").GetComponentInChildren<ModuleMesh>());
        Assert.Empty(((Component)light).transform.Find("Hardpoints").GetComponentsInChildren<ModuleMesh>(true));
        Assert.DoesNotContain("Exception", log);
    }

    // the plasma rifle's blueprint asks for a blaster and an autocannon; a tier 2 primary costs 250 nanites (Data/CraftCosts):
    // the inventory menu pages to crafting once its opening has settled, and its tabs switch between the pages; there its tile
    // with too few nanites flashes the cost, and with enough confirms the craft
    [Fact]
    public void CraftingInTheInventoryMenuMakesTheBlueprintsModuleForItsNaniteCostAndWithoutEnoughNanitesFlashesTheCost()
    {
        Ship();
        ctx.injectionBinder.GetInstance<AddModuleSignal>().Dispatch(ship, new ModuleData { name = "Blaster", mT = ModuleType.PRIMARY, slot = -1 });
        Engine.Run(5);
        var parts = new List<IModule_Mediator> { Module("Blaster"), Module("Autocannon") };
        Transform menu = ship.GetComponentInChildren<GuiInventory>(true).transform;
        model.AddAmmo(AmmoType.NANITES, 240f);
        Press(InputReader.INAMES.INVENTORY);
        Engine.Run(20);
        Press(InputReader.INAMES.UI_NEXTPAGE);
        Assert.True(menu.Find("CraftTileList").gameObject.activeSelf);
        Click(menu.Find("InvTab"));
        Assert.False(menu.Find("CraftTileList").gameObject.activeSelf);
        Click(menu.Find("CrfTab"));
        Assert.True(menu.Find("CraftTileList").gameObject.activeSelf);
        CraftTile rifle = menu.Find("CraftTileList").GetComponentsInChildren<CraftTile>().Single(t => t.blueprint.resultName == "PlasmaRifle");

        Click(rifle);
        Assert.DoesNotContain(ship.inventory.modules, m => ((Component)m).name.StartsWith("PlasmaRifle"));
        Assert.Equal(240f, ammo[AmmoType.NANITES]);
        Assert.True(menu.Find("CraftCostList").GetComponent<CanvasGroup>().alpha < 1f);

        model.AddAmmo(AmmoType.NANITES, 60f);
        Click(rifle);
        Assert.Contains(menu.Find("CraftModalPartList").GetComponentsInChildren<UnityEngine.UI.Text>(), t => t.text == "Cost: 250");
        Click(menu.Find("ConfirmCraftBtn"));
        Engine.Run(5);
        Assert.Equal(50f, ammo[AmmoType.NANITES]);
        Assert.NotNull(Module("PlasmaRifle"));
        Assert.Empty(parts.Intersect(ship.inventory.modules));
        Assert.All(menu.GetComponentsInChildren<UnityEngine.UI.Text>(true), t => Assert.DoesNotContain("{", t.text));
        Assert.DoesNotContain("Exception", log);
    }

    // the in-game perk menu offers perks; choosing one applies its prefab's factors: PerkArmour 1.25 health, PerkThrust 1.2 speed
    [Fact]
    public void ThePerkMenuOffersPerksAndChoosingArmourAndThrustRaisesTheShipsHealthAndSpeed()
    {
        Ship();
        float health = model.maxHealth, speed = ship.inventory.activeEngine.speed;
        GuiPerksMenu menu = ship.GetComponentInChildren<GuiPerksMenu>(true);
        foreach (string perk in new[] { "PerkArmour", "PerkThrust" })
        {
            ship.SelectPerks();
            Engine.Run(2);
            Assert.True(menu.isOpen);
            PerkMenuItem[] offered = menu.GetComponentsInChildren<PerkMenuItem>();
            Assert.NotEmpty(offered);
            Click(offered.Single(i => i.transform.Find("Name").GetComponent<LangText>().obj == perk));
            Engine.Run(30);
            Assert.False(menu.isOpen);
        }
        Assert.Equal(health * 1.25f, model.maxHealth, 3);
        Assert.Equal(speed * 1.2f, ship.inventory.activeEngine.speed, 3);
    }

    // a blue door (as a locked zone's exit holds it) stays shut until the blue key, spawned where the level put it, is picked up
    [Fact]
    public void ALockedDoorOpensOnceItsKeyIsPickedUp()
    {
        Ship();
        GameObject door = Object.Instantiate(Resources.Load<GameObject>("Industrial/Door"));
        door.transform.position = ship.transform.position + ship.transform.forward * 12f;
        Transform leaf = door.transform.Find("Panel/Leaf");
        door.GetComponentInChildren<Door>().keyColour = DoorKeyColour.BLUE;
        Engine.Run(2);
        Assert.NotNull(door.transform.Find("Map/Padlock(Clone)"));
        FlyTo(door, 4f);
        Engine.Run(70);
        Assert.Equal(0f, leaf.localPosition.y);

        DoorKeySpawn spawn = new GameObject("KeySpawn").AddComponent<DoorKeySpawn>();
        spawn.colour = DoorKeyColour.BLUE;
        spawn.transform.position = ship.transform.position;
        Engine.Run(2);
        Engine.Run(5);
        Assert.True(spawn.key == null);
        Assert.True(ctx.injectionBinder.GetInstance<ISetting<Dictionary<DoorKeyColour, bool>>>().val[DoorKeyColour.BLUE]);

        door.transform.position = ship.transform.position + ship.transform.forward * 12f;
        FlyTo(door, 4f);
        Engine.Run(70);
        Assert.Equal(10f, leaf.localPosition.y, 3);
    }

    // drops ammo at rest where the ship stands still
    GameObject DropAt(string name, Vector3 at)
    {
        GameObject go = Drop(DropPool.DropType.AMMO, name, 10, 0f);
        Engine.Step();
        go.transform.position = at;
        go.GetComponent<Rigidbody>().velocity = Vector3.zero;
        return go;
    }

    // the ship's attractor pulls in ammo within its reach that no wall hides, and the ship picks it up where it stands;
    // two pickups on one spot leave each other alone
    [Fact]
    public void AmmoWithinTheAttractorsReachIsPulledInAndPickedUpAndAWallOrTheDistanceKeepsItAway()
    {
        Ship();
        Vector3 at = ship.transform.position, fwd = ship.transform.forward, right = ship.transform.right;
        float bulletsHad = ammo[AmmoType.BULLET];
        GameObject near = DropAt("BULLET", at + fwd * 9f);
        GameObject far = DropAt("BULLET", at + fwd * 20f);
        GameObject wall = new GameObject("Wall");
        wall.layer = LayerMask.NameToLayer("Environment");
        wall.AddComponent<BoxCollider>().size = new Vector3(4f, 4f, 1f);
        wall.transform.position = at + right * 5f;
        wall.transform.rotation = ship.transform.rotation * Quaternion.Euler(0f, 90f, 0f);
        GameObject hidden = DropAt("BULLET", at + right * 9f);
        GameObject twin = DropAt("BULLET", at + right * 9f);
        Engine.Run(120);

        Assert.False(near.activeSelf);
        Assert.Equal(bulletsHad + 10f, ammo[AmmoType.BULLET]);
        Assert.Equal(at, ship.transform.position);
        Assert.True(far.activeSelf && hidden.activeSelf && twin.activeSelf);
        Assert.DoesNotContain("Exception", log);
    }

    // the end room's exit portal places itself near where the level put it; pickups lying in it leave it alone, and flying
    // into it fades out and wins the level
    [Fact]
    public void FlyingIntoTheExitPortalWinsTheLevel()
    {
        Ship();
        IPlayer_Mediator winner = null;
        int entered = 0;
        ctx.injectionBinder.GetInstance<WinLevelSignal>().AddListener(p => winner = p);
        ctx.injectionBinder.GetInstance<EnterPortalSignal>().AddListener(go => entered++);
        Portal portal = Object.Instantiate(Resources.Load<GameObject>("Industrial/Portal"), ship.transform.position + ship.transform.forward * 40f, Quaternion.identity).GetComponent<Portal>();
        Engine.Run(2);
        ship.transform.position = portal.transform.position - ship.transform.forward * 20f;
        DropAt("BULLET", portal.transform.position);
        Drop(DropPool.DropType.HULL, "HullHeavy", 1, 0f).transform.position = portal.transform.position;
        Engine.Run(60);
        Assert.Equal(0, entered);
        FlyTo(portal.gameObject, 3f);
        Engine.Run(180);
        Assert.Same(ship, winner);
        Assert.Equal(1, entered);
        Assert.DoesNotContain("Exception", log);
    }

    // an exit portal with geometry all around it, within its reach in every direction, stays where the level put it
    [Fact]
    public void AnExitPortalWalledInOnEverySideStaysWhereItWasPut()
    {
        Boot();
        Vector3 at = new Vector3(0f, 0f, 100f);
        foreach (Vector3 side in new[] { Vector3.right, Vector3.left, Vector3.up, Vector3.down, Vector3.forward, Vector3.back })
        {
            GameObject wall = new GameObject("Wall");
            wall.layer = LayerMask.NameToLayer("Environment");
            wall.AddComponent<BoxCollider>().size = new Vector3(8f, 8f, 1f);
            wall.transform.position = at + side * 3f;
            wall.transform.rotation = Quaternion.FromToRotation(Vector3.forward, side);
        }
        Portal portal = Object.Instantiate(Resources.Load<GameObject>("Industrial/Portal"), at, Quaternion.identity).GetComponent<Portal>();
        Assert.True(System.Threading.Tasks.Task.Run(() => Engine.Run(2)).Wait(10000));
        Assert.Equal(at, portal.transform.position);
    }

    // a loot crate, shot open (used), drops its pool's pickups from its drop point
    [Fact]
    public void ALootBoxDropsItsPoolWhenOpened()
    {
        Ship();
        LootBox box = Object.Instantiate(Resources.Load<GameObject>("Industrial/LootCrate")).GetComponent<LootBox>();
        box.pool = DropPoolName.A_HIGH;
        box.transform.position = ship.transform.position + ship.transform.forward * 30f;
        Engine.Run(2);
        FlyTo(box.gameObject, 4f);
        Engine.Run(2);
        Assert.True(UseAndSeeDrops());
        Assert.False(box.canUse);
    }

    // a teleporter opens the map and moves it to its target room (at its teleport speed); Confirm fades out, puts the ship
    // at the room's teleport target, closes the map and fades in, and the teleporter can be used again
    [Fact]
    public void ATeleporterMovesTheShipToItsTargetRoom()
    {
        Ship();
        // the generator after it has built the level, and a room it placed and set up
        new GameObject("SUBGEN2").AddComponent<SUBGEN2>().enabled = false;
        Room room = Object.Instantiate(Resources.Load<GameObject>("Industrial/RoomCube")).GetComponent<Room>();
        room.transform.position = new Vector3(0f, 0f, 300f);
        room.Init();
        Teleporter tp = Object.Instantiate(Resources.Load<GameObject>("Industrial/Teleporter")).GetComponent<Teleporter>();
        tp.targetRoom = room;
        tp.transform.position = ship.transform.position + ship.transform.forward * 20f;
        Engine.Run(2);
        FlyTo(tp.gameObject, 2f);
        Press(InputReader.INAMES.USE);
        Engine.Run(300);
        Assert.False(tp.canUse);
        Press(InputReader.INAMES.UI_CONFIRM);
        Engine.Run(180);
        Assert.True(Vector3.Distance(room.GetTeleportTarget(), ship.transform.position) < 1f);
        Assert.False(ship.GetComponentInChildren<MapCam>(true).gameObject.activeSelf);
        Assert.True(tp.canUse);
    }

    // an event room's locked crate, used before the ship is in its room, stays usable, and is let go once the ship is out of reach
    [Fact]
    public void ALockedCrateUsedFromOutsideItsRoomIsLetGoWhenTheShipLeavesIt()
    {
        Ship();
        new GameObject("SUBGEN2").AddComponent<SUBGEN2>().enabled = false;
        Room room = Object.Instantiate(Resources.Load<GameObject>("Industrial/EventRoomLarge")).GetComponent<Room>();
        room.transform.position = ship.transform.position - ship.transform.forward * 300f;
        room.isEventRoom = true;
        room.Init();
        LootBoxLocked crate = Object.Instantiate(Resources.Load<GameObject>("Industrial/EventRoomCrate")).GetComponent<LootBoxLocked>();
        crate.transform.position = ship.transform.position + ship.transform.forward * 20f;
        crate.room = room;
        room.eventCrate = crate.gameObject;
        int letGo = 0;
        ship.onDetargetUseable.AddListener(u => letGo++);
        Engine.Run(2);
        FlyTo(crate.gameObject, 4f);
        Press(InputReader.INAMES.USE);
        Assert.True(crate.canUse);
        ship.transform.position = crate.transform.position - ship.transform.forward * 60f;
        Engine.Run(10);
        Assert.Equal(1, letGo);
    }

    // an event room as the generator leaves it (its locked crate, a waiting spawner, a trigger at its entrance): shooting the
    // crate locks the room, shields the crate and calls the mob in through a portal; killing it unlocks the crate, which
    // then drops its pool when opened
    [Fact]
    public void AnEventRoomSpawnsItsMobWhenItsCrateIsShotAndOnceItIsKilledTheCrateDropsItsPool()
    {
        Ship();
        new GameObject("SUBGEN2").AddComponent<SUBGEN2>().enabled = false;
        Vector3 ahead = ship.transform.forward;
        Room room = Object.Instantiate(Resources.Load<GameObject>("Industrial/EventRoomLarge")).GetComponent<Room>();
        room.transform.position = ship.transform.position + ahead * 40f;
        room.transform.rotation = ship.transform.rotation * Quaternion.Euler(0f, 180f, 0f);
        room.isEventRoom = true;
        room.Init();
        Object.Instantiate(Resources.Load<GameObject>("RoomMetaTrigger"), room.transform.position - ahead * 18f, ship.transform.rotation).GetComponent<RoomTrigger>().room = room;
        LootBoxLocked crate = Object.Instantiate(Resources.Load<GameObject>("Industrial/EventRoomCrate")).GetComponent<LootBoxLocked>();
        crate.transform.position = room.transform.position;
        crate.room = room;
        crate.pool = DropPoolName.A_HIGH;
        room.eventCrate = crate.gameObject;
        MobSpawner spawner = new GameObject("MobSpawn").AddComponent<MobSpawner>();
        spawner.transform.position = room.transform.position + Vector3.up * 8f;
        spawner.chassisType = ChassisType.TURRET;
        spawner.prefabName = "Turret";
        spawner.auto = false;
        spawner.room = room;
        room.eventMobs.Add(spawner);
        Engine.Run(2);
        FlyTo(crate.gameObject, 17f);
        Rewired.ReInput.SetButton(0, "Fire1", true);
        Engine.Run(10);
        Rewired.ReInput.SetButton(0, "Fire1", false);
        Engine.Run(150);
        Door door = room.GetComponentInChildren<Door>();
        Assert.True(crate.GetComponentInChildren<EnemyShieldShell>().shieldEnabled && door.permaLock);
        Assert.NotEmpty(Object.FindObjectsOfType<EnemyPortal>());
        AIChassis_Mediator mob = spawner.mob.GetComponent<AIChassis_Mediator>();
        Assert.Same(room, mob.chassisModel.room);
        Assert.False(crate.canUse);

        while (!mob.isDead) mob.inventory.activeHull.Damage(ship.inventory.activeEngine as IDamager, mob.transform.position, null);
        Engine.Run(150);
        Assert.False(crate.GetComponentInChildren<EnemyShieldShell>().shieldEnabled || door.permaLock);
        ship.transform.position = crate.transform.position - ahead * 20f;
        FlyTo(crate.gameObject, 4f);
        Engine.Run(2);
        Assert.True(UseAndSeeDrops());
    }
}
