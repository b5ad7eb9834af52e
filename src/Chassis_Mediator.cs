/*
 * Mediator between a chassis model and its Unity view. It caches components found under the
 * chassis, forwards stat, perk and ammo calls to the model, and exposes signals for collisions,
 * pickups, usables and module comparison. Awake requires an IHardpointController and an IInventory
 * in children and throws if either is missing. SetupInput and SetupHull then wire the hardpoints,
 * and SetupHull copies the hull's health and ammo stats into both model and view. Health changes
 * reach OnUpdateHealth through the model's onUpdateHealth signal, subscribed in OnRegister, and
 * trigger Die once. Every pickup and use method here refuses or does nothing, leaving that
 * behaviour to subclasses.
 */
using System.Collections.Generic;

using UnityEngine;
using strange.extensions.mediation.impl;
using strange.extensions.signal.impl;

public class Chassis_Mediator<TModel, TView> : Actor_Mediator<TModel, TView>, IChassis_Mediator, IDamageableBase, IDamagerBase
	where TModel :  IChassis_Model
	where TView : Chassis_View
{
	string kName { get { return LangObjs.KEY_NAME; } }
	string kInfo { get { return LangObjs.KEY_SHORTINFO; } }
	public int layer { get { return gameObject.layer; } }
	public virtual string kObjName { get { return actorName; } }
	public string kChassisName { get { return kName; } }

	string _entityName;
	public string entityName { get {
		// The name is built once on first access and cached, so later changes to actorName do not
		// change it.
		if ( _entityName == null ) _entityName = LangText.ToCompKey( kObjName, kChassisName );
		return _entityName;
	} }

	PlayerID _playerID;
	/// <summary>
	/// The setter writes both the model and the local field, but the getter reads only the local
	/// field.
	/// </summary>
	public override PlayerID playerID { get { return _playerID; } set { model.playerID = _playerID = value; } }

	public ChassisType chassisType { 
		get { return view.chassisType; }
	}
	public IChassis_Model chassisModel { 
		get { return model; }
	}

	public bool invulnerable { 
		get { return model.isInvulnerable; } 
		set { model.isInvulnerable = value; }
	}
	public bool infAmmo { 
		get { return model.infAmmo; } 
		set { model.infAmmo = value; }
	}
	public virtual bool isReady { get { return true; } }
	public bool isAlive { 
		get { return model.isAlive; }
	}
	public bool isInteracting { 
		get { return model.isInteracting; } 
		set { model.isInteracting = value; }
	}
	public IInputReader input { get; private set; }
	public IHardpointController hardpointCtrl { get; private set; }
	public IInventory inventory { get; private set; }

	public int itemSlots { 
		get { return model.itemSlots; }
		set { model.itemSlots = value; }
	}

	//  we need these things for our extensions

	Rigidbody _rb;
	public Rigidbody rb { get { 
		// The Rigidbody is looked up lazily; while none is found it stays null and each access
		// searches again. vel, aVel and GetTerminalVelocity all depend on it.
		if ( _rb == null ) _rb = GetComponent<Rigidbody>();
		return _rb;
	} }

	public Vector3 pos { get { return transform.position; } }
	public Vector3 fwd { get { return transform.forward; } }
	public Vector3 up { get { return transform.up; } }
	public Vector3 right { get { return transform.right; } }
	public Vector3 vel { get { return rb.velocity; } }
	public Vector3 aVel { get { return rb.angularVelocity; } }
	public Quaternion rot { get { return transform.rotation; } }
    public Vector3 dropForce { get { return view.dropForce; } }

	public float lastTimeFired1 { get; protected set; }
	public float lastTimeFired2 { get; protected set; }

	[Inject] public RegisterChassisSignal registerChassis { get; set; }
	[Inject] public UnregisterChassisSignal unregisterChassis { get; set; }

	protected override void RegisterActor() {
		registerChassis.Dispatch( this );
	}
	protected override void UnregisterActor() {
		unregisterChassis.Dispatch( this );
	}

	/// <summary>
	/// These signals belong to this mediator and exist from construction, so listeners can attach
	/// before registration.
	/// </summary>
	Signal<DamageEvent, bool> _onDamageOther = new Signal<DamageEvent, bool>();
	public Signal<DamageEvent, bool> onDamageOther { get { return _onDamageOther; } }

	Signal<Collision> _onCollide = new Signal<Collision>();
	public Signal<Collision> onCollide { get { return _onCollide; } }

	Signal<ItemPickup, Transform> _onTargetPickup = new Signal<ItemPickup, Transform>();
	public Signal<ItemPickup, Transform> onTargetPickup { get { return _onTargetPickup; } }

	Signal<ItemPickup, Transform> _onDetargetPickup = new Signal<ItemPickup, Transform>();
	public Signal<ItemPickup, Transform> onDetargetPickup { get { return _onDetargetPickup; } }

	Signal<ItemPickup, Transform> _onPickup = new Signal<ItemPickup, Transform>();
	public Signal<ItemPickup, Transform> onPickup { get { return _onPickup; } }

	Signal<ItemPickup> _onPickupItemFail = new Signal<ItemPickup>();
	public Signal<ItemPickup> onPickupItemFail { get { return _onPickupItemFail; } }

	Signal<DoorKey, Transform> _onPickupKey = new Signal<DoorKey, Transform>();
	public Signal<DoorKey, Transform> onPickupKey { get { return _onPickupKey; } }
	
	Signal<TextLog> _onPickupLog = new Signal<TextLog>();
	public Signal<TextLog> onPickupLog { get { return _onPickupLog; } }

	Signal<IUseable> _onTargetUseable = new Signal<IUseable>();
	public Signal<IUseable> onTargetUseable { get { return _onTargetUseable; } }

	Signal<IUseable> _onDetargetUseable = new Signal<IUseable>();
	public Signal<IUseable> onDetargetUseable { get { return _onDetargetUseable; } }

	Signal<IUseable> _onUseUseable = new Signal<IUseable>();
	public Signal<IUseable> onUseUseable { get { return _onUseUseable; } }

	Signal<IModule_Mediator> _onCompare = new Signal<IModule_Mediator>();
	public Signal<IModule_Mediator> onCompare { get { return _onCompare; } }

	Signal<IModule_Mediator> _onChangeComparison = new Signal<IModule_Mediator>();
	public Signal<IModule_Mediator> onChangeComparison { get { return _onChangeComparison; } }

	/// <summary>
	/// These two return the model's own signals, so listeners attach to the model directly.
	/// </summary>
	public Signal<int> onAddHealth { get { return model.onAddHealth; } }
	public Signal<IPerk> onPerkAdded { get { return model.onPerkAdded; } }

	protected override void Awake()
	{
		hardpointCtrl = gameObject.GetInterfaceInChildren<IHardpointController>();
		if ( hardpointCtrl == null )
		{
			// Throwing in Awake stops setup before the inventory lookup and PostGetInventory run.
			throw new MissingComponentException( "Chassis must have child IHardpoints object" );
		}

		inventory = gameObject.GetInterfaceInChildren<IInventory>();

		if ( inventory == null ) {
			throw new MissingComponentException( "Chassis must have child IInventory object" );
		}

        // This runs only after both the hardpoint controller and the inventory have been found.
        PostGetInventory();
	}

    protected virtual void PostGetInventory() { }

	public override void OnRegister() {
		base.OnRegister();
		// The subscription comes after base.OnRegister, and OnUpdateHealth is what detects death.
		model.onUpdateHealth.AddListener( OnUpdateHealth );
	}

	public void SetupInput() {
		// The player ID comes from the view and keys the injection lookup for the input reader;
		// for an AI view it is always the AI player.
		playerID = view.playerID;
		input = injectionBinder.GetInstance<IInputReader>( playerID );
		PostSetupInput();
	}

	protected virtual void PostSetupInput() {
		// The hardpoints receive the input plus the menu toggle signal bound under the same player
		// ID.
		hardpointCtrl.SetInput ( input, injectionBinder.GetInstance<MenuToggleSignal>( playerID ), playerID );
	}

	public void SetupHull ( IModuleHull_Mediator hull ) {
		// hardpointCtrl and inventory come from Awake, so this must run after it.
		hardpointCtrl.Setup( hull, inventory );
		model.hullColliders = hull.colliders;
		PostSetupHull( hull );
	}

	void PostSetupHull( IModuleHull_Mediator hull ) {
		// Max health goes to both model and view, because the view keeps its own copy (for
		// example, for damage fractions).
		model.maxHealth = hull.maxHealth;
		view.maxHealth = hull.maxHealth;
		model.SetMaxAmmosPrim ( hull.primAmmoFactor );
		model.SetMaxAmmosSec ( hull.secAmmoFactor );
	}

	/// <summary>
	/// By default the chassis accepts no pickup of any kind.
	/// </summary>
	public virtual bool CanPickUp( AmmoType ammoType, float ammo, bool test = false ) {
		return false;
	}

	public virtual bool CanPickUp( IModule_View module, ItemPickup pickup ) {
		return false;
	}

	public virtual bool CanPickUp( float health ) {
		return false;
	}

	public virtual bool CanPickUp( float health, bool delayed ) {
		return false;
	}

	public virtual bool CanPickUp( DoorKey key ) {
		return false;
	}

	public virtual void PickupOutOfRange( ItemPickup pickup ) {
		
	}

	public virtual void PickUp( AmmoType ammoType, float ammo, bool attracted = false ) {
		
	}

	public virtual void PickUp( float health, bool delayed ) {

	}

	public virtual void PickUp( ItemPickup ip ) {

	}

	public virtual void PickUp( DoorKey key ) {
		
	}

	public virtual void OnTouchUseable( IUseable useable, bool touch ) {
		
	}

	public virtual void EnterRoom( Room room ) {
		model.room = room;
	}

	public virtual void OnDamageOther( DamageEvent damage, bool dead = false ) {}

	protected virtual void OnUpdateHealth( FloatEvent he, PlayerID pid ) {
		// The isAlive check makes Die run only once. If health drops from 10 to -5 and then to
		// -20, the first update calls Die and clears isAlive, so the second does nothing.
		if ( model.isAlive && he.newValue <= 0 ) {
			Die();
		}
	}

	protected virtual void Die() {
		model.isAlive = false;
		// onDie is a delegate and may have no subscribers, hence the null check; it receives the
		// last damage event and true.
		if ( model.onDie != null ) model.onDie( model.lastDamage, true );
	}

	public float GetTerminalVelocity( float force ) {
		// Worked example: force 500, mass 10, drag 5 and a fixedDeltaTime of 0.02 give 500 / 50 *
		// 0.02 = 0.2. A drag of zero makes the float result infinite.
		return force / ( rb.mass * rb.drag ) * time.fixedDeltaTime;
	}

	void OnCollisionEnter ( Collision c ) {
		// Every collision start is forwarded to onCollide listeners.
		onCollide.Dispatch( c );
	}

	//================================================================================MODEL_INTERFACING
	public void RegisterModule( IModule_Mediator mod ) {
		model.RegisterModule( mod );
	}

	public void PostPopulateModules() {
		model.PostPopulateModules();
	}

	public void PrePopulatePerks() {
		model.PrePopulatePerks();
	}

	public void RegisterPerk( IPerk perk ) {
		// The subclass hook runs before the model registers the perk.
		PostRegisterPerk( perk );
		model.RegisterPerk( perk );
	}

	public virtual void PostRegisterPerk( IPerk perk ) {
		
	}

	public void PostApplyPerk( IPerk perk ) {
		// The hull stats are reapplied so perk-changed factors update max health and ammo; this is
		// skipped when no hull is active.
		if ( inventory.activeHull != null )
			PostSetupHull( inventory.activeHull );
	}

	public float GetFactor( ModuleFactor stat ) {
		return model.GetFactor( stat );
	}

	public float GetBuff( DamageType damageType ) {
		return model.GetBuff( damageType );
	}

	public float GetResistance( DamageType damageType ) {
		return model.GetResist( damageType );
	}

	public void SetFactor( ModuleFactor stat, float val, float dur = -1 ) {
		model.SetFactor( stat, val, dur );
	}

	/// <summary>
	/// The WorldFactor overload does nothing in this class.
	/// </summary>
	public virtual void SetFactor( WorldFactor stat, float val, bool add, float dur = -1 ) {
		
	}

	public void SetBuff( DamageType damageType, float val, float dur = -1 ) {
		model.SetBuff( damageType, val, dur );
	}

	public void SetResistance( DamageType damageType, float val, float dur = -1 ) {
		model.SetResistance( damageType, val, dur );
	}

	public void ModAmmoRegen( AmmoType at, float delayAdd, float rateFactor, float limitFracAdd ) {
		model.ModAmmoRegen( at, delayAdd, rateFactor, limitFracAdd );
	}

	public void ModAllAmmoRegen( float delayAdd, float rateFactor, float limitFracAdd ) {
		model.ModAllAmmoRegen( delayAdd, rateFactor, limitFracAdd );
	}

	public void ModHealthRegen( float delayAdd, float rateFactor, float limitFracAdd ) {
		model.ModHealthRegen( delayAdd, rateFactor, limitFracAdd );
	}

	/// <summary>
	/// The model may return a different list than it was given, so callers should use the returned
	/// one.
	/// </summary>
	public List<Projectile_View> ModifyPrjFire( List<Projectile_View> prj, ProjectileData data, float dT ) {
		return model.ModifyPrjFire( prj, data, dT );
	}

	public List<Projectile_View> ModifyPrjHit( List<Projectile_View> prj, ProjectileData data, float dT ) {
		return model.ModifyPrjHit( prj, data, dT );
	}

	/// <summary>
	/// These explicit interface members expose the Component's transform and tag.
	/// </summary>
	Transform IDamageableBase.transform { get { return transform; } } 
	string IDamagerBase.tag { get { return tag; } }
    Transform IChassis_Mediator.transform { get { return transform; } }
}
