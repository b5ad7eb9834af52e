/*
 * Publishes inspector-set values to the rest of the app by writing each one into an injected
 * setting writer, keyed by the name in its Inject attribute or by type when no name is given. The
 * first AppView to run Start keeps itself across scene loads and does all the publishing; any
 * later one destroys its GameObject instead. After that branch, both kinds of instance queue the
 * projectile and damage-popper pools and reset the quitting flag. OnApplicationQuit later sets
 * that flag to true.
 */
using System.Collections.Generic;
using strange.extensions.mediation.impl;
using UnityEngine;
using strange.extensions.context.impl;

public class AppView : View{
    /// <summary>
    /// Serializable so the inspector can edit a list of biome and colour pairs, which Start turns
    /// into a dictionary.
    /// </summary>
    [System.Serializable]
    private struct BiomeColor{
        public Biome biome;
        public Color color;
    }

    /// <summary>
    /// First AppView whose Start ran; static, so every later AppView sees it and takes the destroy
    /// branch. Nothing shown ever sets it back to null.
    /// </summary>
    private static AppView _instance;

    public bool devGui;
    
    /// <summary>
    /// Copied into forceVR at Start and ORed into the initial vrPresent value.
    /// </summary>
    public bool _forceVR;
    /// <summary>
    /// Each serialized field in this block is written to the injected writer with the matching name
    /// during Start.
    /// </summary>
    [Header("Layers")]
    [SerializeField]
    public ProjectileLayers _projectileLayers;
    public LayerMask _mapVisLayers;
    public LayerMask _enemyVisLayers;
    public LayerMask _environmentLayers;
    public LayerMask _markerEnvLayers;
    public LayerMask _enemyAvoidLayers;
    public LayerMask _mapCheckLayers;
    public string _playerLayerName;
    public LayerMask _autoaimLayers;
    public string _shuntLayerName;
    public LayerMask _volumetricLayers;

    public string _shieldTag;
    public string _prjTag;

    /// <summary>
    /// Start writes false here and OnApplicationQuit writes true.
    /// </summary>
    [ReadOnly, Inject(GApp.bQUITTING)]
    public ISettingWriter<bool> isQuitting { get; set; }
    
    /// <summary>
    /// Receives the transform of the nearest ContextView at or above this object.
    /// </summary>
    [ReadOnly, Inject(GApp.tCONTEXT_PARENT)]
    public ISettingWriter<Transform> contextParent { get; set; }

    /// <summary>
    /// Starts as vrManager.vrActive OR forceVR, then follows each onVrActivate event.
    /// </summary>
    [ReadOnly, Inject(GApp.bVR_PRESENT)]
    public ISettingWriter<bool> vrPresent { get; set; }
    [ReadOnly, Inject(GApp.bFORCE_VR)]
    public ISettingWriter<bool> forceVR { get; set; }

    [ReadOnly, Inject(SWorld.PROJECTILE_LAYERS)]
    public ISettingWriter<ProjectileLayers> projectileLayers { get; set; }
    [ReadOnly, Inject(SWorld.lMAP_VIS_LAYERS)]
    public ISettingWriter<LayerMask> mapVisLayers { get; set; }
    [ReadOnly, Inject(SWorld.lENEMY_VIS_LAYERS)]
    public ISettingWriter<LayerMask> enemyVisLayers { get; set; }
    [ReadOnly, Inject(SWorld.lENV_LAYERS)]
    public ISettingWriter<LayerMask> environmentLayers { get; set; }
    [ReadOnly, Inject(SWorld.lMARKER_ENV_LAYERS)]
    public ISettingWriter<LayerMask> markerEnvLayers { get; set; }
    [ReadOnly, Inject(SWorld.lENEMY_AVOID_LAYERS)]
    public ISettingWriter<LayerMask> enemyAvoidLayers { get; set; }
    [ReadOnly, Inject(SWorld.lMAP_CHECK_LAYERS)]
    public ISettingWriter<LayerMask> mapCheckLayers { get; set; }
    [ReadOnly, Inject(SWorld.sPLAYER_LAYER)]
    public ISettingWriter<string> playerLayerName { get; set; }
    [ReadOnly, Inject(SWorld.lAUTOAIM_LAYERS)]
    public ISettingWriter<LayerMask> autoaimLayers { get; set; }
    [ReadOnly, Inject(SWorld.sSHUNT_LAYER)]
    public ISettingWriter<string> shuntLayerName { get; set; }
    [ReadOnly, Inject(SWorld.lVOLUMETRIC_LAYERS)]
    public ISettingWriter<LayerMask> volumetricLayers { get; set; }
    [ReadOnly, Inject(SWorld.sSHIELD_TAG)]
    public ISettingWriter<string> shieldTag { get; set; }
    [ReadOnly, Inject(SWorld.sPRJ_TAG)]
    public ISettingWriter<string> prjTag { get; set; }

    [Header("Bits")]
    public List<Font> uppercaseFonts;
    /// <summary>
    /// No key is given, so this writer is bound by its type alone.
    /// </summary>
    [ReadOnly, Inject]
    public ISettingWriter<List<Font>> _uppercaseFonts { get; set; }

    public bool _dualSticks;

    [ReadOnly, Inject(SInput.fSMOOTH_TIME)]
    public ISettingWriter<Dictionary<PlayerID, float>> inputSmoothTime { get; set; }

    /// <summary>
    /// Default of 5, published to targetAngle in Start.
    /// </summary>
    public float _targetAngle = 5;
    [ReadOnly, Inject(SInput.fTARGET_ANGLE)]
    public ISettingWriter<float> targetAngle { get; set; }

    public float aiRate;
    [ReadOnly, Inject(SPerf.fAI_RATE)]
    public ISettingWriter<float> _aiRate { get; set; }

    [Header("Pooling")]
    [SerializeField]
    private ProjectilePoolSpec[] _prjsToPool;
    
    [Header("Projectiles")]
    public float psPSlow = 25;
    public float psPMed = 100;
    public float psPFast = 300;
    public float psSSlow = 20;
    public float psSMed = 50;
    public float psSFast = 100;
    /// <summary>
    /// Start writes keys into val instead of replacing it, so val must already hold a dictionary
    /// before Start runs. The indexer adds a missing key or overwrites an existing one.
    /// </summary>
    [ReadOnly, Inject]
    public ISettingWriter<Dictionary<ProjectileSpeed, float>> _prjSpeeds { get; set; }

    [Header("Status FX (not used)")]
    public float pStatElementalDmgScaleMax = 2f;
    public float pStatElementalDmgScaleMin = 0.5f;
    public float eStatElementalDmgScaleMax = 2f;
    public float eStatElementalDmgScaleMin = 0.5f;
    public float statFxDmgFactorMax = 0.9f;
    public float statFxDmgFactorMin = 0.1f;
    public float statFxPowerMax = 1f;
    public float statFxPowerMin = 5f;
    public float pStatFxUnderdmgThrsh = 0.05f;
    public float pStatFxOverdmgThrsh = 0.33f;
    public float pStatFxUnderdmgScale = 0.5f;
    public float pStatFxOverdmgScale = 2f;
    public float pStatFxProbMax = 0.33f;
    public float eStatFxUnderdmgThrsh = 0.05f;
    public float eStatFxOverdmgThrsh = 0.33f;
    public float eStatFxUnderdmgScale = 0.5f;
    public float eStatFxOverdmgScale = 2f;
    public float eStatFxProbMax = 0.33f;
    [ReadOnly, Inject(SDifficulty.fP_ELEMENTAL_DMG_SCALE_MAX)]
    public ISettingWriter<float> _pStatElementalDmgScaleMax { get; set; }
    [ReadOnly, Inject(SDifficulty.fP_ELEMENTAL_DMG_SCALE_MIN)]
    public ISettingWriter<float> _pStatElementalDmgScaleMin { get; set; }
    [ReadOnly, Inject(SDifficulty.fE_ELEMENTAL_DMG_SCALE_MAX)]
    public ISettingWriter<float> _eStatElementalDmgScaleMax { get; set; }
    [ReadOnly, Inject(SDifficulty.fE_ELEMENTAL_DMG_SCALE_MIN)]
    public ISettingWriter<float> _eStatElementalDmgScaleMin { get; set; }

    [ReadOnly, Inject(SDifficulty.fSTATFX_DMG_FACTOR_MAX)]
    public ISettingWriter<float> _statFxDmgFactorMax { get; set; }
    [ReadOnly, Inject(SDifficulty.fSTATFX_DMG_FACTOR_MIN)]
    public ISettingWriter<float> _statFxDmgFactorMin { get; set; }
    [ReadOnly, Inject(SDifficulty.fSTATFX_POWER_MAX)]
    public ISettingWriter<float> _statFxPowerMax { get; set; }
    [ReadOnly, Inject(SDifficulty.fSTATFX_POWER_MIN)]
    public ISettingWriter<float> _statFxPowerMin { get; set; }
    
    [ReadOnly, Inject(SDifficulty.fP_STATFX_UNDERDMG_THRSH)]
    public ISettingWriter<float> _pStatFxUnderdmgThrsh { get; set; }
    [ReadOnly, Inject(SDifficulty.fP_STATFX_OVERDMG_THRSH)]
    public ISettingWriter<float> _pStatFxOverdmgThrsh { get; set; }
    [ReadOnly, Inject(SDifficulty.fP_STATFX_UNDERDMG_SCALE)]
    public ISettingWriter<float> _pStatFxUnderdmgScale { get; set; }
    [ReadOnly, Inject(SDifficulty.fP_STATFX_OVERDMG_SCALE)]
    public ISettingWriter<float> _pStatFxOverdmgScale { get; set; }
    [ReadOnly, Inject(SDifficulty.fP_STATFX_PROB_MAX)]
    public ISettingWriter<float> _pStatFxProbMax { get; set; }
    [ReadOnly, Inject(SDifficulty.fE_STATFX_UNDERDMG_THRSH)]
    public ISettingWriter<float> _eStatFxUnderdmgThrsh { get; set; }
    [ReadOnly, Inject(SDifficulty.fE_STATFX_OVERDMG_THRSH)]
    public ISettingWriter<float> _eStatFxOverdmgThrsh { get; set; }
    [ReadOnly, Inject(SDifficulty.fE_STATFX_UNDERDMG_SCALE)]
    public ISettingWriter<float> _eStatFxUnderdmgScale { get; set; }
    [ReadOnly, Inject(SDifficulty.fE_STATFX_OVERDMG_SCALE)]
    public ISettingWriter<float> _eStatFxOverdmgScale { get; set; }
    [ReadOnly, Inject(SDifficulty.fE_STATFX_PROB_MAX)]
    public ISettingWriter<float> _eStatFxProbMax { get; set; }

    /// <summary>
    /// Count passed to DamagePopper.FillPoolAsync at the end of Start.
    /// </summary>
    [SerializeField]
    private int _dmgPoppersToPool = 100; 

    [Header("Pickups")]
    // time until item pickups despawn
    public float ammoDecay = 20;
    [ReadOnly, Inject(SWorld.fAMMO_DECAY)]
    public ISettingWriter<float> _ammoDecay { get; set; }
    
    public float naniteDecay = 10;
    [ReadOnly, Inject(SWorld.fNANITE_DECAY)]
    public ISettingWriter<float> _naniteDecay { get; set; }
    
    /// <summary>
    /// Each pickup setting below is published under a key from AmmoType, ModuleType, SPickups or
    /// DropPool.DropType. Several enums share this one writer type, so the key alone tells the
    /// settings apart.
    /// </summary>
    public PickupTypeSettings pickupBulletsSettings;
    [ReadOnly, Inject(AmmoType.BULLET)]
    public ISettingWriter<PickupTypeSettings> _pickupBulletsSettings { get; set; }
    public PickupTypeSettings pickupEnergySettings;
    [ReadOnly, Inject(AmmoType.ENERGY)]
    public ISettingWriter<PickupTypeSettings> _pickupEnergySettings { get; set; }
    public PickupTypeSettings pickupEngineSettings;
    [ReadOnly, Inject(ModuleType.ENGINE)]
    public ISettingWriter<PickupTypeSettings> _pickupEngineSettings { get; set; }
    public PickupTypeSettings pickupHealthSettings;
    [ReadOnly, Inject(SPickups.HEALTH_SETTINGS)]
    public ISettingWriter<PickupTypeSettings> _pickupHealthSettings { get; set; }
    public PickupTypeSettings pickupHullSettings;
    [ReadOnly, Inject(ModuleType.HULL)]
    public ISettingWriter<PickupTypeSettings> _pickupHullSettings { get; set; }
    public PickupTypeSettings pickupItemSettings;
    [ReadOnly, Inject(ModuleType.ITEM)]
    public ISettingWriter<PickupTypeSettings> _pickupItemSettings { get; set; }
    public PickupTypeSettings pickupAdvancedSettings;
    [ReadOnly, Inject(AmmoType.ADVANCED)]
    public ISettingWriter<PickupTypeSettings> _pickupAdvancedSettings { get; set; }
    public PickupTypeSettings pickupMissileSettings;
    [ReadOnly, Inject(AmmoType.MISSILE)]
    public ISettingWriter<PickupTypeSettings> _pickupMissileSettings { get; set; }
    public PickupTypeSettings pickupDartSettings;
    [ReadOnly, Inject(AmmoType.DART)]
    public ISettingWriter<PickupTypeSettings> _pickupDartSettings { get; set; }
    public PickupTypeSettings pickupNanitesSettings;
    [ReadOnly, Inject(AmmoType.NANITES)]
    public ISettingWriter<PickupTypeSettings> _pickupNanitesSettings { get; set; }
    public PickupTypeSettings pickupPlasmaSettings;
    [ReadOnly, Inject(AmmoType.PLASMA)]
    public ISettingWriter<PickupTypeSettings> _pickupPlasmaSettings { get; set; }
    public PickupTypeSettings pickupWepPSettings;
    [ReadOnly, Inject(ModuleType.PRIMARY)]
    public ISettingWriter<PickupTypeSettings> _pickupWepPSettings { get; set; }
    public PickupTypeSettings pickupWepSSettings;
    [ReadOnly, Inject(ModuleType.SECONDARY)]
    public ISettingWriter<PickupTypeSettings> _pickupWepSSettings { get; set; }
    public PickupTypeSettings pickupHPShardSettings;
    [ReadOnly, Inject(DropPool.DropType.HP)]
    public ISettingWriter<PickupTypeSettings> _pickupHPShardSettings { get; set; }

    [Header("Biome Fog")]
    [SerializeField]
    private List<BiomeColor> biomeColors;
    [ReadOnly, Inject]
    public ISettingWriter<Dictionary<Biome, Color>> _biomeColors { get; set; }

    /// <summary>
    /// Supplies vrActive for the initial vrPresent value and the onVrActivate event that updates it
    /// later.
    /// </summary>
    [ReadOnly, Inject]
    public IVRManager vrManager { get; set; }
    
    /// <summary>
    /// Runs the singleton check, publishes every setting in a fixed order and then starts pooling.
    /// </summary>
    protected override void Start() {
        if (_instance == null) {
            _instance = this;
            // Runs only for the instance being kept; a duplicate skips it.
            base.Start();
            // The kept instance survives scene loads. Together with _instance, this means a scene
            // that holds another AppView does not replace it.
            DontDestroyOnLoad(gameObject);
            
            // This must come before the next line, which reads forceVR.val. For example, if
            // vrActive is false and _forceVR is true, vrPresent becomes true.
            forceVR.val = _forceVR;

            vrPresent.val = vrManager.vrActive || forceVR.val;
            // The listener writes stereo alone, so a later activation event with false clears
            // vrPresent even when VR is forced.
            vrManager.onVrActivate.AddListener(stereo =>{ vrPresent.val = stereo; });

            ContextView contextView = GetComponentInParent<ContextView>();
            Transform parent = contextView != null ? contextView.transform : null;
            // This throws before any of the settings below are written, while _instance already
            // points at this object. A misplaced AppView therefore leaves them unpublished.
            if (parent == null) throw new MissingReferenceException("AppView must be parented to ContextView!");
            contextParent.val = parent;

            isQuitting.val = false;
            projectileLayers.val = _projectileLayers;
            mapVisLayers.val = _mapVisLayers;
            mapCheckLayers.val = _mapCheckLayers;
            enemyVisLayers.val = _enemyVisLayers;
            enemyAvoidLayers.val = _enemyAvoidLayers;
            environmentLayers.val = _environmentLayers;
            markerEnvLayers.val = _markerEnvLayers;
            playerLayerName.val = _playerLayerName;
            autoaimLayers.val = _autoaimLayers;
            shuntLayerName.val = _shuntLayerName;
            volumetricLayers.val = _volumetricLayers;
            shieldTag.val = _shieldTag;
            prjTag.val = _prjTag;

            // The list object itself is handed to the writer.
            _uppercaseFonts.val = uppercaseFonts;

            targetAngle.val = _targetAngle;
            _aiRate.val = aiRate;

            _prjSpeeds.val[ProjectileSpeed.P_SLOW] = psPSlow;
            _prjSpeeds.val[ProjectileSpeed.P_MED] = psPMed;
            _prjSpeeds.val[ProjectileSpeed.P_FAST] = psPFast;
            _prjSpeeds.val[ProjectileSpeed.S_SLOW] = psSSlow;
            _prjSpeeds.val[ProjectileSpeed.S_MED] = psSMed;
            _prjSpeeds.val[ProjectileSpeed.S_FAST] = psSFast;

            _pStatElementalDmgScaleMax.val = pStatElementalDmgScaleMax;
            _pStatElementalDmgScaleMin.val = pStatElementalDmgScaleMin;
            _eStatElementalDmgScaleMax.val = eStatElementalDmgScaleMax;
            _eStatElementalDmgScaleMin.val = eStatElementalDmgScaleMin;

            _statFxDmgFactorMax.val = statFxDmgFactorMax;
            _statFxDmgFactorMin.val = statFxDmgFactorMin;
            _statFxPowerMax.val = statFxPowerMax;
            _statFxPowerMin.val = statFxPowerMin;

            _pStatFxOverdmgThrsh.val = pStatFxOverdmgThrsh;
            _pStatFxOverdmgScale.val = pStatFxOverdmgScale;
            _pStatFxUnderdmgThrsh.val = pStatFxUnderdmgThrsh;
            _pStatFxUnderdmgScale.val = pStatFxUnderdmgScale;
            _pStatFxProbMax.val = pStatFxProbMax;

            _eStatFxOverdmgThrsh.val = eStatFxOverdmgThrsh;
            _eStatFxOverdmgScale.val = eStatFxOverdmgScale;
            _eStatFxUnderdmgThrsh.val = eStatFxUnderdmgThrsh;
            _eStatFxUnderdmgScale.val = eStatFxUnderdmgScale;
            _eStatFxProbMax.val = eStatFxProbMax;

            _naniteDecay.val = naniteDecay;
            _ammoDecay.val = ammoDecay;

            _pickupBulletsSettings.val = pickupBulletsSettings;
            _pickupEnergySettings.val = pickupEnergySettings;
            _pickupEngineSettings.val = pickupEngineSettings;
            _pickupHealthSettings.val = pickupHealthSettings;
            _pickupHullSettings.val = pickupHullSettings;
            _pickupItemSettings.val = pickupItemSettings;
            _pickupAdvancedSettings.val = pickupAdvancedSettings;
            _pickupMissileSettings.val = pickupMissileSettings;
            _pickupDartSettings.val = pickupDartSettings;
            _pickupNanitesSettings.val = pickupNanitesSettings;
            _pickupPlasmaSettings.val = pickupPlasmaSettings;
            _pickupWepPSettings.val = pickupWepPSettings;
            _pickupWepSSettings.val = pickupWepSSettings;
            _pickupHPShardSettings.val = pickupHPShardSettings;


            // A new dictionary is built each time and then handed over whole, unlike the speed
            // dictionary, which is filled in place.
            Dictionary<Biome, Color> bc = new Dictionary<Biome, Color>();
            foreach (BiomeColor c in biomeColors) {
                bc.Add(c.biome, c.color);
            }
            _biomeColors.val = bc;

        } else {
            // Unity only destroys the object at the end of the frame, so this instance still runs
            // the pooling calls below.
            Destroy(gameObject);
        }

        // Runs for a duplicate as well as the kept instance, so each AppView that reaches Start
        // queues these pools.
        for (int i = 0; i < _prjsToPool.Length; i++) {
            Projectile_View.FillPoolAsync(_prjsToPool[i].prefab, _prjsToPool[i].max);
        }

        // Queues _dmgPoppersToPool poppers, which is 100 unless changed in the inspector.
        DamagePopper.FillPoolAsync(_dmgPoppersToPool);


        // This second write also runs for a duplicate instance that is being destroyed.
        isQuitting.val = false;
    }

    /// <summary>
    /// Inspector entry pairing a projectile prefab with how many of it to pool. max is unsigned, so
    /// it cannot be negative.
    /// </summary>
    [System.Serializable]
    public struct ProjectilePoolSpec{
        public Projectile_View prefab;
        public uint max;
    }

    private void OnApplicationQuit() {
        // The null check covers a quit that happens before injection has filled isQuitting.
        if (isQuitting != null) isQuitting.val = true;
    }
}
