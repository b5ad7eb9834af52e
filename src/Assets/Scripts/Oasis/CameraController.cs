/*
 * Drives the player's camera effects each frame: screen shake, damage glitches and screen jam,
 * biome colour grades and fog, boost field of view, and cockpit slew from rotation input. Cameras
 * add themselves through RegisterCamera, and SetupChassis hooks the controller to the player's
 * health and inventory events, whose equip handlers then subscribe to each weapon, hull and
 * engine. Those events put timed shakes into a list and persistent ones into a per-channel table.
 * Update does nothing until SetupChassis has run; after that it sums both shake sources, clamps
 * and scales the result, and moves the camera mount, then steps glitch timers, grade fades, fog
 * colour and the shake sound.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using strange.extensions.context.api;
using strange.extensions.mediation.impl;

public class CameraController : View, ICameraController {
    /// <summary>
    /// Prefix for the Resources paths of the biome grade assets.
    /// </summary>
    private const string MOOD_RESOURCE_DIR = "Grades/";

    private const string MOOD_ORIG_SUFFIX = "";

    /// <summary>
    /// Fades one Mood in or out on every registered MoodMachine, keeping one mood instance per
    /// machine and driving all their intensities from a single timer t that runs between 0 and
    /// tmax.
    /// </summary>
    private class GradeMediator {
        /// <summary>
        /// Init runs before tmax and i are set, while _current is still 0, so each machine receives
        /// the mood at zero intensity and Update raises it from there; dir starts at 1, a fade in.
        /// </summary>
        public GradeMediator(Mood mood, List<MoodMachine> machines, float time, float intensity) {
            this.mood = mood;
            _easeIn = Interpolate.Ease(EaseType.EaseOutExpo);
            _easeOut = Interpolate.Ease(EaseType.EaseInExpo);
            this.dir = 1;
            foreach (MoodMachine m in machines) {
                Init(m);
            }
            this.tmax = time;
            this.i = intensity;
        }

        /// <summary>
        /// Keyed by the instance each machine returned from AddMood, so Update can set that
        /// instance's intensity and later hand it back to the same machine to remove.
        /// </summary>
        private Dictionary<MoodMachine.MoodInstance, MoodMachine> mis =
            new Dictionary<MoodMachine.MoodInstance, MoodMachine>();
        public Mood mood { get; private set; }
        /// <summary>
        /// Peak intensity, reached when t equals tmax.
        /// </summary>
        private float i;
        private float t;
        private float tmax;
        /// <summary>
        /// Direction of the timer: 1 while fading in, -1 while fading out, 0 at rest.
        /// </summary>
        private int dir = 1;

        private float _current;

        private Interpolate.EaseFunction _easeIn;
        private Interpolate.EaseFunction _easeOut;
        private Interpolate.EaseFunction ease { get { return dir > 0 ? _easeIn : _easeOut; } }

        /// <summary>
        /// Starts a fade out without jumping: t is placed where the current intensity sits on the
        /// new duration. At intensity 0.5 with i of 1 and time 2, t becomes 1, so the fade lasts
        /// about one second. Only the first non-null instance is read, because Update gives all
        /// instances the same intensity.
        /// </summary>
        public void FadeOut(float time) {
            dir = -1;
            tmax = time;
            foreach (KeyValuePair<MoodMachine.MoodInstance, MoodMachine> kv in mis) {
                    if (kv.Key != null) {
                    // start at the current value
                    t = tmax * (kv.Key.intensity / i);
                    break;
                }
            }
        }

        /// <summary>
        /// Also used by RegisterCamera to add an already running grade to a camera registered
        /// later; the new instance starts at the current intensity.
        /// </summary>
        public void Init(MoodMachine m) {
            mis.Add(m.AddMood(mood, _current), m);
        }

        /// <summary>
        /// Advances the fade by dT and writes the eased intensity to every instance. Returns false
        /// once a fade out reaches t of 0, after removing its moods, so the caller drops the
        /// mediator; returns true while fading in, holding at full, or still fading out.
        /// </summary>
        public bool Update(float dT) {
            if (dir != 0) {
                t += (float)dir * dT;

                // Eased value for t out of tmax, scaled to the range 0 to i.
                _current = ease(0, i, t, tmax);

                // If any machine or instance is gone, t is forced to -1 so the check below treats
                // the whole grade as finished and removes it from the machines still present.
                foreach (KeyValuePair<MoodMachine.MoodInstance, MoodMachine> kv in mis) {
                    if(kv.Key != null && kv.Value != null)
                        kv.Key.intensity = _current;
                    else //one has been destroyed
                        t = -1;
                }

                // At tmax the mediator holds at full intensity with dir 0 and stays in the list
                // until FadeOut is called on it.
                if (t > tmax) {
                    dir = 0;
                    t = tmax;
                }
                else if(t <= 0) {
                    dir = 0;
                    t = 0;
                    foreach (KeyValuePair<MoodMachine.MoodInstance, MoodMachine> kv in mis) {
                        if (kv.Key != null && kv.Value != null)
                            kv.Value.RemoveMood(kv.Key);
                    }
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Supplies deltaTime for every timer in this class.
    /// </summary>
    [Inject]
    public ITime time { get; set; }

    [Inject(SGame.eSCREEN_SHAKE)]
    public ISetting<ScreenShakeSetting> screenShakeSetting { get; set; }

    /// <summary>
    /// Reuses the ScreenShakeSetting levels to scale cockpit slew in OnRotate.
    /// </summary>
    [Inject(SGame.eVR_CAM_ROLL)]
    public ISetting<ScreenShakeSetting> vrCamRollSetting { get; set; }

    /// <summary>
    /// Cameras added through RegisterCamera; duplicates are never stored.
    /// </summary>
    private List<Camera> cameras = new List<Camera>();
    private List<WorldCam> worldCams = new List<WorldCam>();

    /*
     * Grade control
    */
    private static Dictionary<Biome, String> _biomeMoodPaths = new Dictionary<Biome, String> {
        {Biome.INDUSTRIAL, MOOD_RESOURCE_DIR + "IndGrade"},
        {Biome.LAVA, MOOD_RESOURCE_DIR + "LavaGrade"},
        {Biome.CRYSTAL, MOOD_RESOURCE_DIR + "CrystalGrade"},
        {Biome.RESEARCH, MOOD_RESOURCE_DIR + "ResearchGrade"}
    };
    /// <summary>
    /// Static, so loaded once on first use and shared by every instance; a path with no asset loads
    /// null, and SetBiome then ignores that biome.
    /// </summary>
    private static Dictionary<Biome, Mood> _biomeMoods = null;
    private static Dictionary<Biome, Mood> biomeMoods {
        get {
            if(_biomeMoods == null) {
                _biomeMoods = new Dictionary<Biome, Mood>(new BiomeComparer());
                foreach(var kv in _biomeMoodPaths) {
                    _biomeMoods.Add(kv.Key, Resources.Load<Mood>(kv.Value));
                }
            }
            return _biomeMoods;
        }
    }

    [Inject]
    public ISetting<Dictionary<Biome, Color>> biomeColors { get; set; }

    [Inject(GApp.bMENU)]
    public ISetting<Dictionary<PlayerID, bool>> inMenu { get; set; }
    /// <summary>
    /// Only player one's menu state is read.
    /// </summary>
    private bool _inMenu { get { return inMenu.val[PlayerID.ONE]; } }
    /// <summary>
    /// Menu state from the previous Update, used to find the frame on which the menu opens.
    /// </summary>
    private bool _wasInMenu = false;

    /// <summary>
    /// Per-channel velocity that Vector3.SmoothDamp carries between frames while fading the fog
    /// colour.
    /// </summary>
    private Vector3 _fogColRate;
    private Color _fogColCurrent;
    private Color _fogColTarget;
    /// <summary>
    /// Setting a target restarts the slew; Update clears the flag once the colour arrives.
    /// </summary>
    private Color fogColTarget {set { _fogColTarget = value; _fogColSlewing = true; } }
    private bool _fogColSlewing = false;

    [SerializeField, Tooltip("X: hit dmg/maxHealth. Y: glitch time")]
    private AnimationCurve _glitchTimeVsDmgFrac;
    /// <summary>
    /// Seconds of glitch left; counts down in Update.
    /// </summary>
    private float _glitchTime = 0;
    private bool _glitching = false;
    private CameraFilterPack_FX_Glitch1[] _glitches;
    /// <summary>
    /// Found once, inactive children included, then cached.
    /// </summary>
    protected CameraFilterPack_FX_Glitch1[] glitches {
        get {
            if(_glitches == null) {
                _glitches = GetComponentsInChildren<CameraFilterPack_FX_Glitch1>(true);
            }
            return _glitches;
        }
    }
    /// <summary>
    /// Set by SetupChassis; until then Update returns without doing anything.
    /// </summary>
    private bool _hasPlayer = false;

    [SerializeField, Tooltip("X: hit dmg/maxHealth. Y: screen jam intensity to add")]
    private AnimationCurve _jamBlendVsDmgFrac;
    [SerializeField, Tooltip("X: current health/maxHealth. Y: screen jam intensity offset")]
    private AnimationCurve _jamOffsetVsHealthFrac;
    private ScreenJam[] _screenJams;
    protected ScreenJam[] screenJams {
        get {
            if(_screenJams == null) {
                _screenJams = GetComponentsInChildren<ScreenJam>(true);
            }
            return _screenJams;
        }
    }

    /*
     * Shake control
     */

    public class ShakeTypeComparer : IEqualityComparer<ShakeType> {
        /// <summary>
        /// Compares ShakeType by value and hashes it by its integer value.
        /// </summary>
        public ShakeTypeComparer() { }

        public bool Equals(ShakeType x, ShakeType y) {
            return x == y;
        }

        public int GetHashCode(ShakeType obj) {
            return (int)obj;
        }
    }
    private Dictionary<ShakeType, ShakeData> _shakeStateAmps;
    /// <summary>
    /// Persistent shake per channel, built on first access with zero amplitude and a duration of
    /// -1; AddPersistentShake raises or lowers a channel's amplitude and Update samples every
    /// channel each frame.
    /// </summary>
    private Dictionary<ShakeType, ShakeData> shakeStateAmps {
        get {
            if(_shakeStateAmps == null) {
                _shakeStateAmps = new Dictionary<ShakeType, ShakeData>(new ShakeTypeComparer());
                _shakeStateAmps.Add(ShakeType.FIRE, new ShakeData(0, -1, 0, true, EaseType.Linear, ShakeType.FIRE, shakeAmpFactorFire));
                _shakeStateAmps.Add(ShakeType.CHARGE, new ShakeData(0, -1, shakeFrqCharge, false, EaseType.Linear, ShakeType.CHARGE, shakeAmpFactorCharge));
                _shakeStateAmps.Add(ShakeType.DAMAGE, new ShakeData(0, -1, shakeFrqDmg, false, EaseType.Linear, ShakeType.DAMAGE, shakeAmpFactorDmg));
                _shakeStateAmps.Add(ShakeType.EXPLODE, new ShakeData(0, -1, shakeFrqExplosion, false, EaseType.Linear, ShakeType.EXPLODE, shakeAmpFactorExplosion));
                _shakeStateAmps.Add(ShakeType.BOOST, new ShakeData(0, -1, shakeFrqBoost, false, EaseType.Linear, ShakeType.BOOST, shakeAmpFactorBoost));
                _shakeStateAmps.Add(ShakeType.WORLD, new ShakeData(0, -1, shakeFrqWorld, false, EaseType.Linear, ShakeType.WORLD, shakeAmpFactorWorld));
            }
            return _shakeStateAmps;
        }
    }

    [SerializeField]
    private EaseType shakeEaseFire;
    [SerializeField]
    private EaseType shakeEaseDmg;
    [SerializeField]
    private EaseType shakeEaseExplosion;

    /// <summary>
    /// Multiplier on all shake and on new glitch times; 1 normally, brought down to 0 by FadeShake.
    /// </summary>
    private float _fadeFactor = 1f;

    [Header("Global shake settings")]
    [SerializeField]
    private float fadeTimeOnDeath = 2f;

    [SerializeField]
    private float shakeAmpScale2D = 2;
    [SerializeField]
    private float shakeAmpScale3D = 0.1f;

    [SerializeField]
    private float shakeAmpClamp2D = 2;
    [SerializeField]
    private float shakeAmpClamp3D = 0.2f;

    /// <summary>
    /// Multiplier applied after clamping. With NORMAL in 2D it is 2, HIGH gives 3, LOW 1, and OFF
    /// 0, which removes all shake.
    /// </summary>
    private float shakeScale {
        get {
            switch(screenShakeSetting.val) {
                case ScreenShakeSetting.HIGH:
                    return (_vrPresent ? shakeAmpScale3D : shakeAmpScale2D) * 1.5f;
                case ScreenShakeSetting.NORMAL:
                    return  _vrPresent ? shakeAmpScale3D : shakeAmpScale2D;
                case ScreenShakeSetting.LOW:
                    return (_vrPresent ? shakeAmpScale3D : shakeAmpScale2D) * 0.5f;
                case ScreenShakeSetting.OFF:
                    return 0;
            }
            return _vrPresent ? shakeAmpScale3D : shakeAmpScale2D;
        }
    }

    /// <summary>
    /// Per-axis limit applied before scaling; it also sets the shake sound thresholds in Update.
    /// With NORMAL in VR it is 0.2.
    /// </summary>
    private float shakeClamp {
        get {
            switch(screenShakeSetting.val) {
                case ScreenShakeSetting.HIGH:
                    return (_vrPresent ? shakeAmpClamp3D : shakeAmpClamp2D) * 1.5f;
                case ScreenShakeSetting.NORMAL:
                    return _vrPresent ? shakeAmpClamp3D : shakeAmpClamp2D;
                case ScreenShakeSetting.LOW:
                    return (_vrPresent ? shakeAmpClamp3D : shakeAmpClamp2D) * 0.5f;
                case ScreenShakeSetting.OFF:
                    return 0;
            }
            return _vrPresent ? shakeAmpScale3D : shakeAmpScale2D;
        }
    }

    /*
     * Cockpit slew
    */
    [Header("Cockpit Slew")]
    [SerializeField]
    private Transform shipParent;
    [SerializeField]
    private Transform root; //rienvent parent
    [SerializeField]
    private float _shipRollMax;
    [SerializeField]
    private float _shipPYMax;
    [SerializeField]
    private float _shipRollSmooth;
    [SerializeField]
    private float _shipPYSmooth;
    /// <summary>
    /// Velocity state that SmoothDampAngle keeps between OnRotate calls.
    /// </summary>
    private float _shipRollSlew = 0;
    private float _shipPitchSlew = 0;
    private float _shipYawSlew = 0;

    [Header("Shake Sound")]
    [SerializeField, FMODUnity.EventRef]
    private string _shakeSound;
    /// <summary>
    /// Created on first use from _shakeSound through _evtStore, which PreDestroy cleans up.
    /// </summary>
    private FMOD.Studio.EventInstance shakeSoundInstance {
        get {
            if(_shakeSoundInstance == null) {
                _shakeSoundInstance = _evtStore.CreateInstance(_shakeSound);
            }
            return _shakeSoundInstance;
        }
    }
    private FMOD.Studio.EventInstance _shakeSoundInstance;
    private EventInstanceStorage _evtStore = new EventInstanceStorage();

    /// <summary>
    /// Fractions of shakeClamp: the sound starts when the summed audible amplitude rises to the
    /// first and stops only once it falls below the second, so it does not flicker around one
    /// level.
    /// </summary>
    [SerializeField]
    private float audibleShakeRiseThreshold = 0.75f;
    [SerializeField]
    private float audibleShakeFallThreshold = 0.25f;

    [SerializeField]
    private ShakeType[] _audibleChannels;
    /// <summary>
    /// Bitwise OR of the integer values of _audibleChannels, built in Awake.
    /// </summary>
    private int _audibleChannelMask;
    private float _lastAudibleAmp = 0;

    /// <summary>
    /// The setter caches whether VR is active and subscribes OnSwitchVR so later switches update
    /// _vrPresent; PreDestroy removes the listener.
    /// </summary>
    [Inject] public IVRManager vrMgr {
        get {
            return _vrMgr;
        }

        set {
            _vrMgr = value;
            _vrPresent = _vrMgr.vrActive;
            _vrMgr.onVrActivate.AddListener(OnSwitchVR);
        }
    }
    private IVRManager _vrMgr;

    // Having _vrPresent here is a bit hacky but I'm keeping this session separate from the
    // new IX model to avoid breaking flight mode
    private bool _vrPresent = false;

    /// <summary>
    /// Timed shakes from Shake; each is dropped in Update once finished.
    /// </summary>
    private List<ShakeData> shakeAmps = new List<ShakeData>();

    /*
     * Glow grade support
     */
    [SerializeField]
    [Header("Screen FX")]
    private float _gradeSmoothTime = 2.0f;

    /// <summary>
    /// Active grade fades in request order; the last one belongs to the most recent biome, which
    /// SetBiome checks to skip repeats.
    /// </summary>
    private List<GradeMediator> _grades = new List<GradeMediator>();

    // convenience
    public Camera camGuiMono { get { return _camGuiMono; } }
    public Camera camGuiStereo { get { return _camGuiStereo; } }
    public Vector3 fwd { get { return camGuiStereo.transform.forward; } }
    /// <summary>
    /// Caches the transform on first read.
    /// </summary>
    public Vector3 pos {
        get {
            if(_transform == null) {
                _transform = transform;
            }
            return _transform.position;
        }
    }
    /// <summary>
    /// 1 when this object and the stereo GUI camera face the same way, -1 when opposite.
    /// </summary>
    public float dot { get { return Vector3.Dot(transform.forward, camGuiStereo.transform.forward); } }

    protected List<MoodMachine> moodMachines = new List<MoodMachine>();

    [SerializeField]
    private Camera _camGuiMono;
    [SerializeField]
    private Camera _camGuiStereo;
    /// <summary>
    /// Filled in Start; OnBoost walks it to change field of view.
    /// </summary>
    private FovHandler[] _fovHandlers;

    [Header("Boost FOV")]
    [SerializeField]
    private float _boostFOVFactor = 1.1f;
    [SerializeField]
    private float _boostFOVLerpOnTime = 0.1f;
    [SerializeField]
    private float _boostFOVLerpOffTime = 0.25f;
    [SerializeField]
    private EaseType _boostFOVEaseOn;
    [SerializeField]
    private EaseType _boostFOVEaseOff = EaseType.EaseInCubic;

    private Transform _transform;

    private CameraMount mount;

    private bool _isBoosting = false;

    /// <summary>
    /// Builds the audible channel mask. For example, channels with values 1 and 4 give a mask of 5,
    /// and Update then counts only channels whose bits all lie inside it.
    /// </summary>
    protected override void Awake() {
        this.mount = GetComponentInChildren<CameraMount>();

        if(_audibleChannels != null) {
            foreach(ShakeType st in _audibleChannels) {
                int i = (int)st;
                _audibleChannelMask |= i;
            }
        }
    }

    /// <summary>
    /// Points each FovHandler back to this controller.
    /// </summary>
    protected override void Start() {
        base.Start();

        _fovHandlers = GetComponentsInChildren<FovHandler>();

        foreach(FovHandler fh in _fovHandlers) {
            fh.camCtrl = this;
        }
    }

    /// <summary>
    /// Adds the camera and any WorldCam or MoodMachine on it, ignoring ones already held. A newly
    /// seen MoodMachine gets every active grade so a camera registered mid fade matches the others.
    /// </summary>
    public void RegisterCamera(Camera c) {
        if (!cameras.Contains(c)) {
            cameras.Add(c);
        }

        WorldCam wcam = c.GetComponent<WorldCam>();
        if (wcam != null && !worldCams.Contains(wcam)) {
            worldCams.Add(wcam);
        }

        MoodMachine moodMachine = c.GetComponent<MoodMachine>();
        if (moodMachine != null && !moodMachines.Contains(moodMachine)) {
            moodMachines.Add(moodMachine);
            foreach (GradeMediator g in _grades)
                g.Init(moodMachine);
        }
    }

    /// <summary>
    /// Removes the camera and its components from the lists; an unknown camera changes nothing.
    /// </summary>
    public void UnregisterCamera(Camera c) {
        if (cameras.Contains(c)) {
            cameras.Remove(c);
        }

        WorldCam wcam = c.GetComponent<WorldCam>();
        if (wcam != null && worldCams.Contains(wcam)) {
            worldCams.Remove(wcam);
        }

        MoodMachine moodMachine = c.GetComponent<MoodMachine>();
        if (moodMachine != null && moodMachines.Contains(moodMachine)) {
            moodMachines.Remove(moodMachine);
        }
    }

    /// <summary>
    /// Enables Update and subscribes to health and module equip events; the module handlers below
    /// then subscribe to each module's own events.
    /// </summary>
    public void SetupChassis(IChassis_Model model, IInventory inv) {
        _hasPlayer = true;
        model.onUpdateHealth.AddListener(OnUpdateHealth);
        inv.onEquipPrimary.AddListener(OnEquipWeapon);
        inv.onEquipSecondary.AddListener(OnEquipWeapon);
        inv.onDequipPrimary.AddListener(OnDequipWeapon);
        inv.onDequipSecondary.AddListener(OnDequipWeapon);
        inv.onEquipHull.AddListener(OnEquipHull);
        inv.postDequipHull.AddListener(OnDequipHull);
        inv.onEquipEngine.AddListener(OnEquipEngine);
        inv.onDequipEngine.AddListener(OnDequipEngine);
    }

    //
    //  SetBiome
    //
    //  For now, we are keeping this local with a world controller-like script in the scene. This
    //  is problematic for a few reasons, foremost that it won't work in an online multiplayer situation. I
    //  am not handling different biome grades per player as I'm not sure what the ultimate solution for
    //  online will look like.
    public void SetBiome(Biome b) {
        // A biome with no loaded mood changes nothing, fog included. Otherwise every current grade
        // starts a two second fade out and a new mediator fades the biome's mood in over
        // _gradeSmoothTime at full intensity, so going A to B to A briefly runs three mediators.
        Mood mood = null;
        biomeMoods.TryGetValue(b, out mood);
        if (mood != null) {
            // Only the newest grade is compared, so re-entering the current biome is a no-op.
            if (_grades.Count > 0 && mood == _grades[_grades.Count - 1].mood)
                return;  //already fading in that grade

            for (int i = 0; i < _grades.Count; ++i)
                _grades[i].FadeOut(2f);
            _grades.Add(new GradeMediator(mood, moodMachines, _gradeSmoothTime, 1));

            //anim may override these settings, if not, these serve as defaults
            Color c;
            // The fog target changes only for biomes that have a colour entry.
            if (biomeColors.val.TryGetValue(b, out c))
                fogColTarget = c;
        }
    }

    /// <summary>
    /// Each equip handler is paired with a dequip handler that removes the same listeners, so
    /// re-equipping does not stack subscriptions.
    /// </summary>
    protected void OnEquipWeapon(IModule_Mediator mod, int slotID = -1, bool hullActivating = false) {
        IModuleWeapon_Mediator weapon = mod as IModuleWeapon_Mediator;
        weapon.onFire.AddListener(OnFire);
        weapon.onCharge.AddListener(OnCharge);
        weapon.onChargeFire.AddListener(OnChargeFire);
    }

    protected void OnDequipWeapon(IModule_Mediator mod, int slotID = -1, bool hullActivating = false) {
        IModuleWeapon_Mediator weapon = mod as IModuleWeapon_Mediator;
        weapon.onFire.RemoveListener(OnFire);
        weapon.onCharge.RemoveListener(OnCharge);
        weapon.onChargeFire.RemoveListener(OnChargeFire);
    }

    protected void OnEquipHull(IModule_Mediator mod, int slotID = -1, bool hullActivating = false) {
        IModuleHull_Mediator hull = mod as IModuleHull_Mediator;
        hull.onDamaged.AddListener(OnDamaged);
    }

    protected void OnDequipHull(IModule_Mediator mod, int slotID = -1, bool hullActivating = false) {
        IModuleHull_Mediator hull = mod as IModuleHull_Mediator;
        hull.onDamaged.RemoveListener(OnDamaged);
    }

    protected void OnEquipEngine(IModule_Mediator mod, int slotID = -1, bool hullActivating = false) {
        IModuleEngine_Mediator engine = mod as IModuleEngine_Mediator;
        engine.onBoost.AddListener(OnBoost);
        engine.onRam.AddListener(OnRam);
        engine.onRotate.AddListener(OnRotate);
    }

    protected void OnDequipEngine(IModule_Mediator mod, int slotID = -1, bool hullActivating = false) {
        IModuleEngine_Mediator engine = mod as IModuleEngine_Mediator;
        engine.onBoost.RemoveListener(OnBoost);
        engine.onRam.RemoveListener(OnRam);
        engine.onRotate.RemoveListener(OnRotate);
    }

    /// <summary>
    /// Shakes only when the event carries a ShakeEvent with positive amplitude.
    /// </summary>
    protected void OnFire(InputState state, ShakeEvent? se) {
        if(se.HasValue) {
            if(se.Value.amp > 0)
                Shake(se.Value.amp, se.Value.dur, ShakeType.FIRE);
        }
    }

    protected void OnCharge(InputState state, ShakeEvent? se) {
        if(se.HasValue) {
            if(se.Value.amp > 0)
                Shake(se.Value.amp, se.Value.dur, ShakeType.CHARGE);
        }
    }

    /// <summary>
    /// A charged shot shakes on the FIRE channel, like a normal shot.
    /// </summary>
    protected void OnChargeFire(InputState state, ShakeEvent? se) {
        if(se.HasValue) {
            if(se.Value.amp > 0)
                Shake(se.Value.amp, se.Value.dur, ShakeType.FIRE);
        }
    }

    /// <summary>
    /// For 25 damage on a max health of 100, hitFrac is 0.25, which selects the glitch time and the
    /// jam blend from the two curves; the shake itself uses the event's own amplitude and duration.
    /// </summary>
    protected void OnDamaged(DamageEvent de, ShakeEvent? se) {
        if(se.HasValue) {
            if(se.Value.amp > 0) {
                Shake(se.Value.amp, se.Value.dur, ShakeType.DAMAGE);
                float hitFrac = de.damage / de.maxHealth;
                Glitch(1f, _glitchTimeVsDmgFrac.Evaluate(hitFrac));

                // blend in jam based on damage amount
                float jamBlend = _jamBlendVsDmgFrac.Evaluate(hitFrac);
                for(int i = 0; i < screenJams.Length; ++i) {
                    screenJams[i].AddIntensity(jamBlend);
                }
            }
        }
    }

    /// <summary>
    /// Unlike the other handlers, there is no amplitude check here.
    /// </summary>
    protected void OnRam(ShakeEvent se) {
        Shake(se.amp, se.dur, ShakeType.DAMAGE);
    }

    /// <summary>
    /// The maxValue check avoids dividing by zero. The offset replaces the previous one rather than
    /// adding; at 30 of 100 health the curve is read at 0.3.
    /// </summary>
    protected void OnUpdateHealth(FloatEvent he, PlayerID pid) {
        if(he.maxValue > 0) {
            // jam screen as health gets low
            float jamFromHealth = _jamOffsetVsHealthFrac.Evaluate(he.newValue / he.maxValue);
            for(int i = 0; i < screenJams.Length; ++i) {
                screenJams[i].intensityOffset = jamFromHealth;
            }
        }
    }

    /// <summary>
    /// Starting and stopping a boost add +2 and -2 to the BOOST channel, so the amplitude returns
    /// to its earlier level; field of view scales by _boostFOVFactor and then back to 1.
    /// </summary>
    protected void OnBoost(bool boost) {
        _isBoosting = boost;
        if(boost) {
            AddPersistentShake(2f, ShakeType.BOOST);
            for(int i = 0; i < _fovHandlers.Length; ++i) {
                _fovHandlers[i].ChangeFOV(_boostFOVFactor, _boostFOVLerpOnTime, _boostFOVEaseOn);
            }
        }
        else {
            AddPersistentShake(-2f, ShakeType.BOOST);
            for(int i = 0; i < _fovHandlers.Length; ++i) {
                _fovHandlers[i].ChangeFOV(1f, _boostFOVLerpOffTime, _boostFOVEaseOff);
            }
        }
    }

    /// <summary>
    /// Scale stays 0 for OFF or any other level, so the targets are 0 and the cockpit slews back to
    /// neutral.
    /// </summary>
    protected void OnRotate(InputRotate rotate, PostRotateCallback post) {
        float scale = 0;
        switch(vrCamRollSetting.val) {
            case ScreenShakeSetting.LOW:
                scale = 0.5f;
                break;
            case ScreenShakeSetting.NORMAL:
                scale = 1.0f;
                break;
            case ScreenShakeSetting.HIGH:
                scale = 1.5f;
                break;
        }

        Vector3 slew = shipParent.localEulerAngles;
        // Rolls with yaw input and turns opposite to yaw and pitch; for yaw 1 at NORMAL the roll
        // target is _shipRollMax degrees, eased with a 1000 degree per second speed cap over
        // rotate.dT.
        slew.z = Mathf.SmoothDampAngle(slew.z, rotate.yaw * this._shipRollMax * scale, ref _shipRollSlew, _shipRollSmooth, 1000f, rotate.dT);
        slew.y = Mathf.SmoothDampAngle(slew.y, -rotate.yaw * this._shipPYMax * scale, ref _shipYawSlew, _shipPYSmooth, 1000f, rotate.dT);
        slew.x = Mathf.SmoothDampAngle(slew.x, -rotate.pitch * this._shipPYMax * scale, ref _shipPitchSlew, _shipPYSmooth, 1000f, rotate.dT);

        shipParent.localEulerAngles = slew;

        // Hands the root's world rotation back to the caller after the slew is applied.
        post(root.eulerAngles);
    }

    protected void OnSwitchVR(bool vr) {
        _vrPresent = vr;
    }

    //
    // Shake
    //
    // Shake with a duration
    [Header("FIRE channel")]
    [SerializeField]
    private float shakeTimeFactorFire = 1;
    [SerializeField]
    private float shakeAmpFactorFire = 1;

    [Header("DAMAGE channel")]
    [SerializeField]
    private float shakeFrqDmg = 15;
    [SerializeField]
    private float shakeTimeFactorDmg = 1;
    [SerializeField]
    private float shakeAmpFactorDmg = 1;

    [Header("CHARGE channel")]
    [SerializeField]
    private float shakeFrqCharge = 20;
    [SerializeField]
    private float shakeAmpFactorCharge = 1;

    [Header("EXPLODE channel")]
    [SerializeField]
    private float shakeFrqExplosion = 10;
    [SerializeField]
    private float shakeTimeFactorExplosion = 1;
    [SerializeField]
    private float shakeAmpFactorExplosion = 1;

    [Header("BOOST channel")]
    [SerializeField]
    private float shakeFrqBoost = 15;
    [SerializeField]
    private float shakeAmpFactorBoost = 0.25f;
    [Header("WORLD channel")]
    [SerializeField]
    private float shakeFrqWorld = 10;
    [SerializeField]
    private float shakeAmpFactorWorld = 1;

    /// <summary>
    /// Adds a timed shake whose duration and amplitude are scaled by the channel's factors; only
    /// FIRE, DAMAGE and EXPLODE have cases, and any other channel adds nothing.
    /// </summary>
    public void Shake(float amp, float dur, ShakeType channel) {
        switch(channel) {
            case ShakeType.FIRE:
                shakeAmps.Add(new ShakeData(amp, dur * shakeTimeFactorFire, 0, true, shakeEaseFire, channel, shakeAmpFactorFire));
                break;
            case ShakeType.DAMAGE:
                shakeAmps.Add(new ShakeData(amp, dur * shakeTimeFactorDmg, shakeFrqDmg, false, shakeEaseDmg, channel, shakeAmpFactorDmg));
                break;
            case ShakeType.EXPLODE:
                shakeAmps.Add(new ShakeData(amp, dur * shakeTimeFactorExplosion, shakeFrqExplosion, false, shakeEaseExplosion, channel, shakeAmpFactorExplosion));
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Apply persistent screen shake, not over a duration
    /// </summary>
    public void AddPersistentShake(float amp, ShakeType channel) {
        shakeStateAmps[channel].AddAmp(amp);
    }

    /*
     * Glitch control
     */
    public void Glitch(float amp, float time) {
        // A new glitch only replaces the current one when its time is longer than what remains;
        // the stored time is scaled by _fadeFactor, so after death it is zero.
        if (_glitchTime < time) {
            _glitching = true;
            _glitchTime = time * _fadeFactor;
            for(int i = 0; i < glitches.Length; ++i) {
                glitches[i].enabled = true;
            }
        }
    }

    //
    //  FadeOutFX
    //
    //  Used when the player dies. Quickly drops the overall shake to zero
    //  over a number of seconds.
    //
    //
    public void FadeOutFX() {
        // Runs FadeShake as a coroutine on this component.
        StartCoroutine(FadeShake());
    }

    /// <summary>
    /// Ramps _fadeFactor linearly from 1 to 0; with fadeTimeOnDeath of 2, half a second in it is
    /// 0.75. It is left at 0 afterwards.
    /// </summary>
    IEnumerator FadeShake() {
        float t = fadeTimeOnDeath;
        while (t > 0) {
            t -= time.deltaTime;
            _fadeFactor = Mathf.Lerp(0, 1, t / fadeTimeOnDeath);
            yield return TELDANEX.Wait.eof;
        }
        _fadeFactor = 0;
    }

    void Update () {
        if(_hasPlayer) {
            bool inMenu = _inMenu;
            // True only on the frame the menu opens, not while it stays open.
            bool resume = inMenu && !_wasInMenu;
            var shake = new Vector3();
            float amp = 0;
            for(int i = 0; i < shakeAmps.Count; ++i) {
                shake += shakeAmps[i].Update(time.deltaTime);
                // Counts this shake toward the sound only when all of its channel's bits are in
                // the audible mask.
                if(((int)(shakeAmps[i].channel) & _audibleChannelMask) == (int)shakeAmps[i].channel)
                    amp += shakeAmps[i].amp;
                // Stepping i back keeps the next entry from being skipped after a removal.
                if (shakeAmps[i].finished) {
                    shakeAmps.RemoveAt(i);
                    i--;
                }
            }
            foreach (KeyValuePair<ShakeType,ShakeData> kv in shakeStateAmps) {
                shake += kv.Value.Update(time.deltaTime);
                if (((int)kv.Key & _audibleChannelMask) == (int)kv.Key)
                    amp += kv.Value.amp;
            }

            // Each axis is clamped before scaling, so the final limit is shakeClamp times
            // shakeScale times _fadeFactor.
            shake.x = Mathf.Clamp(shake.x, -shakeClamp, shakeClamp);
            shake.y = Mathf.Clamp(shake.y, -shakeClamp, shakeClamp);
            shake.z = Mathf.Clamp(shake.z, -shakeClamp, shakeClamp);

            shake *= shakeScale * _fadeFactor;
            if(inMenu)
                shake = Vector3.zero;

            // Opening the menu ends an active boost, removing its shake and restoring field of
            // view.
            if(resume && _isBoosting) {
                OnBoost(false);
            }

            // In VR the shake moves the mount; otherwise it is used as rotation angles.
            if(_vrPresent)
                this.mount.transform.localPosition = shake;
            else
                this.mount.transform.localEulerAngles = shake;

            // The sound starts when the amplitude crosses the rise threshold from below and stops
            // while both this and the last frame are under the fall threshold. In 2D at NORMAL,
            // with clamp 2, it starts at 1.5 and stops under 0.5.
            if(amp >= audibleShakeRiseThreshold * shakeClamp && _lastAudibleAmp < audibleShakeRiseThreshold * shakeClamp) {
                shakeSoundInstance.start();
            }
            else if(amp < audibleShakeFallThreshold * shakeClamp && _lastAudibleAmp <= audibleShakeFallThreshold * shakeClamp) {
                shakeSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            }
            _lastAudibleAmp = amp;

            // Keeps the sound positioned on this object each frame.
            shakeSoundInstance.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(gameObject));

            // glitch
            if(_glitching) {
                // Opening the menu ends a glitch at once instead of pausing it.
                if(_glitchTime > 0 && !_inMenu) {
                    _glitchTime -= time.deltaTime;
                }
                else {
                    for(int i = 0; i < glitches.Length; ++i) {
                        glitches[i].enabled = false;
                    }
                    _glitchTime = 0;
                    _glitching = false;
                }
            }

            // Indices of finished grades, removed afterwards from the highest down so earlier
            // removals do not shift later ones.
            List<int> rem = null;
            for(int i=0; i<_grades.Count; ++i) {
                if(!_grades[i].Update(time.deltaTime)) {
                    if(rem == null)
                        rem = new List<int>();
                    rem.Add(i);
                }
            }
            if(rem != null) {
                for(int i=rem.Count-1; i>=0; --i)
                    _grades.RemoveAt(rem[i]);
            }

            if(_fogColSlewing) {
                // Only RGB is smoothed; alpha is always written as 1.
                var current = new Vector3(_fogColCurrent.r, _fogColCurrent.g, _fogColCurrent.b);
                var target = new Vector3(_fogColTarget.r, _fogColTarget.g, _fogColTarget.b);
                current = Vector3.SmoothDamp(current, target, ref _fogColRate, _gradeSmoothTime);
                _fogColCurrent = new Color(current.x, current.y, current.z, 1);

                // Unity's Vector3 inequality tolerates tiny differences, so the slew stops once
                // the colour is close enough to the target.
                _fogColSlewing = target != current;
                for (int i = 0; i < worldCams.Count; ++i) {
                    worldCams[i].SetFog(_fogColCurrent);
                }
            }

            // Every WorldCam receives this object's forward vector each frame.
            var currentFwd = this.transform.forward;
            for(int i=0; i<worldCams.Count; ++i) {
                worldCams[i].SetMotionBlurShipFwd(currentFwd);
            }

            // Stored last, so the next frame can tell whether the menu has just opened.
            _wasInMenu = inMenu;
        }
    }

    /// <summary>
    /// Removes the VR listener and cleans up the stored sound instances.
    /// </summary>
    protected override void PreDestroy() {
        if(vrMgr != null)
            vrMgr.onVrActivate.RemoveListener(OnSwitchVR);
        _evtStore.Cleanup();
    }

    /// <summary>
    /// Implements the interface's gameObject member with this component's GameObject.
    /// </summary>
    GameObject ICameraController.gameObject { get { return gameObject; } }
}
