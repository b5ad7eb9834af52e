/*
 * Sets up dependency injection for the campaign game mode by filling the command, injection and
 * mediation binders inherited from MainContext. Signals are tied to the commands that handle them,
 * views to their mediators, and interfaces to models and managers, often as named singletons keyed
 * by player, chassis, module, drop or unlock category. Several bindings reuse one live instance
 * under more than one interface or name, so those objects share state. Order matters: later
 * bindings call GetInstance on earlier ones while binding, and EagerInstantiation forces one
 * singleton to be built at startup.
 */
using System;
using System.Collections.Generic;
using System.Linq;

#region STRANGE
using strange.extensions.injector.api;
using strange.extensions.command.api;
#endregion STRANGE

using OSVR.ClientKit;
using Neko.Debugging;
using CommandAutomator;
using TELDANEX.Behave;
using UnityEngine;
using strange.extensions.mediation.impl;


public class GameContext : MainContext
{
    public GameContext(MonoBehaviour contextView) : base(contextView)
    {

    }
    /// <summary>
    /// Runs while the context is being built. Many ToValue bindings below call GetInstance at once,
    /// so anything they resolve must already be bound when that line runs, either higher up in this
    /// method or before the method is called. Moving a binding below its first GetInstance would
    /// break that lookup.
    /// </summary>
    override protected void ModeSpecificBindings()
    {
        // Once() drops this binding after its first dispatch, so GameStartCmd runs a single time
        // however often StartSignal fires.
        commandBinder.Bind<StartSignal>().To<GameStartCmd>().Once();
        commandBinder.Bind<QuitSignal>().To<QuitCmd>();
        commandBinder.Bind<QuitToMenuSignal>().To<QuitToMenuCmd>();
        commandBinder.Bind<ModeRestartSignal>().To<CampaignRestartCmd>();
        commandBinder.Bind<TogglePixelSignal>().To<TogglePixelCmd>();
        commandBinder.Bind<TogglePosteriseSignal>().To<TogglePosteriseCmd>();

        BindPlayerSettingDictionary<IPlayer_Mediator>();
        // Per-player camera controllers, keyed with PlayerIDComparer and empty at start.
        BindSetting<Dictionary<PlayerID, ICameraController>>(null, new Dictionary<PlayerID, ICameraController>(new PlayerIDComparer()));
        BindSetting(GCamFX.UI, new List<ICamFX>());
        BindSetting(GCamFX.LIGHT, new List<ICamFX>());

        // Gives every DoorKeyColour value an entry set to false, so lookups by any colour find a
        // key rather than throwing.
        var keys = new Dictionary<DoorKeyColour, bool>();
        foreach(DoorKeyColour key in Enum.GetValues(typeof(DoorKeyColour)))
        {
            keys.Add(key, false);
        }
        BindSetting(null, keys);
        BindSetting<Dictionary<Biome, Color>>(null, null);

        //BIND JSON MODELS
        BindJsonModelConverter<IPlayer_Model>();
        BindJsonModelConverter<IAIChassis_Model>();
        BindJsonModelConverter<IWeaponPrimary_Model>();
        BindJsonModelConverter<IWeaponSecondary_Model>();
        BindJsonModelConverter<IShipEngine_Model>();
        BindJsonModelConverter<IModuleHull_Model>();
        BindJsonModelConverter<IModuleItem_Model>();

        //=============================INPUT================================
        injectionBinder.Bind<IInput_Model>().To<Input_Model>();
        // Each named human slot is bound to one PlayerInput built for that ID, so every injection
        // under that name gets the same object. The AI slot has no value or singleton, so each AI
        // injection gets a fresh AIInput.
        mediationBinder.Bind<Input_View>().To<Input_Mediator>();
        injectionBinder.Bind<IInputReader>().To<AIInput>().ToName(PlayerID.AI);
        injectionBinder.Bind<IInputReader>().To<PlayerInput>().ToName(PlayerID.ONE).ToValue(new PlayerInput(PlayerID.ONE));
        injectionBinder.Bind<IInputReader>().To<PlayerInput>().ToName(PlayerID.TWO).ToValue(new PlayerInput(PlayerID.TWO));
        injectionBinder.Bind<IInputReader>().To<PlayerInput>().ToName(PlayerID.THREE).ToValue(new PlayerInput(PlayerID.THREE));
        injectionBinder.Bind<IInputReader>().To<PlayerInput>().ToName(PlayerID.FOUR).ToValue(new PlayerInput(PlayerID.FOUR));

        injectionBinder.Bind<IActionQ>().To<ActionQ>();

        //==========================PLAYER BINDS============================
        injectionBinder.Bind<IGPlayerTransforms>().To<GPlayerTransform>().ToName(PlayerID.ONE).ToSingleton();
        // The writer interface is bound to the very singleton created by the line above, so code
        // that writes player ONE's transforms and code that reads them share one object. Each
        // writer line must stay after the reader binding of the same name, as in the three pairs
        // below.
        injectionBinder.Bind<IGPlayerTransformsWriter>().ToName(PlayerID.ONE).ToValue(injectionBinder.GetInstance<IGPlayerTransforms>(PlayerID.ONE));

        injectionBinder.Bind<IGPlayerTransforms>().To<GPlayerTransform>().ToName(PlayerID.TWO).ToSingleton();
        injectionBinder.Bind<IGPlayerTransformsWriter>().ToName(PlayerID.TWO).ToValue(injectionBinder.GetInstance<IGPlayerTransforms>(PlayerID.TWO));

        injectionBinder.Bind<IGPlayerTransforms>().To<GPlayerTransform>().ToName(PlayerID.THREE).ToSingleton();
        injectionBinder.Bind<IGPlayerTransformsWriter>().ToName(PlayerID.THREE).ToValue(injectionBinder.GetInstance<IGPlayerTransforms>(PlayerID.THREE));

        injectionBinder.Bind<IGPlayerTransforms>().To<GPlayerTransform>().ToName(PlayerID.FOUR).ToSingleton();
        injectionBinder.Bind<IGPlayerTransformsWriter>().ToName(PlayerID.FOUR).ToValue(injectionBinder.GetInstance<IGPlayerTransforms>(PlayerID.FOUR));

        // One PlayerManager is shared by every injection of IPlayerManager, and it is also used as
        // the PLAYER chassis manager below.
        injectionBinder.Bind<IPlayerManager>().To<PlayerManager>().ToSingleton();


        //==========================Chassis BINDS============================
        injectionBinder.Bind<IChassisManager>().ToName(ChassisType.PLAYER).ToValue(injectionBinder.GetInstance<IPlayerManager>());
        // Unlike the PLAYER entry above, which reuses the IPlayerManager singleton, each of these
        // chassis types gets its own singleton manager.
        injectionBinder.Bind<IChassisManager>().To<ShipManager>().ToName(ChassisType.SHIP).ToSingleton();
        injectionBinder.Bind<IChassisManager>().To<GroundManager>().ToName(ChassisType.GROUND).ToSingleton();
        injectionBinder.Bind<IChassisManager>().To<TurretManager>().ToName(ChassisType.TURRET).ToSingleton();

        //CHASSIS COMMANDS
        commandBinder.Bind<SpawnPlayerSignal>().To<SpawnPlayerCmd>();
        commandBinder.Bind<SpawnMobSignal>().To<SpawnMobCmd>();
        commandBinder.Bind<SerializeModelSignal>().To<SerializeModelCmd>();
                
        //==========================MODULE BINDS============================
        injectionBinder.Bind<IModuleFactors>().To<ModuleFactors>();

        //MODULES IMPL BINDS
        injectionBinder.Bind<IModuleManager>().To<EngineManager>().ToName(ModuleType.ENGINE).ToSingleton();
        injectionBinder.Bind<IModuleManager>().To<HullManager>().ToName(ModuleType.HULL).ToSingleton();
        injectionBinder.Bind<IModuleManager>().To<PrimaryManager>().ToName(ModuleType.PRIMARY).ToSingleton();
        injectionBinder.Bind<IModuleManager>().To<SecondaryManager>().ToName(ModuleType.SECONDARY).ToSingleton();
        injectionBinder.Bind<IModuleManager>().To<ItemManager>().ToName(ModuleType.ITEM).ToSingleton();

        //DROP COMMANDS
        injectionBinder.Bind<IDropSpawner>().ToName(DropPool.DropType.ENGINE).ToValue(injectionBinder.GetInstance<IModuleManager>(ModuleType.ENGINE));
        // Each module drop type resolves to the same singleton as the module manager of that type,
        // so spawning drops and managing that module share state.
        injectionBinder.Bind<IDropSpawner>().ToName(DropPool.DropType.HULL).ToValue(injectionBinder.GetInstance<IModuleManager>(ModuleType.HULL));
        injectionBinder.Bind<IDropSpawner>().ToName(DropPool.DropType.PRIMARY).ToValue(injectionBinder.GetInstance<IModuleManager>(ModuleType.PRIMARY));
        injectionBinder.Bind<IDropSpawner>().ToName(DropPool.DropType.SECONDARY).ToValue(injectionBinder.GetInstance<IModuleManager>(ModuleType.SECONDARY));
        injectionBinder.Bind<IDropSpawner>().ToName(DropPool.DropType.ITEM).ToValue(injectionBinder.GetInstance<IModuleManager>(ModuleType.ITEM));
        injectionBinder.Bind<IDropSpawner>().To<AmmoDropUtil>().ToName(DropPool.DropType.AMMO).ToSingleton();
        // NANITES and HP reuse the AmmoDropUtil instance bound under AMMO just above, so all three
        // drop types share one spawner; that AMMO line must come first.
        injectionBinder.Bind<IDropSpawner>().ToName(DropPool.DropType.NANITES).ToValue(injectionBinder.GetInstance<IDropSpawner>(DropPool.DropType.AMMO));
        injectionBinder.Bind<IDropSpawner>().ToName(DropPool.DropType.HP).ToValue(injectionBinder.GetInstance<IDropSpawner>(DropPool.DropType.AMMO));


        injectionBinder.Bind<IDropMgr>().To<DropMgr>().ToSingleton();

        //Mob pool
        injectionBinder.Bind<IMobPoolMgr>().To<MobPoolMgr>().ToSingleton();
        // Bound to its own type as a singleton; EagerInstantiation resolves it so it is built at
        // startup.
        injectionBinder.Bind<SL0Wrapper>().To<SL0Wrapper>().ToSingleton();

        //MODULE COMMANDS
        commandBinder.Bind<AddModuleSignal>().To<AddModuleCmd>();
        commandBinder.Bind<RegisterActorSignal>().To<RegisterActorCmd>();
        commandBinder.Bind<RegisterModuleSignal>().To<RegisterModuleCmd>();
        commandBinder.Bind<RegisterChassisSignal>().To<RegisterChassisCmd>();
        commandBinder.Bind<UnregisterModuleSignal>().To<UnregisterModuleCmd>();
        commandBinder.Bind<UnregisterChassisSignal>().To<UnregisterChassisCmd>();

        //==============================CODEX================
        injectionBinder.Bind<IUnlockablesMgr>().ToName(UnlockCat.BLUEPRINT).ToValue(injectionBinder.GetInstance<IBlueprintManager>());
        // Unlock categories are mapped onto managers that already exist. MOB uses the SHIP chassis
        // manager and CLASS uses the player manager through the PLAYER chassis binding. All are
        // resolved here, so their bindings must already exist.
        injectionBinder.Bind<IUnlockablesMgr>().ToName(UnlockCat.PERK).ToValue(injectionBinder.GetInstance<IPerkMgr>());
        injectionBinder.Bind<IUnlockablesMgr>().ToName(UnlockCat.TEXT).ToValue(injectionBinder.GetInstance<ITextLogMgr>());
        injectionBinder.Bind<IUnlockablesMgr>().ToName(UnlockCat.MOB).ToValue(injectionBinder.GetInstance<IChassisManager>(ChassisType.SHIP));
        injectionBinder.Bind<IUnlockablesMgr>().ToName(UnlockCat.CLASS).ToValue(injectionBinder.GetInstance<IChassisManager>(ChassisType.PLAYER));
        injectionBinder.Bind<IUnlockablesMgr>().ToName(UnlockCat.CAMPAIGN).ToValue(injectionBinder.GetInstance<ICampaignUnlockMgr>()); ;

        // Holds the five module manager singletons in the order ENGINE, HULL, ITEM, PRIMARY,
        // SECONDARY. This differs from the order in which they were bound above.
        var moduleManagers = new List<IUnlockablesMgr>
        {
            injectionBinder.GetInstance<IModuleManager>(ModuleType.ENGINE),
            injectionBinder.GetInstance<IModuleManager>(ModuleType.HULL),
            injectionBinder.GetInstance<IModuleManager>(ModuleType.ITEM),
            injectionBinder.GetInstance<IModuleManager>(ModuleType.PRIMARY),
            injectionBinder.GetInstance<IModuleManager>(ModuleType.SECONDARY)
        };

        // Holds the same five manager instances keyed by module type, so callers can look one up
        // without relying on list order.
        var moduleManagerDictionary = new Dictionary<ModuleType, IModuleManager>
        {
            {ModuleType.ENGINE, injectionBinder.GetInstance<IModuleManager>(ModuleType.ENGINE)},
            {ModuleType.HULL, injectionBinder.GetInstance<IModuleManager>(ModuleType.HULL)},
            {ModuleType.ITEM, injectionBinder.GetInstance<IModuleManager>(ModuleType.ITEM)},
            {ModuleType.PRIMARY, injectionBinder.GetInstance<IModuleManager>(ModuleType.PRIMARY)},
            {ModuleType.SECONDARY, injectionBinder.GetInstance<IModuleManager>(ModuleType.SECONDARY)}
        };

        // The list is bound once as IUnlockablesMgr under MODULE and once, converted, as
        // IModuleManager. ConvertAll builds a separate list holding the same manager objects, so
        // changes to either list's contents don't show in the other.
        injectionBinder.Bind<List<IUnlockablesMgr>>().ToName(UnlockCat.MODULE).ToValue(moduleManagers);
        injectionBinder.Bind<List<IModuleManager>>().ToValue(moduleManagers.ConvertAll(m => (IModuleManager)m));


        // ToDictionary likewise builds a second dictionary over the same managers, so there is one
        // view per element type.
        injectionBinder.Bind<Dictionary<ModuleType, IUnlockablesMgr>>().ToValue(moduleManagerDictionary.ToDictionary(kv => kv.Key, kv => (IUnlockablesMgr)kv.Value));
        injectionBinder.Bind<Dictionary<ModuleType, IModuleManager>>().ToValue(moduleManagerDictionary);

        injectionBinder.Bind<IUnlockablesMgr>().ToName(UnlockCat.DATA).ToValue(injectionBinder.GetInstance<ICodexMgr>());


        //==========================ENGINE BINDS============================
        mediationBinder.Bind<ShipEngine_View>().To<ShipEngine_Mediator>();
        // Models bound without ToSingleton give each injection its own instance. FlightModel below
        // is a single object shared by all.
        injectionBinder.Bind<IShipEngine_Model>().To<ShipEngine_Model>();

        injectionBinder.Bind<IFlightModel>().To<FlightModel>().ToSingleton();


        //==========================HULL BINDS============================
        mediationBinder.Bind<ModuleHull_View>().To<ModuleHull_Mediator>();
        injectionBinder.Bind<IModuleHull_Model>().To<ModuleHull_Model>();

        //==========================PRIMARY BINDS============================
        mediationBinder.Bind<WeaponPrimary_View>().To<WeaponPrimary_Mediator>();
        injectionBinder.Bind<IWeaponPrimary_Model>().To<WeaponPrimary_Model>();

        //==========================SECONDARY BINDS============================
        mediationBinder.Bind<WeaponSecondary_View>().To<WeaponSecondary_Mediator>();
        injectionBinder.Bind<IWeaponSecondary_Model>().To<WeaponSecondary_Model>();

        //==========================ITEM BINDS============================
        mediationBinder.Bind<ModuleItem_View>().To<ModuleItem_Mediator>();
        injectionBinder.Bind<IModuleItem_Model>().To<ModuleItem_Model>();

        //WEAPON VIEWS
        mediationBinder.Bind<WeaponBeam_View>().To<WeaponBeam_Mediator>();
        mediationBinder.Bind<WeaponTrajectory_View>().To<WeaponTrajectory_Mediator>();

        //LINE RENDERER BINDS
        mediationBinder.Bind<ItemHealth_View>().To<ItemHealth_Mediator>();


        //AI BINDS
        mediationBinder.Bind<AIChassis_View>().To<AIChassis_Mediator>();
        injectionBinder.Bind<IAIChassis_Model>().To<AIChassis_Model>();

        //==========================PLAYER BINDS============================
        mediationBinder.Bind<Player_View>().To<Player_Mediator>();
        injectionBinder.Bind<IPlayer_Model>().To<Player_Model>();

        // Pooled() keeps command instances and reuses them between dispatches instead of creating
        // a new one for each signal.
        commandBinder.Bind<EquipModuleSignal>().To<EquipModuleCmd>().Pooled();
        commandBinder.Bind<EquipHullSignal>().To<EquipHullCmd>().Pooled();

        commandBinder.Bind<UseItemSignal>().To<UseItemCmd>();

        commandBinder.Bind<CraftSignal>().To<CraftCmd>().Pooled();
        commandBinder.Bind<CraftDummySignal>().To<CraftDummyCmd>().Pooled();

        commandBinder.Bind<AddPerkSignal>().To<AddPerkCmd>().Pooled();

        //BIND MENU TOGGLE SIGNALS
        foreach (PlayerID key in Tools.EnumValues<PlayerID>())
        {
            // Binds one MenuToggleSignal singleton per PlayerID value, named by that ID, so a
            // dispatch on one player's signal reaches only listeners injected with the same name.
            injectionBinder.Bind<MenuToggleSignal>().ToName(key).ToSingleton();
        }

        commandBinder.Bind<SavePlayerSignal>().To<SavePlayerCmd>();
        commandBinder.Bind<PopulateChassisSignal>().To<PopulateChassisCmd>();


        //INFESTED FRONTIER LEVEL
        injectionBinder.Bind<ILevelMgr>().To<CampaignMgr>().ToSingleton();
        // Level flow runs through CampaignMgr as the single ILevelMgr. Level advance and campaign
        // start go to campaign-specific commands.
        commandBinder.Bind<NextLevelSignal>().To<CampaignNextLevelCmd>();
        commandBinder.Bind<CampaignStartSignal>().To<CampaignStartCmd>();

        injectionBinder.Bind<ITutorialMgr>().To<TutorialMgrCmp>().ToSingleton();

        //LEVEL CONTROL
        commandBinder.Bind<FadeShakeSignal>().To<FadeShakeCmd>();
        commandBinder.Bind<OnPlayerStartSignal>().To<OnPlayerStartCmpCmd>();
        commandBinder.Bind<KillPlayerSignal>().To<CampaignPlayerDieCmd>();
        commandBinder.Bind<GameEndingSignal>().To<GameEndingCmd>();
        commandBinder.Bind<LoadLevelSignal>().To<LoadLevelCmd>();
        commandBinder.Bind<FadeSignal>().To<FadeSceneCmd>();
        commandBinder.Bind<LoadScreenSignal>().To<LoadScreenCmd>();
        commandBinder.Bind<WinLevelSignal>().To<CampaignWinLevelCmd>();

        commandBinder.Bind<EnterPortalSignal>().To<EnterPortalCmd>();
        commandBinder.Bind<TeleportSignal>().To<TeleportCmd>();

        // Hands the binder to SpawnUtil last, once every binding above is in place.
        SpawnUtil.Inject(injectionBinder);
    }

    /// <summary>
    /// Runs the base eager setup, then resolves the SL0Wrapper singleton so it is built at startup
    /// rather than at its first injection. The returned local is not used further.
    /// </summary>
    override protected void EagerInstantiation()
    {
        base.EagerInstantiation();
        SL0Wrapper shopwrap = injectionBinder.GetInstance<SL0Wrapper>();
    }
}
