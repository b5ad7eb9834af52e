/*
 * Turns a module into a world pickup and hands it to a picker-up. A pickup placed with only its
 * serialized view spawns a fresh module in Start from the manager bound to that view's module
 * type. Drop instead wraps an existing item in a blank per-type prefab and calls SetModule first,
 * which sets dropped so Start skips spawning. SetModule moves the module's mesh onto the container
 * mount with colliders off, and OnPickUp sends the module's name, type and factors out through
 * addModule.
 */
using strange.extensions.signal.impl;
using UnityEngine;
using System.Collections.Generic;


public class ItemPickup : Pickup
{
	[SerializeField]
	Module_View _view;
	public Module_View view {get { return _view; } }
	
	
	private IModule_Mediator _module;
	public IModule_Mediator module
	{
		get
		{
			// Searches children, inactive ones included, only until a result is cached; SetModule
			// overwrites the cached value.
			if(_module == null)
			{
				_module = gameObject.GetInterfaceInChildren<IModule_Mediator>(true);
			}
			return _module;
		}
	}

	private GameObject _mesh;
	[SerializeField, HideInInspector]
	GameObject _factors;

	/// <summary>
	/// Set by SetModule; while still false at Start, the pickup spawns its own module.
	/// </summary>
	bool dropped = false;

	private ModuleRegisteredSignal _onModuleRegistered = new ModuleRegisteredSignal();
	public ModuleRegisteredSignal onModuleRegistered { get { return _onModuleRegistered; } }


	private static Dictionary<ModuleType, GameObject> _dropPrefabs;

	private static GameObject GetDropPrefab(ModuleType mt)
	{
		// Built on first use with one entry per ModuleType value, loaded from Resources by name; a
		// prefab that fails to load is stored as null rather than skipped.
		if(_dropPrefabs == null)
		{
			_dropPrefabs = new Dictionary<ModuleType, GameObject>();
			foreach(ModuleType m in System.Enum.GetValues(typeof(ModuleType)))
			{
				_dropPrefabs.Add(m, Resources.Load<GameObject>("Pickups/Blank/BlankPickup_" + m.ToString()));
			}
		}
		return _dropPrefabs[mt];
	}

	public static GameObject Drop(GameObject item)
	{
		GameObject gp = Instantiate(GetDropPrefab(item.GetInterface<IModule_View>().moduleType), item.transform.position, item.transform.rotation) as GameObject;
        // Passing false keeps the item's local position, rotation and scale, so they now apply
        // relative to the container instead of preserving its world pose.
        item.transform.SetParent(gp.GetComponentInChildren<PickupContainer>().transform, false);
		// Factors are optional; when none are found, null is passed on.
		IModuleFactors mf = item.GetInterfaceInChildren<IModuleFactors>(true);
		GameObject factors = null;
		if(mf != null)
		{
			factors = mf.gameObject;
		}
		ItemPickup ip = AddPUCompToThisGO(gp).AddComponent<ItemPickup>();
		ip.SetModule(item.GetComponent<Module_View>(), factors);
		return gp;
	}

	public UnityEngine.Transform guiParent { get { return transform.parent; } }

	[Inject]
	public AddModuleSignal addModule { get; set; }
	
	protected override bool _hasLabel { get { return false; } }
	protected override bool setColour { get { return false; } }
	protected override bool pickupOnTrigger { get { return false; } }
	

	private PickupContainer _pc;
	private PickupContainer pc
	{
		get
		{
			if(_pc == null)
			{
				_pc = GetComponentInChildren<PickupContainer>();
			}
			return _pc;
		}
	}
	
	protected override void Start()
	{
		base.Start();
		if(!dropped)
		{
			IModuleManager imgr = _injectionBinder.GetInstance<IModuleManager>(_view.moduleType);
			// Instantiated views carry a "(Clone)" suffix, so "Sword(Clone)" becomes "Sword"
			// before being passed to Spawn.
			GameObject g = imgr.Spawn(_view.name.Replace("(Clone)", string.Empty));
			g.transform.SetParent(pc.mount, false);
			IModuleFactors mf = g.GetInterfaceInChildren<IModuleFactors>(true);
			SetModule(g.GetComponent<Module_View>(), mf != null ? mf.gameObject : null);
		}
		// Runs on both paths and relies on SetModule having assigned _mesh before the scaling
		// below.
		SetupView(this._view.moduleType);
        GetComponentInChildren<PickupContainer>().transform.localScale *= 2.0f;
		_mesh.transform.localScale *= 2.0f;
	}

	public void SetModule(Module_View v, GameObject factors)
	{
		_view = v;
		_module = v.gameObject.GetInterface<IModule_Mediator>();
		_factors = factors;

        // Only the first call with a view sets up the mesh; later calls replace view, module and
        // factors but leave the first mesh on the mount.
        if(_mesh == null && _view != null)
        {
            _mesh = _view.GetComponentsInChildren<ModuleMesh>(true)[0].gameObject;
            // The held module's colliders, inactive ones included, are disabled so they take no
            // part in collisions or triggers while it is a pickup.
            Collider[] cols = _view.GetComponentsInChildren<Collider>(true);
            for(int i = 0; i < cols.Length; i++)
            {
                cols[i].enabled = false;
            }
		    _mesh.transform.SetParent(pc.mount, false);
		    _mesh.SetActive(true);
		}
		dropped = true;
	}

	protected override bool CanBePickedUp(IPickerUp ipu)
	{
		return ipu.CanPickUp(_view, this);
	}

	private void OnTriggerExit(Collider col)
	{
		IPickerUp ip = col.gameObject.GetInterfaceInParent<IPickerUp>();
		if(ip == null)
		{
			// Any object leaving the trigger must have an IPickerUp on itself or a parent,
			// otherwise this throws.
			throw new UnityEngine.MissingReferenceException("Objects on Player layer must include an IPickerUp object");
		}
		else
		{
			ip.PickupOutOfRange(this);
		}
	}
	
	protected override void OnPickUp(IPickerUp ipu, bool equipImmediately = false)
	{
		ipu.PickUp(this);
		// Picking up also tells the picker-up this pickup is out of range, as leaving the trigger
		// does.
		ipu.PickupOutOfRange(this);
		addModule.Dispatch(ipu, new ModuleData() {
			name = _view.name,
			mT = _view.moduleType,
			factors = _factors,
			equip = equipImmediately,
			slot = -1
		});
	}
}
