/*
 * Backs equippable ship modules, split into a StrangeIoC mediator, a serializable model and a
 * Unity view, plus small ammo helper types. The mediator builds localized name, icon and info keys
 * on first use. It sends register and unregister signals and, after the model is deserialized,
 * feeds factor values from a child IModuleFactors component into the model. It also subscribes its
 * input reader, unsubscribing on deactivation or menu pause. The model computes each effective
 * factor from base, range and a normalized factor, scaled by the chassis, and caches it until it
 * goes dirty. The view clones a hidden template mesh onto each hardpoint when activated and
 * destroys the clones when disabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;
using System.Linq;
using Newtonsoft.Json;
using strange.extensions.context.api;
using strange.extensions.injector.api;
using strange.extensions.dispatcher.eventdispatcher.api;
using strange.extensions.pool.api;
using strange.extensions.mediation.impl;
using strange.extensions.signal.impl;


public abstract class Module_Mediator<TModel,TView> : Actor_Mediator<TModel,TView>, ICraftable, IModule_Mediator
                                where TModel : IModule_Model
                                where TView : IModule_View {

	#region properties
	
	/// <summary>
	/// Caches for the localized keys below; each is built on the first read of its property and
	/// then reused, so a later change to actorName or moduleType is not reflected.
	/// </summary>
	private LangKeyData _moduleName;
	private LangKeyData _moduleNameFull;
	private LangKeyData _moduleIcon;
	private LangKeyData _moduleInfo;
	private IChassis_Model _chassisModel;
    private string _entityName;
	
	public abstract ModuleType moduleType { get; }
	public abstract List<FactorInfo> factorInfos { get; }
    
	/// <summary>
	/// Dispatched with this mediator at the end of OnRegister, after the base registration has run.
	/// </summary>
	private Signal<IModule_Mediator> _onRegistered = new Signal<IModule_Mediator>();  
    
    protected List<FactorInfo> _factorInfos = new List<FactorInfo>();
    [SerializeField]
    private int _currentSlot = -1;

    private IInputReader input;

    /// <summary>
    /// True while the reader is subscribed and PauseInput is listening to the player's
    /// MenuToggleSignal; SetInput and ToggleInput use it so the listener is added only once.
    /// </summary>
    private bool hasInput;

    protected Module_Mediator() { } 
    
    #endregion
    
    #region mono
	

	#endregion

	#region public 

    /// <summary>
    /// The actor's own name serves as the language object, so the name and info keys are looked up
    /// per actor.
    /// </summary>
    private string kObj{
        get{return actorName;}
    }
    private string kName{
        get{return LangObjs.KEY_NAME;}
    }
    private string kInfo{
        get{return LangObjs.KEY_SHORTINFO;}
    }
    private string kIconObj{
        get{return LangObjs.ICONS_AMMO;}
    }
    /// <summary>
    /// Subclasses may override this; by default the icon is looked up under the module type's
    /// string form.
    /// </summary>
    protected virtual string kIconKey{
        get{return Tools.ToString(moduleType);}
    }

	public LangKeyData moduleName{
		get{
			if( _moduleName == null){
				_moduleName = new LangKeyData(kObj, kName, null); 
			}
			return _moduleName;
		}
	}

    /// <summary>
    /// Uses the module type's name as the language object and the model's kModuleNameFull key,
    /// passing the short moduleName text as the single argument.
    /// </summary>
    public LangKeyData moduleNameModifier{
        get{
            if( _moduleNameFull == null){
                _moduleNameFull = new LangKeyData(moduleType.ToString(), model.kModuleNameFull, new string[]{moduleName.ToString()}); 
            }
            return _moduleNameFull;
        }
    }

    public LangKeyData moduleIcon{
        get{
            if( _moduleIcon == null){
                _moduleIcon = new LangKeyData(kIconObj, kIconKey, null); 
            }
            return _moduleIcon;
        }
    }
    
	public LangKeyData moduleInfo{
        get{
            if( _moduleInfo == null){
                _moduleInfo = new LangKeyData(kObj, kInfo, null); 
            }
            return _moduleInfo;
		}
	}

    public virtual SaveMode serializeMode{
        get{ return SaveMode.PREFAB;}
    }

    //determines whether the player switches to this weapon when it is equipped
    public bool switchTo{ get { return view.equipImmediately; } }

    #region equipping
    public Boolean equipImmediately { 
        get { return view.equipImmediately; } 
        set { view.equipImmediately = value; } 
    }

    public int equipSlot { 
        get { return view.equipSlot; } 
        set { view.equipSlot = value; } 
    }

    [Inject]
    public RegisterModuleSignal registerModule{ get; set; } 

    [Inject]
    public UnregisterModuleSignal unregisterModule{ get; set; } 


    public Signal<IModule_Mediator> onRegistered{
        get {return _onRegistered;}
    }

    [Inject]
    public EquipModuleSignal equipModule{get; set;}

    #endregion


    public override PlayerID playerID {
        get {
            return base.playerID;
        }
        set {
            base.playerID = value;
        }
    }

    #region specification


    //pointer to the chassis context
    public IChassis_Mediator chassis{ get; set; }


    #region factor state

    /// <summary>
    /// The setter also pushes the chassis into the model, whose GetFactor multiplies each factor by
    /// the chassis factor and recomputes when the chassis marks a stat dirty.
    /// </summary>
    public IChassis_Model chassisModel{ 
        get { return _chassisModel;} 
        set { 
            _chassisModel = value; 
            model.chassisModel = value;
        } 
    }
    /// <summary>
    /// Composed once from the chassis keys, so chassis must be assigned before the first read or
    /// the dereference throws.
    /// </summary>
    public string entityName {
        get {
            if (_entityName == null) {
                _entityName = LangText.ToCompKey(chassis.kObjName, chassis.kChassisName);
            }
            return _entityName;
        }
    }


    /// <summary>
    /// Returns the model's own dictionary, so edits through this property change the model
    /// directly.
    /// </summary>
    public Dictionary<ModuleFactor,ModuleFactorData> factors { get{ return model.factors; } }
        
    #endregion

    public GameObject mesh{
		get{ return view.mesh; }
    }

    #region stun factors

    public virtual float stunChance { get { return model.stunChance; } }
    public virtual float stunTimeMin { get { return model.stunTimeMin; } }
    public virtual float stunTimeMax { get { return model.stunTimeMax; } }

    #endregion

    public int currentSlot{ get{ return _currentSlot;}}

	public int size{get{return view.size;}}

    [Inject]
    public IBlueprintManager _blueprintManager { get; set; }

    private ReadOnlyCollection<IBlueprint> _bpROM;
    private List<IBlueprint> _blueprints = null;

    /// <summary>
    /// The first read asks the blueprint manager. A null or empty result sets hasBlueprints to
    /// false, so the manager is never asked again and the property keeps returning null. Otherwise
    /// the list is wrapped read-only and cached.
    /// </summary>
    public ReadOnlyCollection<IBlueprint> blueprints { 
        get { 
            if (hasBlueprints && _bpROM == null) {
                _blueprints = _blueprintManager.GetBlueprints(this);
                if (_blueprints == null || _blueprints.Count == 0) {
                    hasBlueprints = false;
                } else {
                    _bpROM = _blueprints.AsReadOnly();
                }
            }
            return _bpROM;
        }
    }

    private bool? _isVariable;
    /// <summary>
    /// Evaluated once from the model: true when it has at least one factor entry. Factors added
    /// after the first read do not change the answer.
    /// </summary>
    public bool isVariable { 
        get {
            if( ! _isVariable.HasValue) {
                _isVariable = model.factors.Count > 0;
            }
            return _isVariable.Value; 
        } 
    }

    /// <summary>
    /// Starts true so the first blueprints read queries the manager.
    /// </summary>
    private bool hasBlueprints = true;
    #endregion

    #endregion    

    #region protected
    
    //CachedActor callback
    protected override void RegisterActor(){
        registerModule.Dispatch(this);
    }

    //CachedActor callback
    protected override void UnregisterActor(){
        unregisterModule.Dispatch(this);
    }


    /// <summary>
    /// Runs after the base deserialization so the model exists before factors are applied. When no
    /// IModuleFactors is found, SetupWithoutFactors still runs the model's post-apply hook, so
    /// subclasses finish setup either way.
    /// </summary>
    protected override void PostModelDeserialized() {
 
        base.PostModelDeserialized();

        var fact = Ext_MB_GetInterface.GetInterfacesInChildren<IModuleFactors>(gameObject, true);
        IModuleFactors modFactors = null;
        foreach( IModuleFactors mf in fact ) {
            //there should only be one; the last one found is used.
            modFactors = mf;
        }

        if (modFactors != null) {
            model.ApplyFactors(modFactors.ApplyFactors(model));
        } else {
            model.SetupWithoutFactors();
        }
    }
	#endregion
    
    #region override

	/// <summary>
	/// The missing-view case is only logged; onRegistered is dispatched regardless.
	/// </summary>
	public override void OnRegister(){
		base.OnRegister();

        if( view == null ){
            Debug.Log("No injection");
        }

		onRegistered.Dispatch(this);
	}

    /// <summary>
    /// Swapping readers unsubscribes the old one first so handlers never stay attached to two
    /// readers. The menu listener is added only when hasInput is false, which avoids a duplicate
    /// listener when SetInput is called again.
    /// </summary>
    public void SetInput(IInputReader ir) {
        
        if (input != null) {
            UnsubscribeTo(input);
        } 

        input = ir;

        SubscribeTo(ir);

        if( ! hasInput ){
            injectionBinder.GetInstance<MenuToggleSignal>(playerID).AddListener(PauseInput);
            hasInput = true;
        }
    }


    //use this if there's separate subscription logic for turrets and ship modules
    protected virtual void SubscribeTo(IInputReader ir) { }

    protected virtual void UnsubscribeTo(IInputReader ir) { }

    /// <summary>
    /// The slot is recorded before the view builds meshes, and PostMakeActive runs last so
    /// subclasses see an active view.
    /// </summary>
    public void MakeActive( Transform[] hardpoints, int slotID, Boolean hullEquipping = false ) {

        _currentSlot = slotID;
		view.MakeActive( hardpoints, hullEquipping );
		PostMakeActive();
	}
	/// <summary>
	/// Input is dropped before the view is deactivated so no input handler runs against a hidden
	/// module.
	/// </summary>
	public void MakeInactive(){
        _currentSlot = -1;
        ToggleInput(false);
		view.MakeInactive();
		PostMakeInactive();
    }
    protected virtual void PostMakeActive(){}
    protected virtual void PostMakeInactive(){}

    /// <summary>
    /// Does nothing without a reader, and acts only on a real state change, so repeated calls
    /// neither double-subscribe nor double-remove the menu listener.
    /// </summary>
    public void ToggleInput(Boolean on) {
        if (input != null) {
            if (on && !hasInput) {
                SubscribeTo(input);
                injectionBinder.GetInstance<MenuToggleSignal>(playerID).AddListener(PauseInput);
                hasInput = true;
            } else if (!on && hasInput) {
                UnsubscribeTo(input);   
                injectionBinder.GetInstance<MenuToggleSignal>(playerID).RemoveListener(PauseInput);
                hasInput = false;
            }
        }
    }

    /// <summary>
    /// Pausing only unsubscribes or resubscribes the reader and leaves hasInput unchanged, so a
    /// later ToggleInput(false) still removes the menu listener. It has no effect while input is
    /// toggled off.
    /// </summary>
    public void PauseInput(bool pause) {
        if (input != null && hasInput) {
            if ( ! pause ) {
                SubscribeTo(input);
            } else {
                UnsubscribeTo(input); 
            }
        }
    }

    /// <summary>
    /// Detaches the reader when the component is disabled, but hasInput and the menu listener are
    /// left as they are.
    /// </summary>
    protected virtual void OnDisable() {
        if (input != null) {
            UnsubscribeTo(input);   
        }
    }
    #endregion 
}
public class Module_Model : Actor_Model, IModule_Model {

    #region properties

    #region specification

    /// <summary>
    /// Keyed with ModuleFactorComparer and serialized both by Json.NET and by Unity; per the note,
    /// entries hold the base value, range and a 0-1 factor.
    /// </summary>
    [JsonProperty]
    [SerializeField]
    //this dict contains the weapon-stat modifiers, and they are 0-1 in normal ops
    //currently, the system for prefabs and this class need to be in sync
    Dictionary<ModuleFactor,ModuleFactorData> _factors = new Dictionary<ModuleFactor,ModuleFactorData>( new ModuleFactorComparer() );

    #endregion

    /// <summary>
    /// Per-factor dirty flags; a factor with no entry is treated as dirty and computed on its next
    /// read.
    /// </summary>
    [JsonIgnore]
    private Dictionary<ModuleFactor,bool> dirtyFactors = new Dictionary<ModuleFactor,bool>( new ModuleFactorComparer() );
    /// <summary>
    /// Last value computed by GetFactor for each factor, returned while the factor and the chassis
    /// stat stay clean.
    /// </summary>
    [JsonIgnore]
    private Dictionary<ModuleFactor,float> cachedFactors = new Dictionary<ModuleFactor,float>(new ModuleFactorComparer());


    #endregion
    
    public Module_Model() { }

    /// <summary>
    /// The factor dictionary is copied into a new one with the same comparer. The dirty and cached
    /// maps are not copied, so the copy computes every factor afresh on first read.
    /// </summary>
    protected Module_Model( Module_Model m ) : base(m) {
        if (m._factors != null) {
            _factors = new Dictionary<ModuleFactor, ModuleFactorData>( m._factors, new ModuleFactorComparer() ); 
        }
    }

    public override IActor_Model Copy() {
        return new Module_Model( this );
    }

    #region public
    [JsonIgnore]
    public virtual string kModuleNameFull { get { return LangObjs.KEY_NAME; } }

    [JsonIgnore]
    public IChassis_Model chassisModel { get; set; }


    [JsonIgnore]
    public Dictionary<ModuleFactor,ModuleFactorData> factors { get { return _factors; } }


    //stunning response
    //for now, this is wired into the system to grab model factors
    [JsonIgnore]
    public float stunChance { get { return GetFactor(ModuleFactor.STUN_CHANCE); } }

    [JsonIgnore]
    public float stunTimeMin { get { return GetFactor(ModuleFactor.STUN_MIN); } }

    [JsonIgnore]
    public float stunTimeMax { get { return GetFactor(ModuleFactor.STUN_MAX); } }
    
    /// <summary>
    /// this is for ac switches. 
    /// </summary>
    /// <param name="inputFactors"></param>
    public void ApplyFactors( Dictionary<ModuleFactor,float> inputFactors ) {
        //only do this if we have actual factors at all.
        if( inputFactors.Count > 0 && factors.Count > 0) {
			//only apply factors are specified. 
            foreach( var kvp in inputFactors ){
                if( factors.ContainsKey(kvp.Key))
                    ApplyFactor(kvp.Key, kvp.Value);
            }
       
            PostApplyFactorsOrBuffs();
        }
    }

    /// <summary>
    /// Reads the entry, sets its factor and stores it back. The write-back keeps the change when
    /// ModuleFactorData is a value type. Marking the factor dirty makes the next GetFactor
    /// recompute it.
    /// </summary>
    private void ApplyFactor(ModuleFactor factor, float val) {
        var mf = factors[factor];
        mf.factor = val;
        factors[factor] = mf;
        dirtyFactors[factor] = true;
    }

    protected virtual void PostApplyFactorsOrBuffs(){}

    /// <summary>
    /// Value = baseVal + factor * range, times the chassis factor when a chassis is set. For
    /// example, base 2, factor 0.5 and range 4 give 4, and a chassis factor of 0.75 makes it 3. A
    /// factor is recomputed on its first read, after ApplyFactor, or whenever the chassis reports
    /// that stat dirty; otherwise the cached value is returned.
    /// </summary>
    protected float GetFactor(ModuleFactor factorType){

        bool d = false;
        if (! dirtyFactors.TryGetValue(factorType, out d)) {
            dirtyFactors.Add(factorType, false);
            //this causes redundant setting but...shrug
            cachedFactors.Add(factorType, 0f);
            d = true;
        }

        //always calc if something's dirty
        if ( d || (chassisModel != null && chassisModel.IsStatDirty(factorType))) {
            
            if( ! factors.ContainsKey( factorType) ){
                // A factor the model does not define is an error here rather than a default of
                // zero.
                throw new ArgumentOutOfRangeException(name + " model requires factor " + factorType);
            }
            ModuleFactorData mfd = factors[factorType];
            float f = mfd.baseVal + mfd.factor * mfd.range;
            
            //if we have a chassis, factor it in. otherwise, assume full.
            if( chassisModel != null) {
                f *= chassisModel.GetFactor( factorType ); 
            }
            cachedFactors[factorType] = f;
            dirtyFactors[factorType] = false;

            return f;

        }

        //return cached
        return cachedFactors[factorType];
    }
    /// <summary>
    /// Get factor from module sans any buffs or chassis factors
    /// This can be used in other modifications to factors, via GetFactor, etc
    /// i.e., don't use this directly in the factors public property, since it'll cause a recursive call to the modeler
    /// </summary>
    /// <returns></returns>
    protected float GetPlainFactor( ModuleFactor factorType ){
        // Returns only the normalized 0-1 factor, without baseVal, range or chassis scaling.
        if( ! factors.ContainsKey( factorType) ){
            throw new ArgumentOutOfRangeException(name + " model requires factor " + factorType);
        }
        return factors[factorType].factor;
    }
    /// <summary>
    /// Integer stats need a range of at least 1 to vary, so a range of 0.5 counts as variable only
    /// for floats. A missing factor cannot vary.
    /// </summary>
    protected Boolean CanVary( ModuleFactor factorType, Boolean isInt=false ){
        ModuleFactorData r;
        if( factors.TryGetValue( factorType, out r ) ){
            return isInt ? r.range >= 1 : r.range > 0;
        }
        return false;
    }
    #endregion

    /// <summary>
    /// Lets subclasses finish setup through the same hook when no IModuleFactors component supplied
    /// values.
    /// </summary>
    public void SetupWithoutFactors() {
        PostApplyFactorsOrBuffs();
    }
}
public abstract class Module_View : Actor_View, IModule_View {

    #region properties
    public abstract int size { get; }

    /// <summary>
    /// Clones of the template mesh, one per hardpoint; the view owns them and destroys them in
    /// RemoveMeshes.
    /// </summary>
    protected List<GameObject> meshes = new List<GameObject> ();

    private EventInstanceStorage _evtStore = new EventInstanceStorage();

    
    private ModuleRegisteredSignal _onModuleRegistered = new ModuleRegisteredSignal();

    [FMODUnity.EventRefAttribute]
    [SerializeField]
    private string _equipSound;

    private Boolean _equipImmediately = false;
    private int _equipSlot = -1;
    #endregion
    
    #region mono
    protected Module_View() { } // Force the use of Awake() instead.

    protected int meshCount { get { return meshes.Count; } }
    
    #endregion

    #region public 
    
    public GameObject mesh { get; protected set; }

    public ModuleRegisteredSignal onModuleRegistered{
        get{ return _onModuleRegistered; }
    }

    //determines whether the player switches to this weapon when it is equipped
    public Boolean equipImmediately { get { return _equipImmediately; } set { _equipImmediately = value; } }

    public int equipSlot{ get { return _equipSlot; } set { _equipSlot = value; } }

    public virtual ModuleType moduleType { get{ return ModuleType.NONE; } }

    GameObject IModule_View.gameObject { get { return gameObject; } }

    #endregion    

    #region protected
    /// <summary>
    /// The first ModuleMesh child becomes the template and is hidden, so only the clones made in
    /// MakeActive are visible. A prefab without a ModuleMesh child fails here.
    /// </summary>
    protected override void Awake() {
        base.Awake();

        mesh = GetComponentInChildren<ModuleMesh>().gameObject;
        mesh.SetActive( false );
    }

    /// <summary>
    /// Old clones are removed first so repeated activation does not stack meshes. The loop index is
    /// passed so subclasses can vary each clone. The equip sound plays per hardpoint only during
    /// hull equipping and when a sound is set.
    /// </summary>
    public void MakeActive( Transform[] hardpoints, Boolean hullActivating=false ) {

        RemoveMeshes();
        
        gameObject.SetActive( true );
		//this should add a new mesh at the tip
		int i = 0;
		foreach( Transform t in hardpoints ){
            InstantiateMesh(t, i);

            if (_equipSound != null && hullActivating) {
                Sound.PlayLocal(_equipSound, t, null);
            }

			i++;
		}
        
        PostMakeActive();
    }

    /// <summary>
    /// The clone is placed at the hardpoint's world pose and parented while keeping that pose.
    /// Setting the local scale to one then makes it take the hardpoint's scale. It is activated
    /// explicitly because the template is hidden.
    /// </summary>
    protected virtual void InstantiateMesh(Transform t, int index){
        GameObject m = Instantiate(mesh, t.position, t.rotation) as GameObject;
        
        m.transform.SetParent(t, true);
        m.transform.localScale = Vector3.one;

        m.SetActive(true);
        meshes.Add(m);
    }
    protected virtual void PostMakeActive(){}

	/// <summary>
	/// Deactivating the GameObject raises OnDisable, which removes the clones. Sound event
	/// instances are cleaned up after the subclass hook.
	/// </summary>
	public void MakeInactive(){

        gameObject.SetActive( false );

        PostMakeInactive();

        _evtStore.Cleanup();
    }
    protected virtual void PostMakeInactive(){}
    
    protected void OnDisable() {
        RemoveMeshes();
    }
    /// <summary>
    /// Entries already destroyed elsewhere compare equal to null in Unity and are skipped; the list
    /// is cleared so it only holds live clones.
    /// </summary>
    protected virtual void RemoveMeshes() {
        if (meshes != null) {
            foreach (GameObject g in meshes) {
                if (g != null) {
                    Destroy(g);
                }
            }
            meshes.Clear();
        }
    }

    #region instance storage

    /// <summary>
    /// Instances are kept in the store so MakeInactive can clean them up together.
    /// </summary>
    protected FMOD.Studio.EventInstance CreateEventInstance(string s) {
        return _evtStore.CreateInstance(s);
    }


    #endregion

    #endregion 
}
/// <summary>
/// Compares AmmoType values directly and hashes by their integer value.
/// </summary>
public class AmmoTypeComparer : IEqualityComparer<AmmoType> {
    public bool Equals(AmmoType x, AmmoType y) {
        return x == y;
    }

    public int GetHashCode(AmmoType obj) {
        return (int)obj;
    }
}
public static class AmmoTypeHelper { 
    private static List<AmmoType> _continuous = new List<AmmoType>{ AmmoType.ENERGY, AmmoType.PLASMA };
    private static List<AmmoType> _primaries = new List<AmmoType> { AmmoType.BULLET, AmmoType.ENERGY, AmmoType.PLASMA };
    private static List<AmmoType> _secondaries = new List<AmmoType> { AmmoType.DART, 
                                                                      AmmoType.MISSILE,
                                                                      AmmoType.ADVANCED };
    /// <summary>
    /// Anything not listed as continuous is discrete, including types in neither the primary nor
    /// the secondary list.
    /// </summary>
    public static Boolean IsDiscrete( AmmoType ammoType ) {
        for( int i = 0; i< _continuous.Count; i++ ) {
            if( _continuous[i] == ammoType ) {
                return false;
            }
        }
        return true;
    }

    public static bool IsPrimary( AmmoType ammoType ) {
        for( int i = 0; i < _primaries.Count; i++ ) {
            if( _primaries[i] == ammoType ) {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// A type can be in neither list, so IsPrimary and IsSecondary can both return false.
    /// </summary>
    public static bool IsSecondary( AmmoType ammoType ) {
        for( int i = 0; i < _secondaries.Count; i++ ) {
            if( _secondaries[i] == ammoType ) {
                return true;
            }
        }
        return false;
    }
}
public class FireSignal : Signal<InputState, ShakeEvent?> { }

public class AmmoData {
    private float _factor = 1f;

    /// <summary>
    /// The costs dictionary is kept by reference. Factor example: viewCostFactor 0.5 and 4
    /// projectiles per muzzle give 2 when discrete; when continuous, dT 0.02 makes it 0.04.
    /// </summary>
    public AmmoData( Dictionary<AmmoType, float> costs, int prjPerMuzzle, float viewCostFactor, float dT, bool discrete, bool usepartial=false ) {
        ammoSpec = costs;
        _factor = discrete ? viewCostFactor * prjPerMuzzle : viewCostFactor * prjPerMuzzle * dT;
        usePartial = usepartial;
    }
    /// <summary>
    /// Each cost is interpolated from min to max by charge, and Mathf.Lerp clamps charge to 0-1;
    /// for example, min 2, max 6 and charge 0.25 give 3. Every key in min must exist in max, and
    /// keys only in max are ignored.
    /// </summary>
    public AmmoData( Dictionary<AmmoType, float> min, Dictionary<AmmoType, float> max, float charge, int prjPerMuzzle, 
        float viewCostFactor, float dT, bool discrete, bool usepartial=false ) {
        ammoSpec = new Dictionary<AmmoType, float>();
        foreach( var kvp in min) {
            ammoSpec.Add(kvp.Key, Mathf.Lerp(kvp.Value, max[kvp.Key], charge));
        }

        _factor = discrete ? viewCostFactor * prjPerMuzzle : viewCostFactor * prjPerMuzzle * dT;
        usePartial = usepartial;
    }

    //cost of ammo to use for a shot, or expend for a second
    public Dictionary<AmmoType, float> ammoSpec { get; private set; }

    /// <summary>
    /// This is 'prjPerMuzzle * viewCostFactor' for discrete, and 
    /// 'prjPerMuzzle * viewCostFactor * dT' for non-discrete
    /// </summary>
    public float factor {
        get { return _factor; }
    }

    public Boolean usePartial { get; set; }
}
/// <summary>
/// Pairs a shot count with a round count.
/// </summary>
public struct RoundData { 
    public int shots;
    public int rounds;

    public RoundData(int s, int r) {
        shots = s;
        rounds = r;
    }
}
