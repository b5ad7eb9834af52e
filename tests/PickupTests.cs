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
        GameObject bullets = Drop(DropPool.DropType.AMMO, "BULLET", 50, 4f);
        GameObject energy = Drop(DropPool.DropType.AMMO, "ENERGY", 10, 7f);
        GameObject nanites = Drop(DropPool.DropType.NANITES, "NANITES", 10, 10f);
        GameObject shard = Drop(DropPool.DropType.HP, "HP", 5, 13f);
        Engine.Run(40);
        float health = model.health, bulletsHad = ammo[AmmoType.BULLET];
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
}
