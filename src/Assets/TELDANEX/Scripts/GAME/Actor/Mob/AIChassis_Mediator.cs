/*
 * Drives an AI-controlled mob chassis. It connects an AI agent, which talks to it through
 * IAIInterface, to the chassis input, rigidbody, hull and inventory modules, and to injected
 * settings and managers. Start registers listeners, gathers renderers, hands this object to the
 * IAgentView and starts the AIUpdate coroutine. The agent's setters only store thrust, rotation,
 * force and torque states; each coroutine tick applies them, scaled by the tick length. Damage
 * reported by the equipped hull is recorded into the hits list, and Die either destroys the mob at
 * once or passes death handling to the hull.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using strange.extensions.injector.api;

/// <summary>
/// Implementing IDamager lets the mob name itself as the damager of its own death explosion, which
/// PreDestroy passes to Projectile_View.Splash.
/// </summary>
public class AIChassis_Mediator : Chassis_Mediator<IAIChassis_Model,AIChassis_View>,  IAIInterface, IDamagerBase, IDamager
{
	#region Injection

	[Inject (GApp.bQUITTING)]
	public ISetting<bool> _isQuitting { get; set; }

	[Inject (SPerf.fAI_RATE)]
	public ISetting<float> _aiRate { get; set; }

	[Inject (SWorld.lENEMY_VIS_LAYERS)]
	public ISetting<LayerMask> _visLayers { get; set; }

	[Inject (SWorld.lENEMY_AVOID_LAYERS)]
	public ISetting<LayerMask> _avoidLayers{ get; set; }

	[Inject (SWorld.sPLAYER_LAYER)]
	public ISetting<string> _playerLayerName { get; set; }

	[Inject (SWorld.sSHUNT_LAYER)]
	public ISetting<string> _shuntLayerName { get; set; }

	[Inject (SWorld.PROJECTILE_LAYERS)]
	public ISetting<ProjectileLayers> _dmgLayers { get; set; }

	[Inject]
	public ISetting<Dictionary<PlayerID,ICameraController>> _camCtrls  { get; set; }

	[Inject (WorldFactor.ENEMY_STUN_CHANCE)]
	public ISetting<float> _worldStunChance { get; set; }

	[Inject (WorldFactor.ENEMY_STUN_TIME_MIN)]
	public ISetting<float> _worldStunMin { get; set; }

	[Inject (WorldFactor.ENEMY_STUN_TIME_MAX)]
	public ISetting<float> _worldStunMax { get; set; }

	[Inject (WorldFactor.ENEMY_HEALTH)]
	public ISetting<float> _healthFactor { get; set; }

	[Inject]
	public IMusicMgr _musicMgr { get; set; }

	[Inject]
	public IStatsMgr _statsMgr { get; set; }

	[Inject]
	public ISetting<Dictionary<PlayerID,IPlayer_Mediator>> _players  { get; set; }

	[Inject (SPerf.fDRAW_DISTANCE)]
	public ISetting<float> _drawDistance { get; set; }

	/// <summary>
	/// The setter adds OnChangeLightmode to the setting's onChange each time it runs, and
	/// PreDestroy removes it.
	/// </summary>
	[Inject (SPerf.eLIGHTMODE)]
	public ISetting<LightMode> lightMode {
		get {
			return _lightMode;
		}
		set {
			_lightMode = value;
			_lightMode.onChange.AddListener (OnChangeLightmode);
		}
	}

	private void OnChangeLightmode (LightMode lm)
	{
		view.OnChangeLightmode (lm);
	}

	/// <summary>
	/// Reads _healthFactor.val rather than the argument. Start calls it once by hand so the model
	/// gets the factor before any change fires.
	/// </summary>
	private void OnChangeHealthFactor (float hf)
	{
		model.healthFactor = _healthFactor.val;
	}

	#endregion

	/// <summary>
	/// The chassis input cast to IAIInput in PostSetupInput; it stays null if the input is not an
	/// IAIInput. All thrust, torque, boost and fire commands go through it.
	/// </summary>
	IAIInput _output;

	bool _enginePaused = false;

	/// <summary>
	/// Set by Fire1/Fire2 so the next AIUpdate tick calls EndFire, which turns a single shot into a
	/// press lasting about one AI tick.
	/// </summary>
	bool _fire1SingleState = false;
	bool _fire2SingleState = false;

	/// <summary>
	/// Only renderers enabled at Start are kept, so a renderer disabled on purpose stays off when
	/// the visibility toggle turns the rest back on.
	/// </summary>
	Renderer[] _renderers;

	ISetting<LightMode> _lightMode;

	/// <summary>
	/// The room the mob was placed in; Destruct reports the death to it.
	/// </summary>
	Room _spawnRoom;

	#region Combat

	DamageCallback IDamager.onDamageOther
	{
		get{ return null;}
	}

	/// <summary>
	/// The getter always reports AI; the setter writes the model, but this getter never reads that
	/// value back.
	/// </summary>
	public override PlayerID playerID {
		get {
			return PlayerID.AI;
		}

		set {
			model.playerID = value;
		}
	}

	public override string kObjName {
		get {
			if (string.IsNullOrEmpty (view.nameOverride)) {
				return base.kObjName;
			} else {
				return view.nameOverride;
			}
		}
	}

	#endregion

	/// <summary>
	/// An optional AIDriver on the same GameObject gets the injection binder and the same IAIInput,
	/// so it can drive the chassis directly.
	/// </summary>
	protected override void PostSetupInput ()
	{
		base.PostSetupInput ();

		_output = input as IAIInput;

		AIDriver driver = GetComponent<AIDriver> ();
		if (driver != null) {
			driver.Inject (injectionBinder);
			driver.SetOutput (_output);
		}
	}

	/// <summary>
	/// The health factor is applied before anything reads health. The coroutine starts last, after
	/// _renderers exists, because AIUpdate indexes it.
	/// </summary>
	void Start ()
	{
		_healthFactor.onChange.AddListener (OnChangeHealthFactor);
		OnChangeHealthFactor (_healthFactor.val);
		
		if (view.room != null) {
			_spawnRoom = model.room = view.room;
			_spawnRoom.OnMobSpawned (this);
		}

		List<Renderer> r = new List<Renderer> ();

		foreach (Renderer re in GetComponentsInChildren<Renderer>(true)) {
			if (re.enabled)
				r.Add (re);
		}

		_renderers = r.ToArray ();

		OnChangeLightmode (_lightMode.val);
		
		// setup agent
		Ext_MB_GetInterface.GetInterface<IAgentView> (gameObject).Init (this);
		
		StartCoroutine (AIUpdate ());
	}

	/// <summary>
	/// Unless the app is quitting, the mob explodes where it stands, using the enemy projectile
	/// collision layers and half the explosion radius as the second radius, then clears its damage
	/// canvas. The listeners are removed afterwards so the settings keep no reference to a
	/// destroyed object.
	/// </summary>
	protected override void PreDestroy ()
	{
		if (!_isQuitting.val) {
			Projectile_View.Splash (transform.position, transform.forward, transform, null, this, view.explosionRadius,
                view.explosionRadius * 0.5f, 1f, (int)_dmgLayers.val.enemyPrjCol, view.explosionForce, true, 1f, Color.white);
			
			view.ClearDamageCanvas ();
		}

		if (lightMode != null) {
			lightMode.onChange.RemoveListener (OnChangeLightmode);
		}

		if (_healthFactor != null) {
			_healthFactor.onChange.RemoveListener (OnChangeHealthFactor);
		}
	}

	/// <summary>
	/// The hull, engine and weapon hooks must be registered here, after the inventory exists, or
	/// _hull and _eng would never be set.
	/// </summary>
	protected override void PostGetInventory ()
	{
		base.PostGetInventory ();
		
		inventory.onEquipHull.AddListener (OnEquipHull);
		inventory.postDequipHull.AddListener (OnDequipHull);
		inventory.onEquipEngine.AddListener (OnEquipEngine);
		inventory.postEquipPrimary.AddListener (PostEquipWeapon);
		inventory.postEquipSecondary.AddListener (PostEquipWeapon);
		inventory.onDequipPrimary.AddListener (OnDequipWeapon);
		inventory.onDequipSecondary.AddListener (OnDequipWeapon);
	}

	IModuleEngine_Mediator _eng;

	/// <summary>
	/// Copies the current sound flag to the new engine, because the soundEnabled setter only
	/// reaches an engine that is already equipped.
	/// </summary>
	void OnEquipEngine (IModule_Mediator mod, int itemSlots, bool hullEquipping)
	{
		_eng = mod as IModuleEngine_Mediator;
		_eng.soundEnabled = soundEnabled;
	}

	/// <summary>
	/// Muzzles move under the view's weapon mesh so shots come from the visible model. Projectiles
	/// are pre-pooled as the view asks.
	/// </summary>
	void PostEquipWeapon (IModule_Mediator mod, int slot, bool hullEquipping)
	{
		IModuleWeapon_Mediator w = mod as IModuleWeapon_Mediator;

		w.ReparentMuzzles (view.weaponMesh);
		w.PrePoolPrj (view.prePoolProjectiles);
	}

	/// <summary>
	/// Detaches the muzzles from the weapon mesh when a weapon is removed.
	/// </summary>
	void OnDequipWeapon (IModule_Mediator mod, int slot, bool hullEquipping)
	{
		IModuleWeapon_Mediator w = mod as IModuleWeapon_Mediator;
		
		w.ReparentMuzzles (null);
	}

	/// <summary>
	/// Runs once every 1/_aiRate seconds, and the rate is re-read each tick. For example, at rate
	/// 10, dT is 0.1, so ForceState((0,50,0)) becomes AddForce((0,5,0)) every 0.1 s. Rotation and
	/// thrust states are passed to _output with the same dT.
	/// </summary>
	IEnumerator AIUpdate ()
	{
		while (true) {
			float dT = 1f / _aiRate.val;
			
			// A single shot fired since the last tick is ended here, so it stays held for at most
			// one interval.
			if (_fire1SingleState) {
				_output.EndFire1 (dT);
				_fire1SingleState = false;
			}

			if (_fire2SingleState) {
				_output.EndFire2 (dT);
				_fire2SingleState = false;
			}

			// handle perf
			bool vis = Vector3.Distance (playerPos, transform.position) < _drawDistance.val;

			// Renderers and physics change only when visibility flips, not on every tick.
			if (vis != _visible) {
				_visible = vis;

				int i = 0;

				while (i < _renderers.Length) {
					_renderers [i].enabled = _visible;

					++i;
				}

				// Out of draw distance, the rigidbody is stopped, put to sleep and made kinematic,
				// so hidden mobs neither drift nor cost physics time; forceRigidbodyOn opts out.
				if (!view.forceRigidbodyOn) {
					if (!vis) {
						rb.velocity = Vector3.zero;
						rb.angularVelocity = Vector3.zero;
						rb.Sleep ();
						rb.isKinematic = true;
					} else {
						rb.isKinematic = false;
						rb.WakeUp ();
					}
				}
			}

			// While hidden and not forced, stored states are kept but not applied, so movement
			// resumes when the mob becomes visible again.
			if (_visible || view.forceRigidbodyOn) {
				if (!_enginePaused)  {
					_output.Thrust (_thrustState, dT);
					_output.Torque (_aVelState, dT);
				}

				if (_forcingWorld) {
					rb.AddForce (_forceWorldState * dT);
				}

				if (_forcingLocal) {
					rb.AddRelativeForce (_forceLocalState * dT);
				}
				
				if (_torquingWorld) {
					rb.AddTorque (_torqueWorldState * dT);
				}

				if (_torquingLocal) {
					rb.AddRelativeTorque (_torqueLocalState * dT);
				}
			}

			yield return new WaitForSeconds (dT);
		}
	}

	#region IAIInterface implementation

	#region SELF INFO
	public Room room {
		get {
			return model.room;
		}
	}
	
	public float health {
		get {
			return model.health;
		}
	}
	
	public float maxHealth  {
		get {
			return model.maxHealth;
		}
	}

	/// <summary>
	/// Scales the engine speed by 100, e.g. a speed of 3 gives a maxThrust of 300.
	/// </summary>
	public float maxThrust {
		get {
			return inventory.activeEngine.speed * 100;
		}
	}

	public float maxAVel {
		get {
			return inventory.activeEngine.aVel;
		}
	}

	private Vector3 _thrustState = Vector3.zero;

	public Vector3 thrustState {
		get {
			return _thrustState;
		}
	}

	/// <summary>
	/// With no hull equipped, the mob reads as not invincible and setting the flag has no effect.
	/// </summary>
	public bool invincible {
		get {
			if (_hull != null) {
				return _hull.invincible;
			} else {
				return false;
			}
		}
		set {
			if (_hull != null) {
				_hull.invincible = value;
			}
		}
	}

	/// <summary>
	/// Exposed to the agent as a shared list; nothing in this class adds to it.
	/// </summary>
	List<IAIInterface> _swarm = new List<IAIInterface> ();

	public List<IAIInterface> swarm {
		get {
			return _swarm;
		}
	}

	public Transform hullMesh {
		get {
			return view.hullMesh;
		}
	}

	public Transform weaponMesh {
		get {
			return view.weaponMesh;
		}
	}

	public Transform specialMesh {
		get {
			return view.specialMesh;
		}
	}

	/// <summary>
	/// Appended by OnDamaged for every hit; this class never clears it.
	/// </summary>
	List<MobHitData> _hits = new List<MobHitData> ();

	public List<MobHitData> hits {
		get {
			return _hits;
		}
	}

	private bool _hasDestructed = false;

	public bool hasDestructed {
		get {
			return _hasDestructed;
		}
		private set {
			_hasDestructed = value;
		}
	}
	
	private bool _hasDied = false;

	public bool hasDied {
		get {
			return _hasDied;
		}
		set {
			_hasDied = value;
		}
	}
	
	/// <summary>
	/// Inverts model.isAlive, so isDead = true marks the model not alive.
	/// </summary>
	public bool isDead {
		get {
			return !model.isAlive;
		}
		set {
			model.isAlive = !value;
		}
	}

	public bool hasBeenHit {get;set;}
	public bool hasBeenHitByPlayer {get;set;}
	public bool friendWasHitByPlayer {get;set;}
	public PlayerID lastPlayerHitBy {get; private set;}
	public PlayerID lastHitBy {get; private set;}
	public PlayerID friendLastPlayerHitBy {get;private set;}

	private bool _isAlert = false;

	/// <summary>
	/// The music manager's alert count changes only on a real transition: setting true twice adds 1
	/// once, and a later false subtracts 1.
	/// </summary>
	public bool isAlert {
		get {
			return _isAlert;
		}
		set {
			_isAlert = value;

			if (_wasAlert != _isAlert) {
				_musicMgr.AddAlertEnemy (_isAlert ? 1 : -1);
			}

			_wasAlert = value;
		}
	}

	public int enemiesAlert {
		get {
			return _musicMgr.enemiesAlert;
		}
	}

	private bool _wasAlert = false;
	private bool _soundEnabled = false;

	/// <summary>
	/// Forwards the flag to the equipped engine; OnEquipEngine copies it to engines fitted later.
	/// </summary>
	public bool soundEnabled {
		get {
			return _soundEnabled;
		} set {
			_soundEnabled = value;
			
			if (_eng != null) {
				_eng.soundEnabled = value;
			}
		}
	}

	#endregion

	#region CANNED SENSORS
	public bool canSeePlayer {get;private set;}

	bool _visible = true;

	public bool canHearPlayer {get;private set;}
	
	List<RaycastHit> _proxSensorHits = new List<RaycastHit>();
	
	public List<RaycastHit> proximitySensorHits {
		get {
			return _proxSensorHits;
		}
	}

	#endregion

	#region PLAYER SENSORS
	/// <summary>
	/// Every player sensor reads PlayerID.ONE from the injected player dictionary.
	/// </summary>
	public Vector3 playerPos {
		get {
			return _players.val[PlayerID.ONE].pos;
		}
	}

	public Vector3 playerVel {
		get {
			return _players.val[PlayerID.ONE].vel;
		}
	}

	public Vector3 playerAVel  {
		get {
			return _players.val[PlayerID.ONE].aVel;
		}
	}

	public Vector3 playerFwd {
		get {
			return _players.val[PlayerID.ONE].fwd;
		}
	}

	public Vector3 playerUp {
		get {
			return _players.val[PlayerID.ONE].up;
		}
	}

	public Vector3 playerRight {
		get {
			return _players.val[PlayerID.ONE].right;
		}
	}

	public Quaternion playerRot {
		get {
			return _players.val[PlayerID.ONE].rot;
		}
	}

	public float playerHealth {
		get {
			return _players.val[PlayerID.ONE].chassisModel.health;
		}
	}

	public float playerMaxHealth {
		get {
			return _players.val[PlayerID.ONE].chassisModel.maxHealth;
		}
	}
	
	public float playerVolume {
		get {
			return 1.0f;
		}
	}

	public float lastTimePlayerFired1 {
		get {
			return _players.val[PlayerID.ONE].lastTimeFired1;
		}
	}

	public float lastTimePlayerFired2 {
		get {
			return _players.val[PlayerID.ONE].lastTimeFired2;
		}
	}
	#endregion

	#region INPUT

	// POSITION
	public void SetThrustState (Vector3 thrust)
	{
		// Only stored here; AIUpdate passes it to _output.Thrust on each visible, unpaused tick.
		_thrustState = thrust;
	}

	// ROTATION
	private Vector3 _aVelState = Vector3.zero;

	/// <summary>
	/// Stored and applied through _output.Torque by AIUpdate, like thrust.
	/// </summary>
	public void RotateState (Vector3 aVel)
	{
		_aVelState = aVel;
	}

	// USE WEAPON
	public void BoostState (bool on)
	{
		// Unlike thrust, boost reaches _output at once, using the fixed timestep as its delta.
		if (on)
			_output.StartBoost(time.fixedDeltaTime);
		else
			_output.EndBoost(time.fixedDeltaTime);
	}

	/// <summary>
	/// Pausing stops only thrust and rotation; world and local force and torque states are still
	/// applied.
	/// </summary>
	public void EnginePauseState (bool on)
	{
		_enginePaused = on;
	}

	public void Fire1State (bool on)
	{
		if (on)
			_output.StartFire1(time.fixedDeltaTime);
		else
			_output.EndFire1(time.fixedDeltaTime);
	}

	/// <summary>
	/// Starts firing now; AIUpdate ends it on its next tick.
	/// </summary>
	public void Fire1 ()
	{
		Debug.Log ("AI Interface: FIRE 1");
		_output.StartFire1 (time.fixedDeltaTime);
		_fire1SingleState = true;
	}

	public void Fire2State (bool on)
	{
		if (on)
			_output.StartFire2(time.fixedDeltaTime);
		else
			_output.EndFire2(time.fixedDeltaTime);
	}
	
	public void Fire2 ()
	{
		Debug.Log ("AI Interface: FIRE 2");
		_output.StartFire2 (time.fixedDeltaTime);
		_fire2SingleState = true;
	}

	private Vector3 _forceLocalState = Vector3.zero;
	private Vector3 _forceWorldState = Vector3.zero;

	private bool _forcingWorld = false;
	private bool _forcingLocal = false;

	// BUMP
	public void ForceState (Vector3 force)
	{
		// An exactly zero vector turns the world force off; any other vector is applied every tick
		// until it is replaced.
		_forceWorldState = force;
		_forcingWorld = !(force.sqrMagnitude == 0);
	}

	/// <summary>
	/// Same as ForceState, but the force is applied in the mob's local space.
	/// </summary>
	public void ForceStateRelative (Vector3 force)
	{
		_forceLocalState = force;
		_forcingLocal = !(force.sqrMagnitude == 0);
	}

	private Vector3 _torqueWorldState = Vector3.zero;
	private Vector3 _torqueLocalState = Vector3.zero;
	
	private bool _torquingWorld = false;
	private bool _torquingLocal = false;

	/// <summary>
	/// World torque, applied every tick until set to exactly zero.
	/// </summary>
	public void TorqueState (Vector3 torque)
	{
		_torqueWorldState = torque;
		_torquingWorld = !(torque.sqrMagnitude == 0);
	}

	/// <summary>
	/// Local torque, applied every tick until set to exactly zero.
	/// </summary>
	public void TorqueStateRelative (Vector3 torque)
	{
		_torqueLocalState = torque;
		_torquingLocal = !(torque.sqrMagnitude == 0);
	}

	#endregion

	#region PLAYER COMBAT SENSORS

	/// <summary>
	/// The result is reset first, so a failed poll clears an earlier sighting. The player must be
	/// alive and interacting. The view check passes when the player is inside proxRange (if it is
	/// positive), when visionAngle is negative, or when the player lies within visionAngle of
	/// forward; e.g. angle 30, player 40° off, proxRange 10 at distance 8 still passes. A raycast
	/// up to visionRange must then hit something sharing the player's RootMinusOne transform.
	/// </summary>
	public bool PollSeePlayer (float visionRange, float visionAngle = -1, float proxRange = -1)
	{
		canSeePlayer = false;
		
		IChassis_Mediator p = _players.val[PlayerID.ONE];
		
		if (p.isAlive && p.isInteracting) {
			// if we are in the prox, don't need to be really aimed
			if ((proxRange > 0 && Vector3.Distance (transform.position, playerPos) <= proxRange) || (visionAngle < 0 || (Vector3.Angle (transform.forward, playerPos - transform.position) < visionAngle))) {
				RaycastHit hit;
			
				if (Physics.Raycast (transform.position, playerPos - transform.position, out hit, visionRange, _visLayers.val.value) && hit.collider.transform.RootMinusOne() == p.gameObject.transform.RootMinusOne()) { 
					canSeePlayer = true; 
				}
			}
		}
			
		return canSeePlayer;
	}

	public bool PollHearPlayer (float sensitivity)
	{
		return canHearPlayer;
	}

	#endregion

	#region PROXIMITY SENSORS

	/// <summary>
	/// Clears and refills the same list on each call, so callers should copy results they keep. Ray
	/// counts: 8 for OMNI and BACK, 6 for ALL, 4 for FRONT_HORIZONTAL, 1 for FORWARD_ONLY and
	/// DOWN_ONLY; any other density returns an empty list. Diagonal directions are sums of axes.
	/// </summary>
	public List<RaycastHit> PollProximitySensor (SensorDensity density, float range)
	{
		_proxSensorHits.Clear ();

		if (density == SensorDensity.OMNI) {
			Raycast (transform.forward + transform.right, range, _avoidLayers.val, _proxSensorHits);
			Raycast (transform.forward - transform.right, range, _avoidLayers.val, _proxSensorHits);
			Raycast (transform.right, range, _avoidLayers.val, _proxSensorHits);
			Raycast (-transform.right, range, _avoidLayers.val, _proxSensorHits);
			Raycast (transform.up, range, _avoidLayers.val, _proxSensorHits);
			Raycast (-transform.up, range, _avoidLayers.val, _proxSensorHits);
			Raycast (transform.up + transform.forward, range, _avoidLayers.val, _proxSensorHits);
			Raycast (-transform.up + transform.forward, range, _avoidLayers.val, _proxSensorHits);
		} else if (density == SensorDensity.BACK) {
			Raycast (-transform.forward + transform.right, range, _avoidLayers.val, _proxSensorHits);
			Raycast (-transform.forward - transform.right, range, _avoidLayers.val, _proxSensorHits);
			Raycast (transform.right, range, _avoidLayers.val, _proxSensorHits);
			Raycast (-transform.right, range, _avoidLayers.val, _proxSensorHits);
			Raycast (transform.up, range, _avoidLayers.val, _proxSensorHits);
			Raycast (-transform.up, range, _avoidLayers.val, _proxSensorHits);
			Raycast (transform.up - transform.forward, range, _avoidLayers.val, _proxSensorHits);
			Raycast (-transform.up - transform.forward, range, _avoidLayers.val, _proxSensorHits);
		} else if (density == SensorDensity.FORWARD_ONLY) {
			Raycast (transform.forward, range, _avoidLayers.val, _proxSensorHits);
		} else if (density == SensorDensity.DOWN_ONLY) {
			Raycast (-transform.up, range, _avoidLayers.val, _proxSensorHits);
		} else if (density == SensorDensity.FRONT_HORIZONTAL) {
			Raycast (transform.forward + transform.right, range, _avoidLayers.val, _proxSensorHits);
			Raycast (transform.forward - transform.right, range, _avoidLayers.val, _proxSensorHits);
			Raycast (transform.right, range, _avoidLayers.val, _proxSensorHits);
			Raycast (-transform.right, range, _avoidLayers.val, _proxSensorHits);
		} else if (density == SensorDensity.ALL) {
			Raycast (transform.forward, range, _avoidLayers.val, _proxSensorHits);
			Raycast (-transform.forward, range, _avoidLayers.val, _proxSensorHits);
			Raycast (transform.up, range, _avoidLayers.val, _proxSensorHits);
			Raycast (-transform.up, range, _avoidLayers.val, _proxSensorHits);
			Raycast (transform.right, range, _avoidLayers.val, _proxSensorHits);
			Raycast (-transform.right, range, _avoidLayers.val, _proxSensorHits);
		}

		return _proxSensorHits;
	}

	/// <summary>
	/// Adds a hit only when it is not on a rigidbody tagged EnemiesNoAvoid, so those mobs are not
	/// steered around. Hits draw a red debug line and misses a blue one. Returns whether a hit was
	/// added.
	/// </summary>
	private bool Raycast (Vector3 dir, float range, LayerMask layers, List<RaycastHit> hits)
	{
		RaycastHit hit;
		if (Physics.Raycast (transform.position, dir, out hit, range, layers.value)) {
			if (hit.rigidbody != null && hit.rigidbody.CompareTag ("EnemiesNoAvoid")) {
				return false;
			}

			hits.Add (hit);
			Debug.DrawLine (transform.position, hit.point, Color.red, .05f);
			return true;
		} else {
			Debug.DrawLine (transform.position, transform.position + dir.normalized * range, Color.blue, .05f);
			return false;
		}
	}

	#endregion

	/// <summary>
	/// Plays a sound event attached to this mob's transform.
	/// </summary>
	private void Play (string evt)
	{
		Sound.PlayLocal (evt, transform, null, 0f);
	}

	public void PlayAlertSound ()
	{
		view.PlayAlertSound ();
	}

	public void PlayFireSound ()
	{
		view.PlayFireSound ();
	}

	public void PlaySpecialSound ()
	{
		view.PlaySpecialSound ();
	}

	public void PlaySplodeSound ()
	{
		view.PlaySplodeSound ();
	}

	public void PreFireFX (bool on)
	{
		view.PreFireFX (on);
	}

	public void PreSpecialFX (bool on)
	{
        view.PreSpecialFX(on);
    }

	public void SpawnMinisplosm ()
	{
		view.SpawnMinisplosm ();
	}

	/// <summary>
	/// Looks up the camera controller for the given player; a player with no entry in the
	/// dictionary makes the indexer throw.
	/// </summary>
	public void ScreenShake (PlayerID pid, float amp, float time, ShakeType channel)
	{
		_camCtrls.val[pid].Shake (amp, time, channel);
	}

	public void AddPersistentShake (PlayerID pid, float amp, ShakeType channel)
	{
		_camCtrls.val[pid].AddPersistentShake (amp, channel);
	}

	private ReactorSounds _reactorSounds;

	/// <summary>
	/// Found lazily on first use; when no ReactorSounds child exists, each access searches again.
	/// </summary>
	private ReactorSounds reactorSounds {
		get {
			if (_reactorSounds == null) {
				_reactorSounds = GetComponentInChildren<ReactorSounds> ();
			}

			return _reactorSounds;
		}
	}

	public void StartReactorDeathSounds ()
	{
		if (reactorSounds != null) {
			reactorSounds.StartSpin ();
		}
	}

	/// <summary>
	/// Reads -1 when no ReactorSounds is present; setting it then does nothing.
	/// </summary>
	public float reactorSpinRate {
		get{
			if (reactorSounds != null) {
				return reactorSounds.speed;
			} else {
				return -1;
			}
		} set {
			if (reactorSounds != null) {
				reactorSounds.speed = value;
			}
		}
	}

	IModuleHull_Mediator _hull;

	/// <summary>
	/// Subscribes to the new hull's damage events so hits reach OnDamaged.
	/// </summary>
	void OnEquipHull (IModule_Mediator h, int slot, bool hullEquipping)
	{
		_hull = h as IModuleHull_Mediator;
		_hull.onDamaged.AddListener (OnDamaged);
	}

	/// <summary>
	/// Clears _hull only when the removed hull is the current one, but always unsubscribes from the
	/// removed hull.
	/// </summary>
	void OnDequipHull (IModule_Mediator h, int slot, bool hullEquipping)
	{
		if (_hull == h as IModuleHull_Mediator) {
			_hull = null;
		}

		(h as IModuleHull_Mediator).onDamaged.RemoveListener (OnDamaged);
	}

	/// <summary>
	/// Only a real player (not NONE or AI) sets the player-hit flags, while lastHitBy records any
	/// damager. The stun values are scaled by the view's factor and the world factor, e.g. chance
	/// 0.5 × 2 × 0.5 = 0.5.
	/// </summary>
	void OnDamaged (DamageEvent de, ShakeEvent? se)
	{		
		if (de.damager.playerID != PlayerID.NONE && de.damager.playerID != PlayerID.AI) {
			hasBeenHitByPlayer = true;
			lastPlayerHitBy = de.damager.playerID;
		}

        hasBeenHit = true;
		lastHitBy = de.damager.playerID;
		_hits.Add (new MobHitData (time.time, de.damagerPlayer, de.damage, de.stunChance * view.stunChanceFactor * _worldStunChance.val, de.stunTimeMin * view.stunTimeFactor * _worldStunMin.val, de.stunTimeMax * view.stunTimeFactor * _worldStunMax.val));

		view.OnDamaged (de);
	}

	/// <summary>
	/// Called by nearby mobs' AlertFriends to mark that an ally was hit by a player.
	/// </summary>
	public void OnFriendHitByPlayer (PlayerID pid)
	{
		friendLastPlayerHitBy = pid;
		friendWasHitByPlayer = true;
	}

	/// <summary>
	/// Passes the stun to the equipped hull.
	/// </summary>
	public void OnStunned (bool stunned)
	{
		_hull.OnStunned (stunned);
	}

	/// <summary>
	/// Reports the last player who hit this mob.
	/// </summary>
	public void AlertFriends (float radius)
	{
		AlertFriends (radius, lastPlayerHitBy);
	}

	public void AlertFriends (float radius, PlayerID pid)
	{
		// Any AIChassis_Mediator above a collider on the Enemies layer is told, this mob included
		// if its colliders sit on that layer; a mob with several colliders is told more than once,
		// which only repeats the same assignment.
		foreach (Collider c in Physics.OverlapSphere (transform.position, radius, LayerMask.GetMask(new string[]{"Enemies"}))) {
			AIChassis_Mediator b = c.gameObject.GetComponentInParent<AIChassis_Mediator> ();

			if (b != null) {
				b.OnFriendHitByPlayer (pid);
			}
		}
	}

	public bool forceDeath {
		get {
			return view.forceDeath;
		}
	}

	/// <summary>
	/// With forceDeath the mob is destroyed at once; otherwise the hull handles death and hasDied
	/// is set for the agent to act on.
	/// </summary>
	protected override void Die ()
	{
		base.Die ();

		if (view.forceDeath) {
			Destruct ();
		} else {
			_hull.OnDie ();
			hasDied = true;
		}

		// A kill by another AI is logged as a team-kill stat credited to player one.
		if (lastHitBy == PlayerID.AI) {
			_statsMgr.AddStat (StatName.ENEMIES_TKD, 1, PlayerID.ONE, new Dictionary<StatCat, string> () {{ StatCat.ENEMY, entityName }}, true);
		}
	}

	/// <summary>
	/// hasDestructed guards against repeat calls, so the spawn room hears of the death once before
	/// the GameObject is destroyed.
	/// </summary>
	public void Destruct ()
	{
		if (!hasDestructed) {
			hasDestructed = true;

			if (_spawnRoom != null) {
				_spawnRoom.OnMobDie (this);
			}

			Destroy (gameObject);
		}
	}

	public void Kill ()
	{

	}

	/// <summary>
	/// The IDamager members describe the death explosion: no module or ammo type, with damage and
	/// stun values taken from the view.
	/// </summary>
	public ModuleType moduleType {
		get {
			return ModuleType.NONE;
		}
	}

	public AmmoType ammoType {
		get {
			return AmmoType.NONE;
		}
	}

	public float damage {
		get {
			return view.explosionDamage;
		}
	}

	public Dictionary<DamageType, float> damageMods {
		get {
			return null;
		}
	}

	public float stunChance {
		get {
			return view.explosionStunChance;
		}
	}

	public float stunTimeMin {
		get {
			return view.explosionStunTimeMin;
		}
	}

	public float stunTimeMax {
		get {
			return view.explosionStunTimeMax;
		}
	}

	/// <summary>
	/// Returned as it stands.
	/// </summary>
	public string weaponName {
		get {
			return "{explosion.name}";
		}
	}

	/// <summary>
	/// Reported as chain damage and not as environment damage.
	/// </summary>
	public bool chainDamage {
		get {
			return true;
		}
	}

	public bool envDamage {
		get {
			return false;
		}
	}

	#endregion

	/// <summary>
	/// Explicit implementations expose the MonoBehaviour's name, rigidbody and transform through
	/// IAIInterface.
	/// </summary>
	string IAIInterface.name {
		get {
			return name;
		}
	}

	Rigidbody IAIInterface.rb {
		get {
			return rb;
		}
	}

	Transform IAIInterface.transform {
		get {
			return transform;
		}
	}
}
