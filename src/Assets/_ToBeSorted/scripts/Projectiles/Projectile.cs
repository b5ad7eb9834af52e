/*
 * Moves a fired projectile, detects what it hits, applies damage, bounce and splash, and then
 * destroys the object or returns it to a per-prefab pool. Get hands out instances and
 * FillPoolAsync pre-creates them one per frame through a shared coroutine. Fire loads per-shot
 * data into working fields that OnSpawn resets on each reuse, and Start or Fire then runs OnStart.
 * FixedUpdate does thrust, homing, path casts and proximity checks, and calls OnHit, which calls
 * Die. Die only records the death, and LateUpdate carries it out through OnDie, which ends in
 * RePool or Destroy.
 */
using System.Linq;
using strange.extensions.injector.api;
using strange.extensions.mediation.impl;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Projectile_View : View, IDamagerBase, IDamager {
	/// <summary>
	/// When positive, OnDie leaves the dead projectile in place for this many seconds, counted down
	/// in LateUpdate, and only then returns it to the pool. Otherwise RePool runs at once.
	/// </summary>
	[SerializeField, Tooltip("If >0, wait this long after death to repool")] private float _poolAfterTime = -1f;
	[SerializeField, HeaderAttribute("Pooling")]
	private bool _poolable;
	/// <summary>
	/// The list stored in _pool for the prefab this instance came from. RePool adds the instance
	/// back to it.
	/// </summary>
	private List<Projectile_View> _myPool;
	public delegate void dShuntCollisionLayer(bool shunt);

    private static Transform __poolParent;

	/// <summary>
	/// Created on first use and kept across scene loads, so pooled instances parented to it survive
	/// a scene change.
	/// </summary>
	private static Transform _poolParent {
		get {
			if (__poolParent == null) {
				GameObject g = new GameObject("ProjectilePool");
				__poolParent = g.transform;
				GameObject.DontDestroyOnLoad(g);
			}

			return __poolParent;
		}
	}

	#region pooling
	/// <summary>
	/// Idle instances, keyed by prefab. Get takes from the end of a list and RePool appends to it,
	/// so it works as a last-in, first-out stack.
	/// </summary>
	static Dictionary<Projectile_View, List<Projectile_View>> _pool = new Dictionary<Projectile_View, List<Projectile_View>>();
	/// <summary>
	/// Number of poolable instances created per prefab. It counts live and idle ones alike, and
	/// goes up only when Get instantiates.
	/// </summary>
	static Dictionary<Projectile_View, uint> _poolSizes = new Dictionary<Projectile_View, uint>();
	/// <summary>
	/// The highest pool target requested per prefab. A later request with a smaller or equal max is
	/// ignored.
	/// </summary>
	static Dictionary<Projectile_View, uint> _prePoolSizes = new Dictionary<Projectile_View, uint>();
	static List<Projectile_View> _prePoolQueue = new List<Projectile_View>();
	/// <summary>
	/// Prefabs still waiting to be filled. The most recently requested one is filled first, and a
	/// prefab can appear more than once if its target was raised.
	/// </summary>
	static Stack<Projectile_View> _prePoolStack = new Stack<Projectile_View>();
    private bool __injected;
	static Coroutine _prePoolCoroutine = null;

	/// <summary>
	/// A non-poolable prefab is always instantiated. A poolable one reuses the last idle instance
	/// (after OnSpawn resets it) unless the pool is empty or cache is true, in which case a new one
	/// is made and counted. With cache true, the result is stored idle and inactive under the pool
	/// parent and is not positioned or activated.
	/// </summary>
	public static Projectile_View Get(Projectile_View prefab, Vector3 pos, Quaternion rot, bool cache = false) {
		Projectile_View projectile = null;

		if (!prefab._poolable) {
			projectile = GameObject.Instantiate(prefab) as Projectile_View;
		} else {
			List<Projectile_View> prjPool = null;
			if (_pool.TryGetValue(prefab, out prjPool)) {
				if (!cache && prjPool.Count > 0) {
					int prjPoolPos = prjPool.Count - 1;
					projectile = prjPool[prjPoolPos];
					projectile.OnSpawn();
					prjPool.RemoveAt(prjPoolPos);
				} else {
					projectile = GameObject.Instantiate(prefab) as Projectile_View;
					projectile._myPool = prjPool;
					_poolSizes[prefab]++;
				}
			} else {
				projectile = GameObject.Instantiate(prefab);
				prjPool = new List<Projectile_View>();
				projectile._myPool = prjPool;
				_pool.Add(prefab, prjPool);
				if (_poolSizes.ContainsKey(prefab)) {
					_poolSizes[prefab]++;
				} else {
					_poolSizes.Add(prefab, 1);
				}
			}
			if (cache) {
				prjPool.Add(projectile);
				projectile.gameObject.SetActive(false);
				projectile.transform.parent = _poolParent;
			}
		}

		if (!prefab._poolable || !cache) {
			projectile.transform.position = pos;
			projectile.transform.rotation = rot;
			projectile.gameObject.SetActive(true);
		}

		return projectile;
	}

	/// <summary>
	/// Raises the pool target for the prefab and starts the filler coroutine if none is running.
	/// The coroutine is not restarted while one is active, because the new entry joins the stack it
	/// is already working through.
	/// </summary>
	public static void FillPoolAsync(Projectile_View prefab, uint max) {
		if (!prefab._poolable) {
			return;
		}

		if (_prePoolSizes.ContainsKey(prefab)) {
			if (_prePoolSizes[prefab] >= max) {
				return;
			} else {
				_prePoolSizes[prefab] = max;
			}
		} else {
			_prePoolSizes.Add(prefab, max);
		}
		_prePoolStack.Push(prefab);
		_prePoolQueue.Add(prefab);
		if (_prePoolCoroutine == null) {
			_prePoolCoroutine = Coroutiner.StartCoroutineStatic(FillPool(), "PrjPoolFiller");
		}
	}

	/// <summary>
	/// Creates one cached instance per frame for the top prefab until its created count reaches the
	/// target, then pops it. Example: a target of 3 on an empty pool takes three frames to create
	/// three instances, and the prefab is popped on the fourth. The 0 entry added here lets the
	/// first Get increment the count to 1.
	/// </summary>
	static IEnumerator FillPool() {
		Vector3 pos = Vector3.zero;
		Quaternion rot = Quaternion.identity;
		while (_prePoolStack.Count > 0) {
			Projectile_View prefab = _prePoolStack.Peek();
			uint max = _prePoolSizes[prefab];
			uint current = 0;
			if (!_poolSizes.TryGetValue(prefab, out current)) {
				_poolSizes.Add(prefab, 0);
			}
			if (max > current) {
				Get(prefab, pos, rot, true);
			} else {
				_prePoolStack.Pop();
			}
			yield return null;
		}
		_prePoolCoroutine = null;
	}
	#endregion

	[SerializeField, HeaderAttribute("Movement")]
	private bool _thrust = true;
	[SerializeField]
	float _forceSpeed = -1f;
	float _speed = -1f;
	[HideInInspector]
	public Transform muzzle;
	Collider[] _colsToIgnore;
	int[] _colsToIgnoreLayers;

	[Inject]
	public ITime time { get; set; }

    [Inject]
    public IInjectionBinder injectionBinder { get; set; }

    [Inject]
    public IStatsMgr statsMgr { get; set; }

	[Inject(WorldFactor.ENEMY_KNOCKBACK)]
	public ISetting<float> knockbackFactor { get; set; }

	public bool chainDamage { get { return false; } }
    public bool envDamage { get { return false; } }
    protected bool _injected { get { return __injected; } }

    [Inject]
	public ISetting<Dictionary<ProjectileSpeed, float>> _prjSpeedSettings {get;set;}
	[SerializeField]
	private float _inheritedVelocityDecayTime = -1f;
    /// <summary>
    /// The value is resolved lazily: from the speed settings table when prjSpeed is set, otherwise
    /// from _forceSpeed. It is cached until OnSpawn resets it to -1. It throws for a non-hitscan
    /// projectile with neither value set. The setter clamps to 0, so a slowed projectile is never
    /// recalculated during its life.
    /// </summary>
    protected float speed {
		get {
			if (_speed < 0) {
				if (prjSpeed == ProjectileSpeed.NONE && _mode != ProjectileMode.HITSCAN && _forceSpeed < 0f) {
					throw new System.Exception("Projectile must have speed set if not hitscan");
				}
				if (prjSpeed != ProjectileSpeed.NONE) {
					_speed = _prjSpeedSettings.val[prjSpeed];
				} else {
					_speed = _forceSpeed;
				}
			}
			return _speed;
		}
		private set {
			_speed = value;
			if (_speed < 0f) {
				_speed = 0f;
			}
		}
	}
	private float __maxSpeed = -1f;
	/// <summary>
	/// Resolved once and never reset. When _maxSpeed is NONE it is 0.
	/// </summary>
	protected float maxSpeed {
		get {
			if (__maxSpeed < 0f) {
				if (_maxSpeed != ProjectileSpeed.NONE) {
					__maxSpeed = _prjSpeedSettings.val[_maxSpeed];
				} else {
					__maxSpeed = 0f;
				}
			}
			return __maxSpeed;
		}
	}

	[SerializeField, HeaderAttribute("Velocity")]
	ProjectileSpeed prjSpeed;
	[SerializeField]
	float _inheritVelocity;
	Vector3 _inheritedVel;
	/// <summary>
	/// Fields prefixed with w are per-life working copies of the serialized values. OnSpawn
	/// restores them, so the splash scaling and decrements of one life do not carry over to a
	/// reused instance.
	/// </summary>
	float _wInheritedVelocityDecayTime;
	Vector3 _inheritedVelDecayPerSecond;
	bool _inheritVel;
	[SerializeField]
	float _acceleration;
	[SerializeField]
	ProjectileSpeed _maxSpeed;
	[SerializeField]
	float _accelerationDelay;
	float _wAccelerationDelay;
	[SerializeField]
	float _decelerationDuringDelay;

	[SerializeField, HeaderAttribute("Collision")]
	private ProjectileMode _mode;
	public virtual ProjectileMode mode {
		get {
			return _mode;
		}
		protected set {
			_mode = value;
		}
	}
	[SerializeField]
	float _proximityRadius = -1f;
	float _wProximityRadius;
	private bool _isPrimed;

	[SerializeField]
	bool isSolid;
	public bool solid { get { return isSolid; } }

    [SerializeField]
	float _lifetime = 3f;
	public float lifetime { get { return _lifetime; } }

	[SerializeField]
	float _distance = 500f;

    public float distance { get { return _distance; } }

    private float _wLifetime;
    public float wDistance { get { return _wDistance; } }
    float _wDistance;
    [SerializeField]
	int _hits = 1;
    protected int _maxHits { get { return _hits; } }
    protected int _wHits;
    [SerializeField]
    protected float _minForce = 200f;
    [SerializeField]
    protected float _maxForce = 500f;
	[SerializeField]
	float _castRadius = 0.2f;
	public float castRadius { get { return _castRadius; } }
	[SerializeField]
	float _ownerInvulnTime = -1f;         /* Time after firing before can hit own vehicle or owner module */
	/// <summary>
	/// When false, owner collisions stay ignored for the projectile's whole life, and path casts
	/// shunt the owner's colliders on every tick.
	/// </summary>
	[SerializeField]
	bool _canHitOwner = true;
	float _wOwnerInvulnTime;

	[SerializeField, HeaderAttribute("Bounce")]
	bool _bounce;
	[SerializeField]
	int _bounces;
	[SerializeField]
	float _bounceDmgFactor = 0.5f;
	[SerializeField]
	float _bounceSpeedFactor = 0.75f;
	int _wBounces;
	[SerializeField]
	float _postBounceProxRadius = -1f;

	private bool _splash;
	[SerializeField, HeaderAttribute("Splash")]
	private bool _splashFX = true;
	[SerializeField]
	private float _splashFXRadiusFactor = 1f;
	[SerializeField]
	private Color _splashFXCol;
	[SerializeField]
	private float _splashRadiusMax = 5f;
	[SerializeField]
	private float _splashRadiusMin =1f;
	[SerializeField]
    private float _splashDamageFactor = 0.5f;
    [SerializeField]
    private float _splashForce = 1000f;
	private float _wSplashRadiusMax;
	private float _wSplashRadiusMin;
	private float _wSplashDamageFactor;
	private float _wSplashForce;

	/// <summary>
	/// Loaded from Resources on first access and shared by all projectiles, including the static
	/// Splash.
	/// </summary>
	private static ExplosionSplashFX _esfx;
	protected static ExplosionSplashFX esfx {
		get {
			if (_esfx == null) {
				_esfx = Resources.Load("FX/ExplosionSplash", typeof(ExplosionSplashFX)) as ExplosionSplashFX;
			}
			return _esfx;
		}
	}

	private SpawnOnDestroy _spawnOnDestroy;

	[SerializeField, HeaderAttribute("Autoaim")]
	private bool _aaLookAtTarget = true;
	[SerializeField]
	private float _aaAIRate = 10f;
	[SerializeField]
	private bool _postBounceAA;
	[SerializeField]
	private bool _aaTrack;
	[SerializeField]
	private float _aaTrackSmoothTime = 1f;
	[SerializeField]
	private float _aaTrackRotMaxDPS = 90f;
	private Vector3 _aaRotRate = Vector3.zero;
	[SerializeField]
	private bool _aaAutoTarget;
	[SerializeField]
	protected float _aaAngle = 30f;
	private bool _autoAim;
	Transform _aaTarget;
	Vector3 _aaCrumb;
    bool _aaTargetVisible;
    [SerializeField] protected float _aaDefaultRange = -1f;
    private float _aaRange = -1f;
    private ISetting<LayerMask> _autoaimLayers;
	/// <summary>
	/// A negative explicit range falls back to the serialized default, so AutoAim with range -1
	/// uses _aaDefaultRange.
	/// </summary>
	float aaRange { get { return _aaRange < 0 ? _aaDefaultRange : _aaRange; } set { _aaRange = value; } }
	protected ISetting<LayerMask> autoaimLayers {
		get {
			if (_autoaimLayers == null) {
				_autoaimLayers = injectionBinder.GetInstance<ISetting<LayerMask>>(SWorld.lAUTOAIM_LAYERS);
			}
			return _autoaimLayers;
		}
	}

	private IAutoAimer _aa { get; set; }
	protected IAutoAimer aa {
		get {
			if (_aa == null) {
				_aa = injectionBinder.GetInstance<IAutoAimer>();
			}
			return _aa;
		}
	}

	[SerializeField, HeaderAttribute("Sound"), FMODUnity.EventRef]
	private string _hitSound;
	[SerializeField]
	private bool _ricochets;
	[SerializeField]
	private float _ricochetChance;
	[SerializeField, FMODUnity.EventRef]
	private string _ricochet;

	[SerializeField, HeaderAttribute("Lights")]
	private Light[] _lights;

	bool _isCluster;
	/// <summary>
	/// While the projectile is not yet a cluster, any assignment stores the value and turns the
	/// collider into a trigger. Once the flag is true, further assignments are ignored. FixedUpdate
	/// turns the trigger off again after the first tick.
	/// </summary>
	public bool isCluster { get { return _isCluster; } set {
			if (!_isCluster) {
				_isCluster = value;
				_collider.isTrigger = true;
			}
		}
	}

	int _shuntLayer;
	[Inject(SWorld.sSHUNT_LAYER)]
	public ISetting<string> shuntLayer { set { _shuntLayer = LayerMask.NameToLayer(value.val); } }
	[Inject(SWorld.sPRJ_TAG)]
	public ISetting<string> prjTag { get; set; }
	[Inject(SWorld.sSHIELD_TAG)]
	public ISetting<string> shieldTag { get { return _shieldTag; } set { _shieldTag = value; } }
	private static ISetting<string> _shieldTag;
	private ISetting<LightMode> _lightMode;
	[Inject(SWorld.PROJECTILE_LAYERS)]
	public ISetting<ProjectileLayers> layers { get; set; }
	[Inject(SPerf.eLIGHTMODE)]
	public ISetting<LightMode> lightMode {
		get {
			return _lightMode;
		}
		set {
			_lightMode = value;
			_lightMode.onChange.AddListener(OnChangeLightmode);
			OnChangeLightmode(_lightMode.val);
		}
	}

	[HideInInspector]
	public List<Transform> ignoreForDetonation = new List<Transform>();

	protected IModuleWeapon_Mediator _weapon;
	protected IChassis_Mediator _chassis;
	protected IDamageable _target;

	protected Collider _collider { get; private set; }
	public int layer { get { return gameObject.layer; } }
	protected LayerMask _colMask;
	protected LayerMask _doubleSidedMask;
	protected LayerMask _splashMask;

	bool _colSetup = false;
	protected Rigidbody _rigidbody { get; private set; }
	Vector3 lastPos;

	protected dShuntCollisionLayer _onShuntCollisionLayer;

	bool _hasHitDamageable;
	protected ProjectileData _pData;

	/// <summary>
	/// Shared scratch dictionary whose two entries are overwritten before each ROUNDS_HIT stat is
	/// sent.
	/// </summary>
	static Dictionary<StatCat, string> _hitStatsTemp = new Dictionary<StatCat, string>(new StatCatComparer()) {
		{ StatCat.WEAPON, string.Empty },
		{ StatCat.ENEMY, string.Empty }
	};

	[HideInInspector]
	public float dT = 1f;

	private float _damage;
	/// <summary>
	/// Continuous (non-discrete) damage is scaled by dT per application. Example: _damage 50 with
	/// dT 0.02 gives 1.
	/// </summary>
	public float damage { get { return _damage * (_discrete ? 1f : dT); } protected set { _damage = value; } }
	private float _fireRate = 1f;
	private float _stunChance;
	private bool _discrete = true;
	public float stunChance {
		get {
			// Discrete shots spread the stun chance over the fire rate. Example: _stunChance 0.5
			// at fireRate 2 gives 0.25 per shot. Continuous shots scale by dT instead, as the two
			// stun time properties below also do.
			return _stunChance * (_discrete ? (1f / _fireRate) : dT);
		}
	}
	private float _stunTimeMin;
	public float stunTimeMin {
		get {
			return _stunTimeMin * (_discrete ? (1f / _fireRate) : dT);
		}
	}
	private float _stunTimeMax;
	public float stunTimeMax {
		get {
			return _stunTimeMax * (_discrete ? (1f / _fireRate) : dT);
		}
	}
	private PlayerID _playerID;
	public PlayerID playerID { get { return _playerID; } }
    public string entityName { get; protected set; }
    public string weaponName { get; protected set; }
    public DamageCallback onDamageOther { get; protected set; }
    public ModuleType moduleType { get; private set; }
	public AmmoType ammoType { get; private set; }

	string IDamagerBase.tag { get { return base.tag; } }

	/// <summary>
	/// The component is disabled so FixedUpdate and LateUpdate do nothing until Fire enables it.
	/// OnSpawn gives a fresh instance the same starting state as a reused one.
	/// </summary>
	protected override void Awake() {
		base.Awake();

		_rigidbody = GetComponent<Rigidbody>();
		_collider = GetComponent<Collider>();
		_persistentFx = GetComponentsInChildren<PersistentFX>();
		_spawnOnDestroy = GetComponentInChildren<SpawnOnDestroy>();

		enabled = false;
		OnSpawn();
	}

	/// <summary>
	/// Restores every per-life field from its serialized value and clears references from the
	/// previous shot. Get calls this before handing out a pooled instance.
	/// </summary>
	protected virtual void OnSpawn() {
		_speed = -1f;
		_wBounces = _bounces;
		_wHits = _hits;
		_wLifetime = _lifetime;
		_wAccelerationDelay = _accelerationDelay;
		_wInheritedVelocityDecayTime = _inheritedVelocityDecayTime;
		_wDistance = _distance;
		_wOwnerInvulnTime = _ownerInvulnTime;
		_wProximityRadius = _proximityRadius;
		_wSplashRadiusMax = _splashRadiusMax;
		_wSplashRadiusMin = _splashRadiusMin;
		_wSplashForce = _splashForce;
		_wSplashDamageFactor = _splashDamageFactor;
		_weapon = null;
		_target = null;
		_chassis = null;
		_aaTarget = null;
		_aaCrumb = Vector3.zero;
		_aaRotRate = Vector3.zero;
		_aaTargetVisible = false;
		_autoAim = false;
		_onShuntCollisionLayer = null;
		_hasHitDamageable = false;
		onDamageOther = null;
		_isPrimed = false;
		_dead = false;
		_dieNextTick = false;
		_waitForPool = false;
		_wPoolAfterTime = _poolAfterTime;
	}

	private bool _dead;
	private bool _dieNextTick;
	private bool _waitForPool;
	private float _wPoolAfterTime;
	/// <summary>
	/// Parks the instance, inactive and disabled, back in its pool. If a pool delay was used, it
	/// re-enables the children and lights that OnDie switched off, so the next reuse shows them.
	/// </summary>
	void RePool() {
		PrePool();

		enabled = false;
		gameObject.SetActive(false);
		if (_rigidbody != null) {
			_rigidbody.angularVelocity = Vector3.zero;
		}
		_myPool.Add(this);
		transform.parent = _poolParent;

		if (_poolAfterTime > 0) {
			for (int i = 0; i < _deactivateOnDeath.Length; i++) {
				_deactivateOnDeath[i].SetActive(true);
			}
			for (int i = 0; i < _lights.Length; i++) {
				_lights[i].gameObject.SetActive(true);
			}
		}
	}

	[Tooltip("Child objects to set inactive when dead, while waiting to repool.\nDON'T INCLUDE LIGHTS!")]
	[SerializeField]
	GameObject[] _deactivateOnDeath;
	PersistentFX[] _persistentFx;
	protected virtual void PrePool() {
	}

	public void ForceDamagerData(string entity, string weapon) {
		entityName = entity;
		weaponName = weapon;
	}

	/// <summary>
	/// Must be called on each instance returned by Get. It copies the shot data, sets up inherited
	/// velocity, splash scaling and owner collision ignoring, then runs OnStart directly if Start
	/// has already run on this instance.
	/// </summary>
	public virtual void Fire(ProjectileData data, Vector3 initVel, IModuleWeapon_Mediator weapon, IChassis_Mediator chassis, Collider[] ownerCols = null, DamageCallback dmgCallback = null, PlayerID player = PlayerID.NONE, dShuntCollisionLayer onShuntCollisionLayer = null) {
		_weapon = weapon;
        if (_weapon != null)
        {
            _chassis = chassis;
            entityName = _chassis.entityName;
            weaponName = _weapon.moduleName.ToString();
            moduleType = _weapon.moduleType;
        }
		_playerID = player;
		_onShuntCollisionLayer = onShuntCollisionLayer;

		_damage = data.damage;
		_stunChance = data.stunChance;
		_stunTimeMax = data.stunTimeMax;
		_stunTimeMin = data.stunTimeMin;
		_fireRate = data.fireRate;
		onDamageOther = dmgCallback;
		_pData = data;
		// When there are several ammo costs, ammoType ends up as the last key enumerated.
		if (data != null && data.ammoCosts != null) {
			foreach (KeyValuePair<AmmoType, float> i in data.ammoCosts) {
				ammoType = i.Key;
			}
		}

		enabled = true;
		// Velocity is inherited only when the launcher moves with the projectile's facing.
		// Example: initVel of 20 forward with _inheritVelocity 0.5 gives 10. A decay time of 2
		// removes 5 per second. A negative decay time gives a negative rate, but FixedUpdate never
		// applies it.
		if (Vector3.Dot(transform.forward, initVel.normalized) > 0) {
			_inheritedVel = _inheritVelocity * initVel;
			_inheritedVelDecayPerSecond = _inheritedVel / _inheritedVelocityDecayTime;
			_inheritVel = true;
		} else {
			_inheritedVel = Vector3.zero;
			_inheritVel = false;
		}

		_discrete = data.isDiscrete;

		// The splash multiplier scales the working copies, which OnSpawn resets. Example: splash 2
		// turns a max radius of 5 into 10 for this life only.
		_splash = !data.splash.Equals(0f);
		if (_splash) {
			_wSplashDamageFactor *= data.splash;
			_wSplashRadiusMax *= data.splash;
			_wSplashRadiusMin *= data.splash;
			_wSplashForce *= data.splash;
		}

		if (ownerCols != null) {
			_colsToIgnore = ownerCols;

			if (_collider) {
				for (int i = 0; i < _colsToIgnore.Length; i++) {
					Physics.IgnoreCollision(_colsToIgnore[i], _collider);
				}
			}
			// Records each owner collider's original layer so Shunt can put it back.
			_colsToIgnoreLayers = new int[_colsToIgnore.Length];
			for (int i = 0; i < _colsToIgnore.Length; i++) {
				_colsToIgnoreLayers[i] = _colsToIgnore[i].gameObject.layer;
			}
		}

		lastPos = transform.position;

		for (int i = 0; i < _persistentFx.Length; i++) {
			_persistentFx[i].Reset();
		}
        if (_injected)
        {
            OnStart();
        }
    }

	#region autoaim
	/// <summary>
	/// Faces the target at once if configured. Tracking keeps the target's root minus one and
	/// starts the visibility loop, using the current position as the first crumb.
	/// </summary>
	public void AutoAim(Transform target, float range) {
		aaRange = range;
		if (target != null) {
			_autoAim = true;
			if (_aaLookAtTarget) {
				transform.LookAt(target.position);
			}
			if (_aaTrack) {
				_aaTarget = target.RootMinusOne();
				_aaCrumb = target.position;
				StartCoroutine(AutoAimLoop());
			}
		}
	}

	IEnumerator AutoAimLoop() {
		// Example: an _aaAIRate of 10 checks every 0.1 seconds.
		WaitForSeconds wait = new WaitForSeconds(1f / _aaAIRate);
		while (true) {
			yield return wait;

			// When the target is lost, a new closest target is searched for in all directions (if
			// enabled) and spin is cleared. The loop ends if nothing is found.
			if (_aaTarget == null) {
				if (_aaAutoTarget) {
					Transform[] t = aa.AutoAim(transform.position, transform.forward, aaRange, 360f, _chassis.transform, _colMask.value, autoaimLayers.val.value, AutoAimMode.CLOSEST);
					if (t != null && t.Length > 0 && t[0] != null) {
						_aaTarget = t[0];
						if (_aaLookAtTarget) {
							transform.LookAt(_aaTarget);
						}
					}
				}
				if (_rigidbody) {
					_rigidbody.angularVelocity = Vector3.zero;
				}
				if (_aaTarget == null) {
					yield break;
				}
			}

			RaycastHit hit;
			// Visible only when the first thing on the line belongs to the tracked root. Otherwise
			// the crumb keeps the last seen point, so homing heads to where the target was last
			// seen.
			if (Physics.Linecast(transform.position, _aaTarget.position, out hit, _colMask.value) && hit.collider.transform.RootMinusOne() == _aaTarget) {
				_aaTargetVisible = true;
				_aaCrumb = hit.point;
			} else {
				_aaTargetVisible = false;
			}
		}
	}
	#endregion

	protected void SetupCollision() {
		// Runs only once per instance, so the layer and masks chosen from playerID on the first
		// setup are kept when the instance is reused.
		if (!_colSetup) {
			// Set projectile's layer and cast mask according to ProjectileLayers
			if (playerID == PlayerID.NONE || playerID == PlayerID.AI) {
				if (isSolid) {
					gameObject.layer = LayerMask.NameToLayer(layers.val.enemyPrjSolidLayer);
					_colMask = layers.val.enemyPrjSolidCol;
				} else {
					gameObject.layer = LayerMask.NameToLayer(layers.val.enemyPrjLayer);
					_colMask = layers.val.enemyPrjCol;
				}
				_doubleSidedMask = layers.val.enemyPrjDoubleSidedCol;
				_splashMask = layers.val.enemyPrjCol;
			} else {
				if (isSolid) {
					gameObject.layer = LayerMask.NameToLayer(layers.val.playerPrjSolidLayer);
					_colMask = layers.val.playerPrjSolidCol;
				} else {
					gameObject.layer = LayerMask.NameToLayer(layers.val.playerPrjLayer);
					_colMask = layers.val.playerPrjCol;
				}
				_doubleSidedMask = layers.val.playerPrjDoubleSidedCol;
				_splashMask = layers.val.playerPrjCol;
			}

			tag = prjTag.val;
			
			_colSetup = true;
		}
		PostSetupCollision();
	}
	protected virtual void PostSetupCollision() {
	}
	/// <summary>
	/// OnStart runs once from here on the first frame of the instance and sets the flag that lets
	/// later Fire calls run it directly.
	/// </summary>
	protected override void Start() {
        if (_injected)
        {
            return;
        }
		base.Start();
        OnStart();
        __injected = true;
    }

    protected virtual void OnStart() {
        SetupCollision();

        // Rigid projectiles get their launch velocity once. Hitscan modes resolve and die
        // immediately. Other modes are moved by FixedUpdate.
        if (_rigidbody && mode == ProjectileMode.RIGID) {
            _rigidbody.velocity = transform.TransformDirection(0f, 0f, speed) + _inheritedVel;
        } else if (mode == ProjectileMode.HITSCAN || mode == ProjectileMode.SPHERESCAN) {
            Hitscan(mode == ProjectileMode.SPHERESCAN);
        }
    }

    protected override void PreDestroy() {
		base.PreDestroy();
		if (_lightMode != null) {
			_lightMode.onChange.RemoveListener(OnChangeLightmode);
		}
	}

	protected virtual void FixedUpdate() {
		if (_dead) {
			return;
		}
		// Either budget running out ends the projectile at its current position, and nothing else
		// runs in that tick.
		if (_wLifetime <= 0 || _wDistance <= 0) {
			Die(transform.position, transform.forward);
		} else {
			if (_autoAim && _aaTrack && _aaTarget != null) {
				Home(_aaTarget.position, _aaCrumb, _aaTargetVisible, time.fixedDeltaTime);
			}

			if (_thrust) {
				// After the delay, speed grows by acceleration times the step until it reaches
				// maxSpeed. Example: 5 per second at a 0.02 step adds 0.1 per tick. With _maxSpeed
				// NONE, maxSpeed is 0, so speed is set to 0 once the delay ends.
				if (_acceleration > 0) {
					if (_wAccelerationDelay <= 0) {
						if (speed < maxSpeed) {
							speed += _acceleration * time.fixedDeltaTime;
						} else {
							speed = maxSpeed;
						}
					} else {
						if (_decelerationDuringDelay > 0 && speed > 0) {
							speed -= _decelerationDuringDelay * time.fixedDeltaTime;
						}
						_wAccelerationDelay -= time.fixedDeltaTime;
					}
				}
				Vector3 nextVel = _inheritedVel + speed * transform.forward;
				if (_rigidbody) {
					_rigidbody.velocity = nextVel;
				} else {
					// Without a rigidbody the transform is moved directly by velocity times the
					// step.
					Vector3 prevPos = transform.position;
					transform.position += nextVel * time.fixedDeltaTime;
					nextVel = (transform.position - prevPos) / time.fixedDeltaTime;
				}
				// Decay stops once its working timer drops below zero. A negative decay time never
				// decays.
				if (_inheritVel && _wInheritedVelocityDecayTime >= 0) {
					_inheritedVel -= _inheritedVelDecayPerSecond * time.fixedDeltaTime;
					_wInheritedVelocityDecayTime -= time.fixedDeltaTime;
				}
			}

			if (mode == ProjectileMode.PATHRAY || mode == ProjectileMode.PATHSPHERE) {
				// While owner hits are off, owner colliders are moved to the shunt layer around
				// the path cast and restored right after. The callback is only checked for
				// presence here.
				if (!_canHitOwner || _wOwnerInvulnTime > 0) {
					if (_onShuntCollisionLayer != null) {
						Shunt();
					}
				}
				if (mode == ProjectileMode.PATHRAY) {
					PathRay();
				} else {
					PathSphere();
				}
				if (!_canHitOwner || _wOwnerInvulnTime > 0) {
					if (_onShuntCollisionLayer != null) {
						Shunt(false);
					}
				}
			}

			// Restore owner collisions
			if (_canHitOwner && _collider != null && _wOwnerInvulnTime <= 0 && _colsToIgnore != null) {
				for (int i = 0; i < _colsToIgnore.Length; i++) {
					Physics.IgnoreCollision(_colsToIgnore[i], _collider, false);
				}
			}

			// Detonation
			if (_wProximityRadius > 0 && _isPrimed) {
				// All units
				Collider[] cols = Physics.OverlapSphere(transform.position, _wProximityRadius, layers.val.detonationLayers);
				for (int i = 0; i < cols.Length; i++) {
					Collider col = cols[i];
					Transform t = col.transform.RootMinusOne();
					if (_chassis != null) {
						if (_chassis.isAlive && t == _chassis.transform) {
							continue;
						}
					}
					RaycastHit hit;
					if (!ignoreForDetonation.Contains(t) && CheckSplash(transform.position, col, null, _splashMask, out hit)) {
						OnHit(col, transform.position, -transform.forward);
						break;
					}
				}
			}

			_wLifetime -= time.fixedDeltaTime;
			// The distance budget drains by the actual movement of each tick, including bounces
			// and homing turns.
			_wDistance -= Vector3.Distance(transform.position, lastPos);
			_wOwnerInvulnTime -= time.fixedDeltaTime;
			lastPos = transform.position;
		}

		if (!_isPrimed) {
			_isPrimed = true;
			if (isCluster) {
				if (_collider && _collider.isTrigger) {
					_collider.isTrigger = false;
				}
			}
		}
	}

	/// <summary>
	/// Steers toward the crumb rather than the live target position. Each Euler axis is smoothed
	/// toward the look rotation and capped at _aaTrackRotMaxDPS.
	/// </summary>
	protected virtual void Home(Vector3 target, Vector3 crumb, bool visible, float dT) {
		Vector3 newForwardAngle = Quaternion.LookRotation(crumb - transform.position, transform.up).eulerAngles;
		transform.eulerAngles = Ext_V3.SmoothDampAngle(transform.eulerAngles, newForwardAngle, ref _aaRotRate, _aaTrackSmoothTime, _aaTrackRotMaxDPS, dT);
	}

	protected virtual void Hitscan(bool spherecast) {
        // With more than one hit allowed, every hit along the ray is taken in distance order. Each
        // root is damaged once and an impact effect spawns at every hit. The scan stops at the
        // first shield or non-penetrable layer.
        if (_hits != 1)
        {
			RaycastHit[] hits = null;
			if (spherecast) {
				hits = Physics.SphereCastAll(transform.position, castRadius, transform.forward, distance, _colMask.value).OrderBy(h => h.distance).ToArray();
			} else {
				hits = Physics.RaycastAll(transform.position, transform.forward, distance, _colMask.value).OrderBy(h => h.distance).ToArray();
			}
			if (hits.Length > 0) {
				List<Transform> hitTransforms = new List<Transform>();
				for (int i = 0; i < hits.Length; i++) {
					RaycastHit hit = hits[i];
					Transform t = hit.collider.transform.RootMinusOne();
					if (!hitTransforms.Contains(t)) {
						IDamageable dmger = GetDamageable(hit.collider);
						if (dmger != null) {
							dmger.Damage(this, hit.point, hit.normal, hit.collider);
							hitTransforms.Add(t);
						}
					}

					if (_spawnOnDestroy) {
						PoolablePrefab.Get(_spawnOnDestroy.clone, hit.point, Quaternion.LookRotation(hit.normal), true);
					}

					// Layer bit test. Example: layer 8 gives mask 256, and the hit counts as
					// penetrable only if bit 256 is set in penetratableLayers.
					int colMask = 1 << hit.collider.gameObject.layer;
					if ((colMask & layers.val.penetratableLayers.value) != colMask || hit.collider.CompareTag(shieldTag.val)) {
						Die(hit.point, hit.normal);
						break;
					}
				}
			} else {
				Die(transform.position + transform.forward * distance, transform.forward);
			}
			// return so it doesn't run the instantaneous raycast
			return;
		}

		// With a single hit, the first hit gets OnHit and then Die. Because Die only records its
		// arguments, this last call sets the death point even if OnHit also called Die.
		RaycastHit singleHit;
		bool hasHit = false;
		if (spherecast) {
			hasHit = Physics.SphereCast(transform.position, castRadius, transform.forward, out singleHit, distance, _colMask.value);
		} else {
			hasHit = Physics.Raycast(transform.position, transform.forward, out singleHit, distance, _colMask.value);
		}
		if (hasHit) {
			Debug.DrawLine(transform.position, singleHit.point, Color.green, 0.1f);
			OnHit(singleHit);
			Die(singleHit.point, singleHit.normal);
		} else {
			Die(transform.position + transform.forward * distance, transform.forward);
		}
	}

	protected void PathRay() {
		RaycastHit hitOut;
		RaycastHit hitIn;
		// The first cast runs along the last tick's movement against _colMask. The second runs the
		// same segment in reverse against _doubleSidedMask.
		bool outOk = Physics.Linecast(lastPos, transform.position, out hitOut, _colMask.value);
		bool inOk = Physics.Linecast(transform.position, lastPos, out hitIn, _doubleSidedMask.value);

		PathCol(outOk, inOk, ref hitOut, ref hitIn);
	}

	protected void PathSphere() {
		RaycastHit hitOut;
		RaycastHit hitIn;
		bool outOk = Physics.SphereCast(lastPos, castRadius, transform.forward, out hitOut, Vector3.Distance(lastPos, transform.position), _colMask.value);
		bool inOk = Physics.SphereCast(transform.position, castRadius, -transform.forward, out hitIn, Vector3.Distance(lastPos, transform.position), _doubleSidedMask.value);

		PathCol(outOk, inOk, ref hitOut, ref hitIn);
	}

	/// <summary>
	/// With shunt false, each collider gets back the layer recorded in Fire. Destroyed colliders
	/// are skipped.
	/// </summary>
	void Shunt(bool shunt = true) {
		if (_colsToIgnore != null) {
			for (int i = 0; i < _colsToIgnore.Length; i++) {
				if (_colsToIgnore[i]) {
					_colsToIgnore[i].gameObject.layer = shunt ? _shuntLayer : _colsToIgnoreLayers[i];
				}
			}
		}
	}

	/// <summary>
	/// Both distances are measured from opposite ends of the segment. Example: an outward hit at 6
	/// and a reverse hit at 3 pick the outward hit, while 2 and 5 pick the reverse hit. A single
	/// hit is used as is.
	/// </summary>
	void PathCol(bool hasHitOut, bool hasHitIn, ref RaycastHit hitOut, ref RaycastHit hitIn) {
		if (hasHitOut) {
			if (!hasHitIn) {
				OnHit(hitOut);
			} else if (hitOut.distance >= hitIn.distance) {
				OnHit(hitOut);
			} else {
				OnHit(hitIn);
			}
		} else if (hasHitIn) {
			OnHit(hitIn);
		}
	}

	void OnCollisionEnter(Collision col) {
		OnHit(col);
	}

	protected void OnHit(Collision col) {
		// With no contact points, the hit is treated as being at the world origin with a forward
		// normal.
		if (col.contacts != null && col.contacts.Length > 0) {
			OnHit(col.collider, col.contacts[0].point, col.contacts[0].normal);
		} else {
			OnHit(col.collider, Vector3.zero, Vector3.forward);
		}
	}

	protected void OnHit(RaycastHit hit) {
		OnHit(hit.collider, hit.point, hit.normal);
	}

	protected void OnHit(Collider col, Vector3 pos, Vector3 normal) {
		// Colliders on the projectile's own layer, such as other projectiles of the same side, are
		// ignored.
		if (col.gameObject.layer == layer) {
			return;
		}

		if (col.CompareTag(shieldTag.val)) {
			Die(pos, normal);
			return;
		}

		// Hitting another projectile costs one hit and kills that projectile. Kill does nothing if
		// it is already dead.
		if (col.CompareTag(prjTag.val)) {
			_wHits--;
			Projectile_View p = col.gameObject.GetComponent<Projectile_View>();
			p.Kill();
		}

		_target = GetDamageable(col);
		bool bounced = false;

		// The ROUNDS_HIT stat is sent at most once per life, and only for player shots. Knockback
		// pushes the target's rigidbody against the surface normal with a random force. Example:
		// min 200, max 500 and a player factor of 2 give 400 to 1000.
		if (_target != null) {
			(_target as IDamageable).Damage(this, pos, normal, col);
			if (!_hasHitDamageable) {
				if (playerID != PlayerID.AI && playerID != PlayerID.NONE) {
					_hitStatsTemp[StatCat.WEAPON] = weaponName;
					_hitStatsTemp[StatCat.ENEMY] = _target.entityName;
					statsMgr.AddStat(StatName.ROUNDS_HIT, 1, playerID, _hitStatsTemp);
				}
				_hasHitDamageable = true;
			}
			Rigidbody r = _target.transform.gameObject.GetComponentInParent<Rigidbody>();
			if (r) {
                float kbFactor = playerID == PlayerID.AI || playerID == PlayerID.NONE ? 1f : knockbackFactor.val;
				r.AddForce(-Random.Range(_minForce * kbFactor, _maxForce * kbFactor) * normal);
			}
		} else if (_bounce && _wBounces > 0) {
			_wBounces--;
			bounced = true;
			if (_postBounceProxRadius > 0f) {
				_wProximityRadius = _postBounceProxRadius;
			}
			Sound.PlayOneShot(_ricochet, transform.position);
			if (_thrust) {
				Transform postBounceAATarget = null;
				if (_postBounceAA) {
					Transform[] t = aa.AutoAim(transform.position, normal, aaRange, _aaAngle, _chassis.transform, _colMask.value, autoaimLayers.val.value, AutoAimMode.SHALLOWEST);
					if (t != null && t.Length > 0 && t[0] != null) {
						postBounceAATarget = t[0];
					}
				}
				if (!_postBounceAA || postBounceAATarget == null) {
					transform.forward = Reflect(transform.forward, normal);
				} else if (postBounceAATarget != null) {
					if (_aaLookAtTarget) {
						transform.LookAt(postBounceAATarget.position);
					}
					_aaTarget = postBounceAATarget;
				}
			}
			if (_rigidbody && mode == ProjectileMode.RIGID) {
				_rigidbody.velocity *= _bounceSpeedFactor;
				if (_thrust) {
					_rigidbody.velocity = Reflect(_rigidbody.velocity, normal);
				}
			}
			speed *= _bounceSpeedFactor;
			_damage *= _bounceDmgFactor;
		}

		// Hits are spent only once bouncing is off or used up. Example: _hits 3 dies on the third
		// hit. A negative _hits never runs out and dies only on a non-penetrable layer. If bounces
		// remain, hitting a damageable target kills the projectile at once, and the else branch
		// below handles that.
		if (!bounced && (!_bounce || _wBounces <= 0)) {
			if (_wHits >= 0) {
				_wHits--;
				if (_wHits <= 0) {
					// The death normal lies halfway between the surface normal and the reverse of
					// the flight direction.
					Die(pos, Vector3.Lerp(normal, -transform.forward, 0.5f));
				}
			} else {
				int colMask = 1 << col.gameObject.layer;
				if ((colMask & layers.val.penetratableLayers.value) != colMask) {
					Die(pos, Vector3.Lerp(normal, -transform.forward, 0.5f));
				} else if (_spawnOnDestroy) {
					PoolablePrefab.Get(_spawnOnDestroy.clone, pos, Quaternion.LookRotation(normal), true);
				}
			}
			if (_ricochets && Random.Range(0f, 1f) <= _ricochetChance) {
				Sound.PlayOneShot(_ricochet, transform.position);
			}
		} else {
			if (_target != null) {
				Die(pos, Vector3.Lerp(normal, -transform.forward, 0.5f));
			}
		}
	}

	protected Vector3 Reflect(Vector3 v, Vector3 n) {
		// Mirrors v across the plane with normal n, which must have unit length. Example: (1,-1,0)
		// reflected on (0,1,0) gives (1,1,0).
		return v - 2f * n * Vector3.Dot(v, n);
	}

	public virtual void Kill() {
		if (!_dead) {
			Die(transform.position, transform.forward);
		}
	}

	private void OnChangeLightmode(LightMode lm) {
		for (int i = 0; i < _lights.Length; i++) {
			_lights[i].enabled = lm == LightMode.FULL;
		}
	}

	Vector3 _posForDeath, _nrmForDeath;
	/// <summary>
	/// Only records the death. Each call before LateUpdate plays the hit sound again and overwrites
	/// the position and normal, so the last call wins.
	/// </summary>
	public void Die(Vector3 pos, Vector3 normal) {
		if (!_dead) {
			Sound.PlayOneShot(_hitSound, pos);
			_dieNextTick = true;
			_posForDeath = pos;
			_nrmForDeath = normal;
		}
	}

	/// <summary>
	/// Deaths are processed after the frame's physics and updates. The delayed repool countdown
	/// uses Time.deltaTime rather than the injected time.
	/// </summary>
	void LateUpdate() {
		if (_dieNextTick) {
			OnDie(_posForDeath, _nrmForDeath, Reflect(transform.forward, _nrmForDeath));
			_dieNextTick = false;
		}
		if (_waitForPool) {
			_wPoolAfterTime -= Time.deltaTime;
			if (_wPoolAfterTime <= 0) {
				RePool();
			}
		}
	}

	/// <summary>
	/// Places the projectile at the impact point facing into the surface and persists FX, then
	/// applies splash. A pooled instance either waits out _wPoolAfterTime with children and lights
	/// hidden, or repools at once. A non-pooled instance is destroyed.
	/// </summary>
	protected virtual void OnDie(Vector3 pos, Vector3 normal, Vector3 reflected) {
		_dead = true;
		transform.position = pos;
		transform.forward = -normal;
		PersistFX();
		if (_splash) {
			Splash(pos, normal, transform, _collider, this, _wSplashRadiusMax, _wSplashRadiusMin, _wSplashDamageFactor, _splashMask, _wSplashForce, _splashFX, _splashFXRadiusFactor, _splashFXCol);
		}
		if (_poolable) {
			if (_wPoolAfterTime > 0) {
				_waitForPool = true;
				for (int i = 0; i < _deactivateOnDeath.Length; i++) {
					_deactivateOnDeath[i].SetActive(false);
				}
				for (int i = 0; i < _lights.Length; i++) {
					_lights[i].gameObject.SetActive(false);
				}
			} else {
				RePool();
			}
		} else {
			UnityEngine.Object.Destroy(gameObject);
		}
	}

	public void PersistFX() {
		for (int i = 0; i < _persistentFx.Length; i++) {
			_persistentFx[i].Persist();
		}
	}

	public static void Splash (Vector3 pos, Vector3 normal, Transform centre, Collider ownerCol, IDamager damager, float maxRad, float minRad, float dmgFactor, int layers, float force, bool fx, float fxRadFactor, Color fxCol) {
		// Colliders beyond the size of the shared buffer are not reported.
		int hitqty = Physics.OverlapSphereNonAlloc(centre.position, maxRad, _splashHits, (int)layers);
		Collider[] hits = Physics.OverlapSphere(centre.position, maxRad, (int)layers);
		for (int i = 0; i < hitqty; i++) {
			Collider col = _splashHits[i];
			if (col != ownerCol) {
				RaycastHit hit;
				// Line of sight is checked from one unit off the surface along the normal, not
				// from the impact point itself.
				Vector3 offsetPos = pos+normal;
				if (CheckSplash(offsetPos, col, ownerCol, layers, out hit)) {
					IDamageable dmger = GetDamageable(col);
					if (dmger != null) {
						// Falloff is linear from the edge of the inner radius, and Lerp clamps it,
						// so anything inside minRad gets the full factor. Example: max 5, min 1
						// and factor 0.5 at a distance of 3 give 0.5 lerped at 2/4, which is 0.25.
						float dist = Vector3.Distance(pos, hit.collider != null ? hit.point : col.bounds.ClosestPoint(pos)) - minRad;
						float size = maxRad-minRad;
						dmger.Damage(damager, Mathf.Lerp(dmgFactor, 0, dist / size), pos, col);
					}
					// Explosion force reaches any rigidbody that passes the line-of-sight check,
					// damageable or not.
					if (col.attachedRigidbody != null) {
						col.attachedRigidbody.AddExplosionForce(force, pos, maxRad);
					}
				}
			}
		}

		if (fx) {
			ExplosionSplashFX _explFX = ExplosionSplashFX.Get(esfx);
			_explFX.transform.position = centre.position;
			_explFX.transform.rotation = UnityEngine.Random.rotation;
			// The effect radius is the factor times the average of the two radii.
			_explFX.Explode(fxRadFactor * (maxRad+minRad) / 2f, fxCol);
		}
		return;
	}

	private static Collider[] _splashHits = new Collider[10000];
	private static bool CheckSplash(Vector3 origin, Collider tgt, Collider ownr, int lyrs, out RaycastHit rh) {
		bool check = Physics.Linecast(origin, tgt.transform.position, out rh, lyrs);
		// Only the owner collider or a shield-tagged collider can block. The target passes if
		// nothing is hit, if the target is the first hit, or if the first hit is anything else.
		return !check || rh.collider == tgt || (rh.collider != ownr && !rh.collider.CompareTag(_shieldTag.val));
	}

	protected static IDamageable GetDamageable(Collider c) {
		// Searches the collider's object and its parents, so any child collider of a damageable
		// counts.
		return Ext_MB_GetInterface.GetInterfaceInParent<IDamageable>(c.gameObject);
	}
}
