/*
 * Wires up a game mode with StrangeIoC: signals are bound to the commands they trigger, views to
 * their mediators, and interfaces to models, managers and fixed instances. The constructor hands
 * the context view to the base context. ModeSpecificBindings then registers this mode's bindings
 * in an order that matters: several bindings resolve instances that earlier lines bound, so one
 * object can be reachable under several keys. After all bindings, SpawnUtil gets the injection
 * binder. EagerInstantiation runs the base step and then forces the SL0Wrapper singleton to be
 * built at startup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using strange.extensions.context.api;
using strange.extensions.command.api;
using Behave.Runtime;
using Behave.Runtime.StrangeIoC.API;
using TELDANEX;

namespace TELDANEX.ComfortCalibrator
{
    /// <summary>
    /// Context for the comfort-calibration mode; it reuses MainContext's setup and adds its own
    /// bindings through the two overrides below.
    /// </summary>
    public class ComfortCalibratorContext : MainContext
    {
        /// <summary>
        /// Passes the scene's MonoBehaviour to the base context as its context view; no extra state
        /// is set here.
        /// </summary>
        public ComfortCalibratorContext(MonoBehaviour contextView) : base(contextView)
        {
        }

        /// <summary>
        /// Each Bind call registers one mapping. Lines that call GetInstance resolve a binding
        /// right away, so the binding they read must appear earlier in this method or be bound
        /// before it runs.
        /// </summary>
        protected override void ModeSpecificBindings()
        {
            #region Injections
            // Once() removes this binding after its first dispatch, so a second StartSignal does
            // not run GameStartCmd again.
            commandBinder.Bind<StartSignal>().To<GameStartCmd>().Once();
            commandBinder.Bind<QuitSignal>().To<QuitCmd>();
            commandBinder.Bind<QuitToMenuSignal>().To<QuitToMenuCmd>();
            // A restart in this mode runs the campaign restart command.
            commandBinder.Bind<ModeRestartSignal>().To<CampaignRestartCmd>();
            commandBinder.Bind<TogglePixelSignal>().To<TogglePixelCmd>();
            commandBinder.Bind<TogglePosteriseSignal>().To<TogglePosteriseCmd>();
            this.BindPlayerSettingDictionary<IPlayer_Mediator>();

            // Camera controllers are looked up by PlayerID through PlayerIDComparer rather than
            // the default equality comparer.
            this.BindSetting<Dictionary<PlayerID, ICameraController>>(null, new Dictionary<PlayerID, ICameraController>(new PlayerIDComparer()));
            // UI and LIGHT are bound as two separate list instances, so effects added to one never
            // show up in the other.
            this.BindSetting<List<ICamFX>>(GCamFX.UI, new List<ICamFX>());
            this.BindSetting<List<ICamFX>>(GCamFX.LIGHT, new List<ICamFX>());

            // Starts every DoorKeyColour as not held, e.g. an enum with three colours gives three
            // entries, all false. Add throws if Enum.GetValues yields the same value twice.
            Dictionary<DoorKeyColour, bool> keys = new Dictionary<DoorKeyColour, bool>();
            foreach (DoorKeyColour colour in Enum.GetValues(typeof(DoorKeyColour)))
            {
                keys.Add(colour, false);
            }
            this.BindSetting<Dictionary<DoorKeyColour, bool>>(null, keys);
            // The Biome colour dictionary is bound with a null value, so anything injecting it
            // gets null until it is rebound.
            this.BindSetting<Dictionary<Biome, Color>>(null, null);

            BindJsonModelConverter<IPlayer_Model>();
            BindJsonModelConverter<IAIChassis_Model>();
            BindJsonModelConverter<IWeaponPrimary_Model>();
            BindJsonModelConverter<IWeaponSecondary_Model>();
            BindJsonModelConverter<IShipEngine_Model>();
            BindJsonModelConverter<IModuleHull_Model>();
            BindJsonModelConverter<IModuleItem_Model>();

            // Without ToSingleton, StrangeIoC builds a new Input_Model for each injection.
            injectionBinder.Bind<IInput_Model>().To<Input_Model>();
            mediationBinder.Bind<Input_View>().To<Input_Mediator>();

            // The AI reader is type-bound, so it is built on demand. Players ONE to FOUR are each
            // bound to one PlayerInput created here with its own ID, so every injection of a given
            // player's name gets that same instance.
            injectionBinder.Bind<IInputReader>().To<AIInput>().ToName(PlayerID.AI);
            injectionBinder.Bind<IInputReader>().To<PlayerInput>().ToName(PlayerID.ONE).ToValue(new PlayerInput(PlayerID.ONE));
            injectionBinder.Bind<IInputReader>().To<PlayerInput>().ToName(PlayerID.TWO).ToValue(new PlayerInput(PlayerID.TWO));
            injectionBinder.Bind<IInputReader>().To<PlayerInput>().ToName(PlayerID.THREE).ToValue(new PlayerInput(PlayerID.THREE));
            injectionBinder.Bind<IInputReader>().To<PlayerInput>().ToName(PlayerID.FOUR).ToValue(new PlayerInput(PlayerID.FOUR));

            injectionBinder.Bind<IActionQ>().To<ActionQ>();

            // Binding the singleton first and then resolving it lets the writer interface below be
            // bound to the same object. Whatever is written through IGPlayerTransformsWriter for a
            // player can then be read through IGPlayerTransforms under the same name. The same
            // pattern repeats for players TWO to FOUR.
            injectionBinder.Bind<IGPlayerTransforms>().To<GPlayerTransform>().ToName(PlayerID.ONE).ToSingleton();
            injectionBinder.Bind<IGPlayerTransformsWriter>().ToName(PlayerID.ONE).ToValue(injectionBinder.GetInstance<IGPlayerTransforms>(PlayerID.ONE));

            injectionBinder.Bind<IGPlayerTransforms>().To<GPlayerTransform>().ToName(PlayerID.TWO).ToSingleton();
            injectionBinder.Bind<IGPlayerTransformsWriter>().ToName(PlayerID.TWO).ToValue(injectionBinder.GetInstance<IGPlayerTransforms>(PlayerID.TWO));

            injectionBinder.Bind<IGPlayerTransforms>().To<GPlayerTransform>().ToName(PlayerID.THREE).ToSingleton();
            injectionBinder.Bind<IGPlayerTransformsWriter>().ToName(PlayerID.THREE).ToValue(injectionBinder.GetInstance<IGPlayerTransforms>(PlayerID.THREE));

            injectionBinder.Bind<IGPlayerTransforms>().To<GPlayerTransform>().ToName(PlayerID.FOUR).ToSingleton();
            injectionBinder.Bind<IGPlayerTransformsWriter>().ToName(PlayerID.FOUR).ToValue(injectionBinder.GetInstance<IGPlayerTransforms>(PlayerID.FOUR));

            injectionBinder.Bind<IPlayerManager>().To<PlayerManager>().ToSingleton();
            // The player manager singleton is also registered as the PLAYER chassis manager, so
            // both keys lead to one object.
            injectionBinder.Bind<IChassisManager>().ToName(ChassisType.PLAYER).ToValue(injectionBinder.GetInstance<IPlayerManager>() as IChassisManager);
            injectionBinder.Bind<IChassisManager>().To<ShipManager>().ToName(ChassisType.SHIP).ToSingleton();
            injectionBinder.Bind<IChassisManager>().To<GroundManager>().ToName(ChassisType.GROUND).ToSingleton();
            injectionBinder.Bind<IChassisManager>().To<TurretManager>().ToName(ChassisType.TURRET).ToSingleton();

            commandBinder.Bind<SpawnPlayerSignal>().To<SpawnComfortCalibrationPlayerCmd>();
            commandBinder.Bind<SpawnMobSignal>().To<SpawnMobCmd>();
            commandBinder.Bind<SerializeModelSignal>().To<SerializeModelCmd>();

            injectionBinder.Bind<IModuleFactors>().To<ModuleFactors>();
            // Each module type gets its own manager singleton. The drop-spawner and unlock
            // bindings further down resolve these, so they must stay above those lines.
            injectionBinder.Bind<IModuleManager>().To<EngineManager>().ToName(ModuleType.ENGINE).ToSingleton();
            injectionBinder.Bind<IModuleManager>().To<HullManager>().ToName(ModuleType.HULL).ToSingleton();
            injectionBinder.Bind<IModuleManager>().To<PrimaryManager>().ToName(ModuleType.PRIMARY).ToSingleton();
            injectionBinder.Bind<IModuleManager>().To<SecondaryManager>().ToName(ModuleType.SECONDARY).ToSingleton();
            injectionBinder.Bind<IModuleManager>().To<ItemManager>().ToName(ModuleType.ITEM).ToSingleton();

            // Engine, hull, primary, secondary and item drops are spawned by the matching module
            // manager instance, not by a separate spawner.
            injectionBinder.Bind<IDropSpawner>().ToName(DropPool.DropType.ENGINE).ToValue(injectionBinder.GetInstance<IModuleManager>(ModuleType.ENGINE));
            injectionBinder.Bind<IDropSpawner>().ToName(DropPool.DropType.HULL).ToValue(injectionBinder.GetInstance<IModuleManager>(ModuleType.HULL));
            injectionBinder.Bind<IDropSpawner>().ToName(DropPool.DropType.PRIMARY).ToValue(injectionBinder.GetInstance<IModuleManager>(ModuleType.PRIMARY));
            injectionBinder.Bind<IDropSpawner>().ToName(DropPool.DropType.SECONDARY).ToValue(injectionBinder.GetInstance<IModuleManager>(ModuleType.SECONDARY));
            injectionBinder.Bind<IDropSpawner>().ToName(DropPool.DropType.ITEM).ToValue(injectionBinder.GetInstance<IModuleManager>(ModuleType.ITEM));
            // AMMO gets an AmmoDropUtil singleton. NANITES and HP are then bound to that same
            // resolved instance, so all three drop types share one spawner.
            injectionBinder.Bind<IDropSpawner>().To<AmmoDropUtil>().ToName(DropPool.DropType.AMMO).ToSingleton();
            injectionBinder.Bind<IDropSpawner>().ToName(DropPool.DropType.NANITES).ToValue(injectionBinder.GetInstance<IDropSpawner>(DropPool.DropType.AMMO));
            injectionBinder.Bind<IDropSpawner>().ToName(DropPool.DropType.HP).ToValue(injectionBinder.GetInstance<IDropSpawner>(DropPool.DropType.AMMO));
            injectionBinder.Bind<IDropMgr>().To<DropMgr>().ToSingleton();

            injectionBinder.Bind<IMobPoolMgr>().To<MobPoolMgr>().ToSingleton();
            // SL0Wrapper is bound to itself as a singleton; EagerInstantiation resolves it so it
            // exists from startup.
            injectionBinder.Bind<SL0Wrapper>().To<SL0Wrapper>().ToSingleton();

            commandBinder.Bind<AddModuleSignal>().To<AddModuleCmd>();

            commandBinder.Bind<RegisterActorSignal>().To<RegisterActorCmd>();
            commandBinder.Bind<RegisterModuleSignal>().To<RegisterModuleCmd>();
            commandBinder.Bind<RegisterChassisSignal>().To<RegisterChassisCmd>();
            commandBinder.Bind<UnregisterModuleSignal>().To<UnregisterModuleCmd>();
            commandBinder.Bind<UnregisterChassisSignal>().To<UnregisterChassisCmd>();

            // Besides the blueprint manager, this block resolves IPerkMgr, ITextLogMgr and
            // ICampaignUnlockMgr, which this method does not bind itself. Mob unlocks go to the
            // SHIP chassis manager and class unlocks to the PLAYER one, i.e. the PlayerManager.
            injectionBinder.Bind<IUnlockablesMgr>().ToName(UnlockCat.BLUEPRINT).ToValue(injectionBinder.GetInstance<IBlueprintManager>());
            injectionBinder.Bind<IUnlockablesMgr>().ToName(UnlockCat.PERK).ToValue(injectionBinder.GetInstance<IPerkMgr>());
            injectionBinder.Bind<IUnlockablesMgr>().ToName(UnlockCat.TEXT).ToValue(injectionBinder.GetInstance<ITextLogMgr>());
            injectionBinder.Bind<IUnlockablesMgr>().ToName(UnlockCat.MOB).ToValue(injectionBinder.GetInstance<IChassisManager>(ChassisType.SHIP));
            injectionBinder.Bind<IUnlockablesMgr>().ToName(UnlockCat.CLASS).ToValue(injectionBinder.GetInstance<IChassisManager>(ChassisType.PLAYER));
            injectionBinder.Bind<IUnlockablesMgr>().ToName(UnlockCat.CAMPAIGN).ToValue(injectionBinder.GetInstance<ICampaignUnlockMgr>());

            // The list holds the five module manager singletons in the order ENGINE, HULL, ITEM,
            // PRIMARY, SECONDARY, and the dictionary holds the same instances by ModuleType.
            List<IUnlockablesMgr> moduleManagers = new List<IUnlockablesMgr>()
            {
                injectionBinder.GetInstance<IModuleManager>(ModuleType.ENGINE),
                injectionBinder.GetInstance<IModuleManager>(ModuleType.HULL),
                injectionBinder.GetInstance<IModuleManager>(ModuleType.ITEM),
                injectionBinder.GetInstance<IModuleManager>(ModuleType.PRIMARY),
                injectionBinder.GetInstance<IModuleManager>(ModuleType.SECONDARY)
            };
            Dictionary<ModuleType, IModuleManager> moduleManagerDictionary = new Dictionary<ModuleType, IModuleManager>()
            {
                { ModuleType.ENGINE, injectionBinder.GetInstance<IModuleManager>(ModuleType.ENGINE) },
                { ModuleType.HULL, injectionBinder.GetInstance<IModuleManager>(ModuleType.HULL) },
                { ModuleType.ITEM, injectionBinder.GetInstance<IModuleManager>(ModuleType.ITEM) },
                { ModuleType.PRIMARY, injectionBinder.GetInstance<IModuleManager>(ModuleType.PRIMARY) },
                { ModuleType.SECONDARY, injectionBinder.GetInstance<IModuleManager>(ModuleType.SECONDARY) }
            };
            // The list is bound under the MODULE unlock name. ConvertAll makes a second list of
            // the same instances, typed as IModuleManager and bound without a name.
            injectionBinder.Bind<List<IUnlockablesMgr>>().ToName(UnlockCat.MODULE).ToValue(moduleManagers);
            injectionBinder.Bind<List<IModuleManager>>().ToValue(moduleManagers.ConvertAll(m => (IModuleManager)m));
            // ToDictionary builds a second dictionary with the same keys and manager instances
            // typed as IUnlockablesMgr. Changing one dictionary later does not change the other.
            injectionBinder.Bind<Dictionary<ModuleType, IUnlockablesMgr>>().ToValue(moduleManagerDictionary.ToDictionary(kv => kv.Key, kv => (IUnlockablesMgr)kv.Value));
            injectionBinder.Bind<Dictionary<ModuleType, IModuleManager>>().ToValue(moduleManagerDictionary);
            injectionBinder.Bind<IUnlockablesMgr>().ToName(UnlockCat.DATA).ToValue(injectionBinder.GetInstance<ICodexMgr>());

            mediationBinder.Bind<ShipEngine_View>().To<ShipEngine_Mediator>();
            // Module models are type-bound without ToSingleton, so each injecting mediator gets
            // its own model instance.
            injectionBinder.Bind<IShipEngine_Model>().To<ShipEngine_Model>();

            // One FlightModel is shared by every consumer, unlike the per-injection module models
            // bound around it.
            injectionBinder.Bind<IFlightModel>().To<FlightModel>().ToSingleton();

            mediationBinder.Bind<ModuleHull_View>().To<ModuleHull_Mediator>();
            injectionBinder.Bind<IModuleHull_Model>().To<ModuleHull_Model>();

            mediationBinder.Bind<WeaponPrimary_View>().To<WeaponPrimary_Mediator>();
            injectionBinder.Bind<IWeaponPrimary_Model>().To<WeaponPrimary_Model>();

            mediationBinder.Bind<WeaponSecondary_View>().To<WeaponSecondary_Mediator>();
            injectionBinder.Bind<IWeaponSecondary_Model>().To<WeaponSecondary_Model>();

            mediationBinder.Bind<ModuleItem_View>().To<ModuleItem_Mediator>();
            injectionBinder.Bind<IModuleItem_Model>().To<ModuleItem_Model>();

            mediationBinder.Bind<WeaponBeam_View>().To<WeaponBeam_Mediator>();
            mediationBinder.Bind<WeaponTrajectory_View>().To<WeaponTrajectory_Mediator>();
            mediationBinder.Bind<ItemHealth_View>().To<ItemHealth_Mediator>();

            mediationBinder.Bind<AIChassis_View>().To<AIChassis_Mediator>();
            injectionBinder.Bind<IAIChassis_Model>().To<AIChassis_Model>();

            //Main character
            mediationBinder.Bind<Player_View>().To<Player_Mediator>();
            injectionBinder.Bind<IPlayer_Model>().To<Player_Model>();

            // Pooled() lets StrangeIoC reuse command instances across dispatches, so these
            // commands must not rely on fields keeping fresh values between runs.
            commandBinder.Bind<EquipModuleSignal>().To<EquipModuleCmd>().Pooled();
            commandBinder.Bind<EquipHullSignal>().To<EquipHullCmd>().Pooled();
            commandBinder.Bind<UseItemSignal>().To<UseItemCmd>();
            commandBinder.Bind<CraftSignal>().To<CraftCmd>().Pooled();
            commandBinder.Bind<CraftDummySignal>().To<CraftDummyCmd>().Pooled();
            commandBinder.Bind<AddPerkSignal>().To<AddPerkCmd>().Pooled();
            // Each PlayerID value from Tools.EnumValues gets its own MenuToggleSignal singleton
            // under its name, so toggling one player's menu does not fire another player's signal.
            foreach (PlayerID id in Tools.EnumValues<PlayerID>())
                injectionBinder.Bind<MenuToggleSignal>().ToName(id).ToSingleton();

            //bind save command
            commandBinder.Bind<SavePlayerSignal>().To<SavePlayerCmd>();

            //for screen transition
            commandBinder.Bind<PopulateChassisSignal>().To<PopulateChassisCmd>();          

            // The level manager is the mode-specific ComfortCalibratorLevelMgr, while advancing
            // levels reuses the campaign command.
            injectionBinder.Bind<ILevelMgr>().To<ComfortCalibratorLevelMgr>().ToSingleton();
            commandBinder.Bind<NextLevelSignal>().To<CampaignNextLevelCmd>();

            // The tutorial manager is bound to TutorialMgrDummy, a single shared instance.
            injectionBinder.Bind<ITutorialMgr>().To<TutorialMgrDummy>().ToSingleton();

            //bind fade command
            commandBinder.Bind<FadeShakeSignal>().To<FadeShakeCmd>();
            // Player start, death and level win run the campaign-flavoured commands.
            commandBinder.Bind<OnPlayerStartSignal>().To<OnPlayerStartCmpCmd>();
            commandBinder.Bind<KillPlayerSignal>().To<CampaignPlayerDieCmd>();
            commandBinder.Bind<GameEndingSignal>().To<GameEndingCmd>();
            commandBinder.Bind<LoadLevelSignal>().To<LoadLevelCmd>();
            commandBinder.Bind<FadeSignal>().To<FadeSceneCmd>();
            commandBinder.Bind<LoadScreenSignal>().To<LoadScreenCmd>();
            commandBinder.Bind<WinLevelSignal>().To<CampaignWinLevelCmd>();
            commandBinder.Bind<EnterPortalSignal>().To<EnterPortalCmd>();
            commandBinder.Bind<TeleportSignal>().To<TeleportCmd>();

            #endregion

            // Runs after every binding above is in place, so anything SpawnUtil resolves from the
            // binder can already be found.
            SpawnUtil.Inject(injectionBinder);
        }

        /// <summary>
        /// Calls the base step first so its eager instances are built, then resolves SL0Wrapper so
        /// its singleton is built at startup instead of on first injection.
        /// </summary>
        protected override void EagerInstantiation()
        {
            base.EagerInstantiation();
            SL0Wrapper teldanex = injectionBinder.GetInstance<SL0Wrapper>();
        }
    }
}
