/*
 * Drives a modular weapon's visuals and sound. Activation gathers each mesh's WeaponMuzzle
 * transforms into _muzzles and spawns a continuous FX per muzzle; deactivation destroys those FX
 * and releases looped FMOD instances. FireRound copies its arguments into the shared _fd record,
 * then fires every mesh (LINKED) or one rotating mesh (RIPPLE), either at once or through a
 * coroutine that spaces muzzles by _muzzleDelay. Each muzzle takes pooled projectiles, lets an
 * optional modifier replace them, auto-aims, spreads and fires them, and records them for
 * Detonate. soundMode picks when fire sounds play, and Update keeps live sound instances
 * positioned on the weapon.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FMOD.Studio;
using FMODUnity;
using strange.extensions.signal.impl;
using UnityEngine;

public abstract class ModuleWeapon_View : Module_View, IActor_View, IModule_View, IModuleWeapon_View
{

	// ------- PROJECTILE
	[SerializeField]
	protected GameObject _prj;
	private Projectile_View _prjView;
	/// <summary>
	/// Lazily caches the Projectile_View of the _prj prefab, so _prj must be assigned before the
	/// first read.
	/// </summary>
	public Projectile_View prjView
	{
		get
		{
			if (_prjView == null)
				_prjView = _prj.GetComponent<Projectile_View>();
			return _prjView;
		}
	}
	/// <summary>
	/// When greater than zero, Awake asks the projectile pool to pre-fill this many instances of
	/// prjView.
	/// </summary>
	[Tooltip("Pre-pool this number of primary projectiles")]
	[SerializeField]
	private uint _prePoolProjectiles;


	// ------- MUZZLE FLASH
	[SerializeField]
	protected GameObject _muzzleFlash;
	/// <summary>
	/// Instantiated once per muzzle in PostMakeActive and parented to that muzzle; the instances
	/// are warmed up, played and stopped together with firing.
	/// </summary>
	[SerializeField]
	private ContinuousWeaponFX _fxPrefab;
	/// <summary>
	/// Seconds between muzzles of one mesh; any nonzero value routes firing through the
	/// FireMeshDelayed coroutine instead of FireMesh.
	/// </summary>
	[SerializeField]
	protected float _muzzleDelay;


	// ------- CHARGE
	[SerializeField][Header("Charge")]
	private GameObject _chargePrj;
	/// <summary>
	/// Charged shots use _chargePrj, falling back to the normal projectile prefab when none is
	/// assigned.
	/// </summary>
	private GameObject chargePrj { get { return _chargePrj != null ? _chargePrj : _prj; } }
	[SerializeField]
	private ContinuousWeaponFX _chargeFX;


	// ------- AUTOAIM
	[SerializeField][Header("AutoAim")]
	private float _aaAngle = 10;
	public float aaAngle
	{
		get { return _aaAngle; }
	}
	[SerializeField]
	private bool _aaUseProjectileRange;
	/// <summary>
	/// A value of -1 marks the range as not yet read; the first read caches the prefab projectile's
	/// distance.
	/// </summary>
	private float _prjRange = -1;
	private float prjRange
	{
		get 
		{
			if (_prjRange < 0)
				_prjRange = _prj.GetComponent<Projectile_View>().distance;
			return _prjRange;
		}
	}
	[SerializeField]
	private float _aaDistance = 50;
	/// <summary>
	/// Search radius for auto-aim: the projectile's own range when _aaUseProjectileRange is set,
	/// otherwise the serialized _aaDistance.
	/// </summary>
	public virtual float aaDistance 
	{ 
		get 
		{
			if (_aaUseProjectileRange)
				return prjRange;
			else
				return _aaDistance; 
		}
	}
	[SerializeField]
	private AutoAimMode _aaMode = AutoAimMode.SHALLOWEST;
	public AutoAimMode aaMode { get { return _aaMode; } }
	[SerializeField]
	private AutoAimFX _aaFXPrefab;
	//dummy auto aim fx to get "target lock" feeling.
	//what feels better is the difference between two values. if you want low distance inaccuracy, max dummy instances up a bit
	//if you prefer more inaccuracy with distance decrease, keep numbers low.
	[SerializeField]
	private int dummyAimFXInstancesMax;
	/// <summary>
	/// Dummy aim FX fire at aaDistance times this factor; with the defaults that is 50 × 0.5 = 25
	/// units.
	/// </summary>
	[SerializeField]
	private float dummyAimFXDistanceFactor = 0.5f;

	//"local" direction position
	public Transform aaLook
	{
		// Returns the first non-null muzzle in the dictionary's enumeration order, falling back to
		// the weapon's own transform when none exists, for example before PostMakeActive has
		// filled _muzzles.
		get 
		{
			foreach (KeyValuePair<int, List<Transform>> meshMuzzle in _muzzles)
			{
				foreach (Transform muzzle in meshMuzzle.Value)
				{
					if (muzzle != null)
						return muzzle;
				}
			}
			return transform;
		}
	}
	
	[SerializeField]
	private bool _aaFXLookAtTarget = true;
	

	/// <summary>
	/// Holds one FireRound call's arguments, so FireMesh, FireMeshDelayed and FireMuzzle can all
	/// take them as a single parameter.
	/// </summary>
	protected class FireData
	{
		public GameObject prj;
		public float dT;
		public ProjectileData pData;
		public IModuleWeapon_Mediator weapon;
		public IChassis_Mediator chassis;
		public Vector3 initVel;
		public Collider[] ownerCols;
		public PlayerID playerID;
		public ModifyPrj modify;
		public ShuntCollisionLayerSignal onShuntCollisionLayer;
		public Transform[] targets;
	}

	/// <summary>
	/// A single reused instance: every FireRound call overwrites its fields rather than allocating
	/// a new record.
	/// </summary>
	private FireData _fd = new FireData();


	// ------- SOUND
	[SerializeField]
	[Header("Sound")]
	[FMODUnity.EventRef]
	private string _fireSound;
	protected string fireSound { get { return _fireSound; } }
	/// <summary>
	/// Minimum unscaled seconds between plain fire sounds; zero or less turns the throttle off (see
	/// PlayFireSound).
	/// </summary>
	[SerializeField]
	private float _minTimePerSound;
	private float _lastSoundTime;
	[SerializeField]
	[EventRef]
	private string _warmupSound;
	[SerializeField]
	[EventRef]
	private string _cooldownSound;
	[SerializeField]
	[EventRef]
	private string _chargeSound;
	[SerializeField]
	[EventRef]
	private string _chargeFireSound;
	[SerializeField]
	[EventRef]
	private string _overheatSound;


	private ParameterInstance _soundFireRate;


	private EventInstance _warmupSoundInstance;
	/// <summary>
	/// Returns true only for an existing instance whose state is PLAYING; a null instance, and
	/// states such as starting or stopping, return false.
	/// </summary>
	private bool IsPlaying(EventInstance ei)
	{
		if (ei == null)
			return false;

		FMOD.Studio.PLAYBACK_STATE state;
		ei.getPlaybackState(out state);
		return state == FMOD.Studio.PLAYBACK_STATE.PLAYING;
	}

	private EventInstance _chargeSoundInstance;


	/// <summary>
	/// Muzzle transforms keyed by mesh index and rebuilt in PostMakeActive; FireMesh and
	/// ReparentMuzzles use the key to find the matching mesh.
	/// </summary>
	protected Dictionary<int, List<Transform>> _muzzles = new Dictionary<int, List<Transform>>();
	/// <summary>
	/// Index of the next mesh to fire in RIPPLE mode; it wraps to zero after the last mesh.
	/// </summary>
	protected int _currentMesh;
    protected int _muzzleCount;

	private List<ContinuousWeaponFX> fx = new List<ContinuousWeaponFX>();
	private List<Projectile_View> _lastPrjs = new List<Projectile_View>();
	/// <summary>
	/// Static scratch list shared by every weapon view; each FireMuzzle call clears it before use.
	/// </summary>
	private static List<Projectile_View> _tempPrjs = new List<Projectile_View>();

    /// <summary>
    /// When true, FireRound dispatches onShotsFired once per call. A subclass returning false
    /// suppresses that dispatch, but FireMeshDelayed still dispatches its own counts.
    /// </summary>
    protected virtual bool _pushStatsEveryShot { get { return true; } }

    #region Properties
    public int muzzleCount { get { return _muzzleCount; } }

	//set from within view
	public int muzzlesPerMesh { get; private set; }
	
	#region fire mode
	[SerializeField]
	private FireMode _fixedFireMode;
	private FireMode _fireMode = FireMode.LINKED;
	/// <summary>
	/// A serialized fixed mode other than NONE overrides whatever value the setter stored.
	/// </summary>
	public FireMode fireMode
	{
		get
		{
			if (_fixedFireMode == FireMode.NONE)
				return _fireMode;
			else
				return _fixedFireMode;
		}
		set { _fireMode = value; }
	}
	//for the UI
	public virtual float ammoCostFactor
	{
		// LINKED fires every muzzle at once, so cost scales with _muzzleCount. RIPPLE fires one
		// mesh, so cost is muzzles per mesh by integer division: 6 muzzles over 3 meshes gives 2.
		// Any other mode costs 1.
		get
		{
			if (fireMode == FireMode.LINKED)
				return _muzzleCount;
			else if (fireMode == FireMode.RIPPLE)
				return _muzzleCount / meshes.Count;
			else
				return 1;
		}
	}
	public float fireRateFactor
	{
		// RIPPLE spreads one volley across the meshes, so the factor equals meshes.Count (2 meshes
		// give 2). LINKED gives 1 and any other mode gives 0.
		get
		{
			if (fireMode == FireMode.LINKED)
				return 1;
			else if (fireMode == FireMode.RIPPLE)
				return 1 * meshes.Count;
			else
				return 0;
		}
	}
	#endregion

	public DamageCallback dmgCallback { get; set; }
	
	[SerializeField]
	private WeaponSoundMode _soundMode = WeaponSoundMode.ONCE;
	protected WeaponSoundMode soundMode { get { return _soundMode; } }

	private Signal<RoundData> _onShotsFired = new Signal<RoundData>();
	public Signal<RoundData> onShotsFired { get { return _onShotsFired; } }

	/// <summary>
	/// One looped fire event and its "Fire Rate" parameter per mesh index; StartLoopedSound creates
	/// both arrays together, sized to meshCount.
	/// </summary>
	private EventInstance[] _loopedFireSounds;
	private ParameterInstance[] _loopedFirerateParams;

	//save fire rate so that it can be set at sound start
	private float _currentFireRate;
	#endregion

	/// <summary>
	/// Takes the muzzle count under the first ModuleMesh as muzzlesPerMesh; if no ModuleMesh is
	/// found, the value stays 0.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		ModuleMesh[] moduleMeshes = GetComponentsInChildren<ModuleMesh>(true);
		if (moduleMeshes != null && moduleMeshes.Length > 0 && moduleMeshes[0] != null)
			muzzlesPerMesh = moduleMeshes[0].GetComponentsInChildren<WeaponMuzzle>(true).Length;

		if (_prePoolProjectiles > 0)
			Projectile_View.FillPoolAsync(prjView, _prePoolProjectiles);
	}

	/// <summary>
	/// Starts looped sound on requested index mesh.
	/// </summary>
	/// <param name="meshIndex">Index of mesh to play in looped mode.</param>
	protected void StartLoopedSound(int meshIndex)
	{
		//don't allow events that are still lingering to start another event
		if (_loopedFireSounds != null && _loopedFireSounds.Length > meshIndex
			&& IsPlaying(_loopedFireSounds[meshIndex]))
		{
			// An instance that is still playing for this mesh is left alone, so a lingering event
			// is not started a second time.
			return;
		}

		bool createNew = false;
		if (_loopedFireSounds == null)
		{
			_loopedFireSounds = new EventInstance[meshCount];
			createNew = true;
		}
		// If the mesh count changed since the arrays were built, the old instances are released
		// and every instance is recreated at the new size.
		if (_loopedFireSounds.Length != meshCount)
		{
			ReleaseLoopedSounds();
			_loopedFireSounds = new EventInstance[meshCount];
			createNew = true;
		}

		if (createNew)
		{
			// Parameter handles are fetched only when instances are created; reused instances keep
			// the handles they already had.
			_loopedFirerateParams = new ParameterInstance[meshCount];
			//create all event instances as well as each mesh param
			for (int i = 0; i < meshCount; i++)
			{
				_loopedFireSounds[i] = CreateEventInstance(_fireSound);
				_loopedFireSounds[i].getParameter("Fire Rate", out _loopedFirerateParams[i]);
			}
		}

		//play sound
		_loopedFireSounds[meshIndex].start();
		_loopedFireSounds[meshIndex].set3DAttributes(RuntimeUtils.To3DAttributes(meshes[meshIndex]));
		// Applies the rate stored by OnStartFire to all looped parameters, so a newly started
		// instance matches the current fire rate.
		SetSoundFireRate(_currentFireRate);
	}

	/// <summary>
	/// Stops a looped mode sound instance.
	/// </summary>
	/// <param name="meshIndex">Index of mesh to stop.</param>
	private void EndLoopedSound(int meshIndex)
	{
		// Indexes that are out of range, or given before the instances exist, are ignored. The
		// instance is only stopped with a fade-out and kept for StartLoopedSound to restart.
		if (_loopedFireSounds != null && _loopedFireSounds.Length > meshIndex)
		{
			_loopedFireSounds[meshIndex].stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
		}
	}

	/// <summary>
	/// Releases looped mode sound instances.
	/// </summary>
	/// <remarks>
	/// This MUST be called or otherwise FMOD will not release these event 
	/// instances when the weapon is destroyed/deactivated, and they will remain in memory,
	/// causing memory leak.
	/// </remarks>
	private void ReleaseLoopedSounds()
	{
		// Each instance is released and nulled, then the array itself is dropped, so the next
		// StartLoopedSound rebuilds everything.
		if (_loopedFireSounds != null)
		{
			for (int i = 0; i < _loopedFireSounds.Length; i++)
			{
				if (_loopedFireSounds[i] != null)
				{
					_loopedFireSounds[i].release();
					_loopedFireSounds[i].stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
					_loopedFireSounds[i] = null;
				}
			}
			_loopedFireSounds = null;
		}
	}

	/// <summary>
	/// Sets the fire rate on all looped sound instances.
	/// </summary>
	/// <param name="rate">new fire rate</param>
	private void SetSoundFireRate(float rate)
	{
		// Does nothing before any looped instance exists; null handles are skipped.
		if (_loopedFirerateParams != null)
		{
			for (int i = 0; i < _loopedFirerateParams.Length; i++)
			{
				ParameterInstance p = _loopedFirerateParams[i];
				if (p != null)
				{
					p.setValue(rate);
				}
			}
		}
	}
	
	// ---------------------------------------------------------------
	#region Callbacks
	public void OnStartFire(float fireRate, bool discrete)
	{
		// Stored so that looped instances started later by StartLoopedSound receive the same rate.
		_currentFireRate = fireRate;

		for (int i = 0; i < fx.Count; i++)
		{
			fx[i].PlayMain();
		}

		// Subclass hook that runs after the per-muzzle FX have started playing.
		PostStartFire(fireRate, discrete);
	}

	protected virtual void PostStartFire(float fireRate, bool discrete)
	{
	}


	public void OnEndFire()
	{
		// Each mesh's looped sound fades out, then the cooldown sound plays once at the weapon.
		for (int i = 0; i < meshCount; i++)
		{
			//stop any looped sound that is playing
			EndLoopedSound(i);
		}

		Sound.PlayLocal(_cooldownSound, transform);

		// The warmup instance is released and nulled, so the next StartWarmupFX creates a fresh
		// one.
		if (_warmupSoundInstance != null)
		{
			_warmupSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
			_warmupSoundInstance.release();
			_warmupSoundInstance = null;
		}

		for (int i = 0; i < fx.Count; i++)
		{
			fx[i].Stop();
		}

		PostEndFire();
	}

	protected virtual void PostEndFire()
	{
	}


	public void StartWarmupFX()
	{
		for (int i = 0; i < fx.Count; i++)
		{
			fx[i].PlayWarmup();
		}

		// Created lazily and reused across warmups until OnEndFire releases it; the following null
		// check skips playback when no instance was obtained.
		if (_warmupSoundInstance == null)
		{
			_warmupSoundInstance = CreateEventInstance(_warmupSound);
		}

		if (_warmupSoundInstance != null)
		{
			_warmupSoundInstance.start();
			_warmupSoundInstance.set3DAttributes(RuntimeUtils.To3DAttributes(this.gameObject));
		}
	}


	public virtual void OnStartCharge()
	{
		// OnEndCharge only stops this instance, so later charges restart the same one.
		if (_chargeSoundInstance == null)
		{
			_chargeSoundInstance = CreateEventInstance(_chargeSound);
		}

		if (_chargeSoundInstance != null)
		{
			_chargeSoundInstance.start();
			_chargeSoundInstance.set3DAttributes(RuntimeUtils.To3DAttributes(this.gameObject));
		}
	}


	public virtual void OnUpdateCharge(FloatEvent fe)
	{
		//override if need fx/sound
	}


	public virtual void OnEndCharge(float chargeFactor)
	{
		if (_chargeSoundInstance != null)
		{
			_chargeSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
		}
	}
	#endregion

	//clear the refence to the last projectiles fired, since they are no longer primed
	public void Deprime()
	{
		_lastPrjs.Clear();
	}

	//detonate the last projectiles that were fired
	public void Detonate ()
	{
		// Kills every projectile recorded by the most recent FireRound; the list stays filled
		// until the next FireRound or Deprime.
		if (_lastPrjs.Count > 0)
		{
			foreach (Projectile_View prj in _lastPrjs)
			{
				prj.Kill();
			}
		}
	}

	protected virtual void Update()
	{
		if (_warmupSoundInstance != null)
		{
			_warmupSoundInstance.set3DAttributes(RuntimeUtils.To3DAttributes(this.gameObject));
		}
		if (_chargeSoundInstance != null)
		{
			_chargeSoundInstance.set3DAttributes(RuntimeUtils.To3DAttributes(this.gameObject));
		}
		// Looped positions are updated only while the array size still matches meshCount, so
		// indexing stays within both the array and meshes.
		if (_loopedFireSounds != null && _loopedFireSounds.Length == meshCount)
		{
			//looped modes
			for (int i = 0; i < meshCount; i++)
			{
				//update all external sound event systems positions so the follow the player
				_loopedFireSounds[i].set3DAttributes(RuntimeUtils.To3DAttributes(meshes[i]));
			}
		}
	}

	#region fire logic
	public void FireRound(float dT, ProjectileData data, IModuleWeapon_Mediator weapon, IChassis_Mediator chassis, 
		Vector3 initVel, Collider[] ownerCols = null, PlayerID playerID = PlayerID.NONE, ModifyPrj modify = null, ShuntCollisionLayerSignal onShuntCollisionLayer = null, Transform[] targets = null)
    {
		// Charged shots take the charge prefab; all other arguments are copied into the shared _fd
		// record.
		_fd.prj = data.charged ? chargePrj : _prj;
		_fd.dT = dT;
		_fd.pData = data;
		_fd.weapon = weapon;
		_fd.chassis = chassis;
		_fd.initVel = initVel;
		_fd.ownerCols = ownerCols;
		_fd.playerID = playerID;
		_fd.modify = modify;
		_fd.onShuntCollisionLayer = onShuntCollisionLayer;
		_fd.targets = targets;

		// Only projectiles from this call remain eligible for Detonate.
		_lastPrjs.Clear ();

		int meshRounds = 0;
		int prjRounds = 0;
		// LINKED fires every mesh in this call. For example, 2 meshes with no delay give
		// meshRounds 2 and a prjRounds summed over both meshes.
		if (fireMode == FireMode.LINKED)
        {
			for (int i = 0; i < meshes.Count; i++)
            {
				if (_muzzleDelay != 0)
                {
					// With a delay, the coroutine reports its own projectiles through
					// onShotsFired, so this mesh adds nothing to prjRounds.
					StartCoroutine(FireMeshDelayed(i, _fd));
                }
				else
                {
					prjRounds += FireMesh(i, _fd);
				}

				meshRounds++;
			}
        }
		else if (fireMode == FireMode.RIPPLE)
        {
			if (_muzzleDelay != 0)
            {
				StartCoroutine(FireMeshDelayed(_currentMesh, _fd));
			}
			else
            {
				prjRounds += FireMesh(_currentMesh, _fd);
            }

			meshRounds++;
			// RIPPLE moves to the next mesh and wraps, so 3 meshes fire in the order 0, 1, 2, 0,
			// and so on.
			_currentMesh++;
			if (_currentMesh >= meshes.Count)
				_currentMesh = 0;
		}


		// ONCE mode plays a single sound per call; the other modes play their sounds inside
		// FireMesh, FireMeshDelayed or FireMuzzle.
		if (_fireSound != null)
        {
			if(soundMode == WeaponSoundMode.ONCE)
				PlayFireSound(data);
		}


		if (_pushStatsEveryShot)
			onShotsFired.Dispatch(new RoundData(meshRounds, prjRounds));
	}

	/// <summary>
	/// Fires muzzles one at a time, waiting _muzzleDelay seconds after each one and calling
	/// PostFireMesh after each muzzle. It then plays the per-mesh or looped sound and dispatches
	/// the projectile count with meshRounds 0, because FireRound already counted the mesh.
	/// </summary>
	protected virtual IEnumerator FireMeshDelayed(int index, FireData fd)
	{
		int rounds = 0;

		foreach (Transform muzzle in _muzzles[index])
        {
			rounds += FireMuzzle(muzzle, fd);
			PostFireMesh(index);
			yield return new WaitForSeconds(_muzzleDelay);
		}


		if (soundMode == WeaponSoundMode.PER_MESH)
			PlayFireSound(fd.pData ,_muzzles[index][0]);
		else if (soundMode == WeaponSoundMode.LOOP)
			StartLoopedSound(index);

		onShotsFired.Dispatch(new RoundData(0, rounds));
	}

	/// <summary>
	/// Fires every muzzle of the mesh in the same frame. It plays the PER_MESH sound at the first
	/// muzzle, or starts the looped sound at the mesh, runs PostFireMesh once and returns the
	/// projectile total.
	/// </summary>
	protected virtual int FireMesh(int index, FireData fd)
	{
		int rounds = 0;

		foreach (Transform muzzle in _muzzles[index])
        {
			rounds += FireMuzzle(muzzle, fd);
		}

		if (soundMode == WeaponSoundMode.PER_MESH)
			PlayFireSound(fd.pData, _muzzles[index][0]);
		else if (soundMode == WeaponSoundMode.LOOP)
			StartLoopedSound(index);

		PostFireMesh(index);

		return rounds;
	}

	/// <summary>
	/// Spawns pData.projectiles pooled copies at the muzzle pose and passes them through the
	/// optional modifier. It then auto-aims, spreads and fires each one, adds a pooled muzzle flash
	/// and returns how many projectiles were fired.
	/// </summary>
	private int FireMuzzle(Transform muzzle, FireData fd)
    {
		_tempPrjs.Clear();
		for (int j = 0; j < fd.pData.projectiles; j++)
		{
			Projectile_View prj = Projectile_View.Get(fd.prj.GetComponent<Projectile_View>(), muzzle.position, muzzle.rotation);
			prj.muzzle = muzzle;

			_tempPrjs.Add(prj);
		}
		// The modifier may return a different list, which replaces the shared scratch list and
		// sets the count returned below.
		if (fd.modify != null)
			_tempPrjs = fd.modify(_tempPrjs, fd.pData, fd.dT);

		//instantiate the projectiles
		for (int j = 0; j < _tempPrjs.Count; j++)
		{
			Projectile_View prj = _tempPrjs[j];

			AutoAim(prj, fd.targets);
			if (fd.pData.fireCone != 0)
			{
				// Spread is applied after auto-aim: each axis gets a random rotation built from a
				// quarter of fireCone.
				prj.transform.Rotate(new Vector3(Rand.GUs(0, fd.pData.fireCone/4), Rand.GUs(0, fd.pData.fireCone / 4), Rand.GUs(0, fd.pData.fireCone / 4)));
			}

			prj.dT = fd.dT;
			//if shunt signal was not created, fire normally. 
			if (fd.onShuntCollisionLayer == null)
            {
				prj.Fire(fd.pData, fd.initVel, fd.weapon, fd.chassis, fd.ownerCols, dmgCallback, fd.playerID, null);
			}
			//else, fire with shunt signal
			else
            {
				prj.Fire(fd.pData, fd.initVel, fd.weapon, fd.chassis, fd.ownerCols, dmgCallback, fd.playerID, fd.onShuntCollisionLayer.Dispatch);
			}
			if (soundMode == WeaponSoundMode.PER_PRJ)
				PlayFireSound(fd.pData, muzzle);
			// Recorded so Detonate can kill the projectile later.
			_lastPrjs.Add(prj);
		}
		
		if (_muzzleFlash != null)
		{
			GameObject muzzleFlash = PoolablePrefab.Get(_muzzleFlash, muzzle.position, muzzle.rotation);
			// Parented to the weapon's parent rather than to the muzzle.
			muzzleFlash.transform.parent = transform.parent;
		}
		if (soundMode == WeaponSoundMode.PER_MUZZLE)
			PlayFireSound(fd.pData, muzzle);

		// Uses the count after modification, so a modifier that adds or removes projectiles
		// changes the reported rounds.
		return _tempPrjs.Count;
    }

    #endregion
    protected void PlayFireSound(ProjectileData data, Transform mesh = null)
    {
		// Charged shots always play the charge sound with their charge factor and skip the
		// throttle. Other shots play only in LOOP mode, when no throttle is set, or once
		// _minTimePerSound has passed: with 0.1 and a sound at 5.0 s, the next can play at 5.1 s.
		if (data.charged && _chargeFireSound != null)
			Sound.PlayLocal(_chargeFireSound, mesh == null? transform : mesh, "Charge", data.chargeFactor);
		else if (soundMode == WeaponSoundMode.LOOP || _minTimePerSound <= 0 || Time.unscaledTime >= _lastSoundTime + _minTimePerSound)
		{
			Sound.PlayLocal(_fireSound, mesh == null ? transform : mesh);
			_lastSoundTime = Time.unscaledTime;
		}
	}
	protected virtual void PostFireMesh(int meshIndex)
	{
	}
	
	/// <summary>
	/// Picks one random entry of targets for each projectile. A null entry still shows the aim FX,
	/// fired straight out to aaDistance, but does not steer the projectile.
	/// </summary>
	protected void AutoAim(Projectile_View prj, Transform[] targets)
    {
		if (targets != null)
        {
			Transform target = targets[UnityEngine.Random.Range(0, targets.Length)];

			// auto-aim VFX
			if (_aaFXPrefab)
			{
				AutoAimFX fx = GameObject.Instantiate(_aaFXPrefab, prj.transform.position, prj.transform.rotation) as AutoAimFX;
				if (target == null)
					fx.Fire(aaDistance, prj.muzzle);
				else
				{
					if(_aaFXLookAtTarget)
						fx.transform.LookAt(target);
					fx.Fire(target.position, prj.muzzle);
				}

				// Adds a random number of extra FX, bounded by dummyAimFXInstancesMax, aimed at a
				// shortened distance.
				for (int i = 0; i < UnityEngine.Random.Range(0, dummyAimFXInstancesMax+1); i++)
                {
					AutoAimFX fxdummy = GameObject.Instantiate(_aaFXPrefab, prj.transform.position, prj.transform.rotation) as AutoAimFX;
					fxdummy.Fire(aaDistance * dummyAimFXDistanceFactor, prj.muzzle);
				}
			}

			// Steering happens only for a real target, with aaDistance passed on as the range.
			if (target != null && prj != null)
				prj.AutoAim(target, aaDistance);
		}
	}

	// ---------------------------------------------------------------
	protected override void PostMakeActive()
	{
		base.PostMakeActive();
		// Rebuilt on every activation; a mesh with no WeaponMuzzle throws, so every mesh needs at
		// least one muzzle.
		_muzzles.Clear();
        _muzzleCount = 0;

		for (int i = 0; i < meshes.Count; i++)
		{
			_muzzles.Add(i, new List<Transform>());
			bool firePointFound = false;
			foreach (WeaponMuzzle muzzle in meshes[i].GetComponentsInChildren<WeaponMuzzle>())
			{
				_muzzles[i].Add(muzzle.transform);
				firePointFound = true;
				_muzzleCount++;
			}
			if (!firePointFound)
				throw new MissingComponentException("Weapon mesh " + meshes[i].name + " has no muzzle(s)");
		}

		// One FX instance per muzzle, parented so it follows that muzzle.
		if (_fxPrefab)
		{
			int muzzleIndex = 0;
			foreach (KeyValuePair<int, List<Transform>> meshMuzzle in _muzzles)
			{
				foreach (Transform muzzle in meshMuzzle.Value)
				{
					ContinuousWeaponFX fx_instance = GameObject.Instantiate(_fxPrefab, muzzle.position, muzzle.rotation) as ContinuousWeaponFX;
					fx_instance.transform.parent = muzzle;
					fx.Add(fx_instance);
					muzzleIndex++;
				}
			}
		}
	}

	/// <summary>
	/// Destroys the per-muzzle FX and releases the looped FMOD instances, so neither lingers after
	/// deactivation.
	/// </summary>
	protected override void PostMakeInactive()
	{
		base.PostMakeInactive();
		foreach (ContinuousWeaponFX fx_instance in fx)
		{
			fx_instance.Stop();
			Destroy(fx_instance.gameObject);
		}
		fx.Clear();

		ReleaseLoopedSounds();
	}

	/// <summary>
	/// With no parent given, each muzzle returns under the mesh whose index keys its list;
	/// otherwise every muzzle moves under newParent.
	/// </summary>
	public void ReparentMuzzles(Transform newParent = null)
	{
		foreach (KeyValuePair<int, List<Transform>> meshMuzzle in _muzzles)
		{
			foreach (Transform muzzle in meshMuzzle.Value)
			{
				if (newParent == null)
					muzzle.parent = meshes[meshMuzzle.Key].transform;
				else
					muzzle.parent = newParent;
			}
		}
	}


	/// <summary>
	/// Plays the overheat sound once per mesh when overheating starts; false does nothing.
	/// </summary>
	public void OnOverheat(bool overheat)
	{
		if (overheat)
		{
			foreach (GameObject mesh in meshes)
			{
				Sound.PlayLocal(_overheatSound, mesh.transform);
			}
		}
	}
}
