using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using strange.extensions.context.impl;

public class MainContext : MVCSContext
{
    public MainContext(MonoBehaviour contextView) : base(contextView)
    {

    }

    protected override void mapBindings()
    {
        base.mapBindings();

        //=============================SETTINGS================================
        BindSetting(AmmoType.ADVANCED, default(PickupTypeSettings));
        BindSetting(AmmoType.BULLET, default(PickupTypeSettings));
        BindSetting(AmmoType.DART, default(PickupTypeSettings));
        BindSetting(AmmoType.ENERGY, default(PickupTypeSettings));
        BindSetting(AmmoType.MISSILE, default(PickupTypeSettings));
        BindSetting(AmmoType.NANITES, default(PickupTypeSettings));
        BindSetting(AmmoType.PLASMA, default(PickupTypeSettings));

        BindSetting(DropPool.DropType.HP, default(PickupTypeSettings));

        BindSetting<bool>(GApp.bFORCE_VR, false);
        BindPlayerSettingDictionary<bool>(GApp.bMENU);
        BindSetting<bool>(GApp.bQUITTING, false);
        BindSetting<bool>(GApp.bVR_PRESENT, false);
        BindSetting<Transform>(GApp.tCONTEXT_PARENT, null);

        BindSetting(ModuleType.ENGINE, default(PickupTypeSettings));
        BindSetting(ModuleType.HULL, default(PickupTypeSettings));
        BindSetting(ModuleType.ITEM, default(PickupTypeSettings));
        BindSetting(ModuleType.PRIMARY, default(PickupTypeSettings));
        BindSetting(ModuleType.SECONDARY, default(PickupTypeSettings));

        BindSetting<bool>(SDifficulty.bALLOW_SAVE_ANYWHERE, false);
        BindSetting<float>(SDifficulty.fE_ELEMENTAL_DMG_SCALE_MAX, 0f);
        BindSetting<float>(SDifficulty.fE_ELEMENTAL_DMG_SCALE_MIN, 0f);
        BindSetting<float>(SDifficulty.fE_STATFX_OVERDMG_SCALE, 0f);
        BindSetting<float>(SDifficulty.fE_STATFX_OVERDMG_THRSH, 0f);
        BindSetting<float>(SDifficulty.fE_STATFX_PROB_MAX, 0f);
        BindSetting<float>(SDifficulty.fE_STATFX_UNDERDMG_SCALE, 0f);
        BindSetting<float>(SDifficulty.fE_STATFX_UNDERDMG_THRSH, 0f);
        BindSetting<float>(SDifficulty.fP_ELEMENTAL_DMG_SCALE_MAX, 0f);
        BindSetting<float>(SDifficulty.fP_ELEMENTAL_DMG_SCALE_MIN, 0f);
        BindSetting<float>(SDifficulty.fP_STATFX_OVERDMG_SCALE, 0f);
        BindSetting<float>(SDifficulty.fP_STATFX_OVERDMG_THRSH, 0f);
        BindSetting<float>(SDifficulty.fP_STATFX_PROB_MAX, 0f);
        BindSetting<float>(SDifficulty.fP_STATFX_UNDERDMG_SCALE, 0f);
        BindSetting<float>(SDifficulty.fP_STATFX_UNDERDMG_THRSH, 0f);
        BindSetting<float>(SDifficulty.fSTATFX_DMG_FACTOR_MAX, 0f);
        BindSetting<float>(SDifficulty.fSTATFX_DMG_FACTOR_MIN, 0f);
        BindSetting<float>(SDifficulty.fSTATFX_POWER_MAX, 0f);
        BindSetting<float>(SDifficulty.fSTATFX_POWER_MIN, 0f);

        BindSetting<bool>(SGame.bTUTORIAL, false);
        BindSetting<bool>(SGame.bVR_TIPS, false);
        BindSetting<bool>(SGame.bVR_TUNNELLING_GRID, false);
        BindSetting<bool>(SGame.bVR_TUNNELLING_MASKCP, false);
        BindSetting<bool>(SGame.bWARN_BEFORE_QUIT_TO_MENU, false);
        BindSetting(SGame.eSCREEN_SHAKE, default(ScreenShakeSetting));
        BindSetting(SGame.eVR_CAM_ROLL, default(ScreenShakeSetting));

        BindPlayerSettingDictionary<bool>(SInput.bAUTOLEVEL);
        BindPlayerSettingDictionary<bool>(SInput.bAUTO_SWITCH_PROMPTS);
        BindPlayerSettingDictionary<bool>(SInput.bCTRL_INVERT_Y);
        BindPlayerSettingDictionary<bool>(SInput.bMAP_ZOOM);
        BindPlayerSettingDictionary<bool>(SInput.bMOUSE_INVERT_Y);
        BindSetting<bool>(SInput.bPAUSE_ALL, false);
        BindPlayerSettingDictionary<bool>(SInput.bPAUSE_PLAYER);
        BindPlayerSettingDictionary<bool>(SInput.bPAUSE_SHIP);
        BindPlayerSettingDictionary<bool>(SInput.bSMOOTH_MOUSE);
        BindPlayerSettingDictionary<bool>(SInput.bSNAP_ROLL);
        BindSetting<bool>(SInput.bTRACKIR_ENABLED, false);
        BindPlayerSettingDictionary<float>(SInput.fCTRL_AIM_ACCEL);
        BindPlayerSettingDictionary<float>(SInput.fCTRL_MOVE_ACCEL);
        BindPlayerSettingDictionary<float>(SInput.fMOUSE_ACCEL);
        BindPlayerSettingDictionary<float>(SInput.fMOUSE_SENSITIVITY);
        BindPlayerSettingDictionary<float>(SInput.fSMOOTH_TIME);
        BindSetting<float>(SInput.fTARGET_ANGLE, 0f);
        BindPlayerSettingDictionary<string>(SInput.sCTRL_LAYOUT);

        BindSetting<bool>(SPerf.bBLOOM, false);
        BindSetting<bool>(SPerf.bLOW_QUALITY_VOLUMETRICS, false);
        BindSetting<bool>(SPerf.bVERTEX_LIT, false);
        BindSetting(SPerf.eANTIALIASING, default(AntialiasingMode));
        BindSetting(SPerf.eBLOOM_MODE, default(BloomMode));
        BindSetting(SPerf.eLIGHTMODE, default(LightMode));
        BindSetting(SPerf.eVOLUMETRIC, default(VolumetricMode));
        BindSetting<float>(SPerf.fAI_RATE, 0f);
        BindSetting<float>(SPerf.fDRAW_DISTANCE, 0f);
        BindSetting<float>(SPerf.fFOV, 0f);
        BindSetting<float>(SPerf.fVR_RENDER_SCALE, 0f);

        BindSetting(SPickups.HEALTH_SETTINGS, default(PickupTypeSettings));

        BindSetting(SWorld.PROJECTILE_LAYERS, default(ProjectileLayers));
        BindSetting<float>(SWorld.fAMMO_DECAY, 0f);
        BindSetting<float>(SWorld.fDROP_FLATNESS, 0f);
        BindSetting<float>(SWorld.fNANITE_DECAY, 0f);
        BindSetting(SWorld.lAUTOAIM_LAYERS, default(LayerMask));
        BindSetting(SWorld.lENEMY_AVOID_LAYERS, default(LayerMask));
        BindSetting(SWorld.lENEMY_VIS_LAYERS, default(LayerMask));
        BindSetting(SWorld.lENV_LAYERS, default(LayerMask));
        BindSetting(SWorld.lMAP_CHECK_LAYERS, default(LayerMask));
        BindSetting(SWorld.lMAP_VIS_LAYERS, default(LayerMask));
        BindSetting(SWorld.lMARKER_ENV_LAYERS, default(LayerMask));
        BindSetting(SWorld.lVOLUMETRIC_LAYERS, default(LayerMask));
        BindSetting<string>(SWorld.sPLAYER_LAYER, null);
        BindSetting<string>(SWorld.sPRJ_TAG, null);
        BindSetting<string>(SWorld.sSHIELD_TAG, null);
        BindSetting<string>(SWorld.sSHUNT_LAYER, null);
        foreach (WorldFactor wf in Enum.GetValues(typeof(WorldFactor)))
        {
            BindSetting<float>(wf, 0f);
        }

        BindSetting<GameState>(null, GameState.NONE);
        BindSetting<Language>(null, default(Language));
        BindSetting<MSAAMode>(null, default(MSAAMode));
        BindSetting<ReticleMode>(null, default(ReticleMode));
        BindSetting<VrTunnelMotion>(null, default(VrTunnelMotion));
        BindSetting<VrTunnelStrength>(null, default(VrTunnelStrength));
        BindSetting<List<Font>>(null, new List<Font>());
        BindSetting<Dictionary<ProjectileSpeed, float>>(null, new Dictionary<ProjectileSpeed, float>());

        //=============================SERVICES================================
        injectionBinder.Bind<JsonSerializerSettings>().ToValue(new JsonSerializerSettings());
        injectionBinder.Bind<JsonSerializerSettings>().ToName(TypeNameHandling.All).ToValue(new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.All });
        injectionBinder.Bind<ITime>().To<Retime>().ToSingleton();

        injectionBinder.Bind<ISaveDataService>().To<SaveDataService>().ToSingleton();
        injectionBinder.Bind<IUnlockDataService>().To<UnlockDataServiceExt>().ToSingleton();
        injectionBinder.Bind<IStatsDataService>().To<StatsDataServiceExt>().ToSingleton();
        injectionBinder.Bind<IPlayerCtrlDataService>().To<PlayerCtrlDataServiceExt>().ToSingleton();
        injectionBinder.Bind<IGamePrefsDataService>().To<GamePrefsDataServiceSteam>().ToSingleton();
        injectionBinder.Bind<IPerfDataService>().To<PerfDataServiceExt>().ToSingleton();

        injectionBinder.Bind<ISteamHelper>().To<SteamHelper>().ToSingleton();
        injectionBinder.Bind<IAchievementMgr>().To<SteamAchievementMgr>().ToSingleton();
        injectionBinder.Bind<List<IStatsListener>>().ToValue(new List<IStatsListener>());
        injectionBinder.Bind<StatsSteamListener>().ToSingleton();
        injectionBinder.Bind<IStatsMgr>().To<StatsMgr>().ToSingleton();
        injectionBinder.Bind<IUnlockMgr>().To<UnlockMgr>().ToSingleton();

        injectionBinder.Bind<ILangMgr>().To<LangMgr>().ToSingleton();
        injectionBinder.Bind<IAudioPrefsService>().To<AudioPrefsServiceExt>().ToSingleton();
        injectionBinder.Bind<ISoundMgr>().To<SoundMgr>().ToSingleton();
        injectionBinder.Bind<IMusicMgr>().To<MusicMgr>().ToSingleton();
        injectionBinder.Bind<IVRManager>().To<VRManager>().ToSingleton();
        injectionBinder.Bind<ITrackIrMgr>().To<TrackIrMgr>().ToSingleton();
        injectionBinder.Bind<IMsgMgr>().To<MsgMgr>().ToSingleton();

        injectionBinder.Bind<ICtrlMgr>().To<CtrlMgr>().ToSingleton();
        injectionBinder.Bind<ICtrlTextMgr>().To<CtrlTextMgr>().ToSingleton();
        foreach (PlayerID pid in new PlayerID[] { PlayerID.ONE, PlayerID.TWO, PlayerID.THREE, PlayerID.FOUR })
        {
            injectionBinder.Bind<IPlayerCtrlMgr>().ToName(pid).ToValue(new PlayerCtrlMgr(pid));
            BindSetting(pid, HudWeaponsLayout.MOUSE);
        }

        injectionBinder.Bind<IGamePrefsMgr>().To<GamePrefsMgr>().ToSingleton();
        injectionBinder.Bind<IPerfMgr>().To<PerfMgr>().ToSingleton();
        injectionBinder.Bind<IWorldFactorMgr>().To<WorldFactorMgr>().ToSingleton();

        injectionBinder.Bind<IPerkMgr>().To<PerkMgr>().ToSingleton();
        injectionBinder.Bind<IBlueprintManager>().To<BlueprintManager>().ToSingleton();
        injectionBinder.Bind<ITextLogMgr>().To<TextLogMgr>().ToSingleton();
        injectionBinder.Bind<ICodexMgr>().To<CodexMgr>().ToSingleton();
        injectionBinder.Bind<ICampaignUnlockMgr>().To<CampaignUnlockMgr>().ToSingleton();

        injectionBinder.Bind<IAutoAimer>().To<AutoAimer>().ToSingleton();

#if UNITY_XBOXONE
        commandBinder.Bind<SplashFadeSignal>().To<XB1_SplashFadeCmd>();
        commandBinder.Bind<ReparentRebindingMenuSignal>().To<XB1_ReparentRebindingMenuCmd>();
#else
        commandBinder.Bind<SplashFadeSignal>().To<SplashFadeCmd>();
        commandBinder.Bind<ReparentRebindingMenuSignal>().To<ReparentRebindingMenuCmd>();
#endif
        commandBinder.Bind<TELDANEX.ComfortCalibrator.ComfortCalibratorStartSignal>().To<TELDANEX.ComfortCalibrator.ComfortCalibratorStartCmd>();
        injectionBinder.Bind<ILevelMgr>().To<TELDANEX.ComfortCalibrator.ComfortCalibratorLevelMgr>().ToName(GameMode.COMFORT).ToSingleton();

        ModeSpecificBindings();
    }

    protected override void postBindings()
    {
        base.postBindings();

        injectionBinder.Bind<ILevelMgr>().ToName(GameMode.CMP).ToValue(injectionBinder.GetInstance<ILevelMgr>());
        injectionBinder.GetInstance<List<IStatsListener>>().Add(injectionBinder.GetInstance<StatsSteamListener>());

        EagerInstantiation();
    }

    public override void Launch()
    {
        base.Launch();
        injectionBinder.GetInstance<StartSignal>().Dispatch();
    }

    virtual protected void ModeSpecificBindings()
    {

    }

    virtual protected void EagerInstantiation()
    {
        injectionBinder.GetInstance<IGamePrefsMgr>();
        injectionBinder.GetInstance<IPerfMgr>();
        injectionBinder.GetInstance<IStatsMgr>();
        injectionBinder.GetInstance<IAchievementMgr>();
        injectionBinder.GetInstance<IWorldFactorMgr>();
        injectionBinder.GetInstance<ISoundMgr>();
        injectionBinder.GetInstance<IMusicMgr>();
    }

    protected void BindSetting<T>(object name, T value)
    {
        Setting<T> setting = new Setting<T>();
        setting.val = value;
        injectionBinder.Bind<ISetting<T>>().ToName(name).ToValue(setting);
        injectionBinder.Bind<ISettingWriter<T>>().ToName(name).ToValue(setting);
    }

    protected void BindPlayerSettingDictionary<T>(object name = null)
    {
        Dictionary<PlayerID, T> perPlayer = new Dictionary<PlayerID, T>(new PlayerIDComparer());
        // a setting has a value for each player; a dictionary of players' mediators starts empty
        if (typeof(T).IsValueType)
        {
            foreach (PlayerID pid in System.Enum.GetValues(typeof(PlayerID)))
            {
                perPlayer.Add(pid, default(T));
            }
        }
        BindSetting<Dictionary<PlayerID, T>>(name, perPlayer);
    }

    protected void BindJsonModelConverter<T>()
    {
        injectionBinder.Bind<JsonModelConverter<T>>().To<JsonModelConverter<T>>().ToSingleton();
    }
}
