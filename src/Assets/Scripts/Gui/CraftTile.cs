using UnityEngine;
using System.Collections.Generic;
using strange.extensions.signal.impl;
using UnityEngine.Events;

/// <summary>
/// A module tile for a crafting result. Init stores the blueprint and parts, and the injected dummy
/// signal is dispatched once with a lazily created CraftDummyParent. When that parent reports a
/// registered module, the tile shows the module and rewires its click to onCraftClick. Selecting
/// the tile dispatches onCraftSelect with the same blueprint and parts.
/// </summary>
public class CraftTile : ModuleTile {
	/* INTERFACE */
	[Inject] public CraftDummySignal _craftDummy { get { return __craftDummy; } set { 
			__craftDummy = value;
			if (craftDummy) {
				value.Dispatch(dummyParent, parts, blueprint);
				craftDummy = false;
			}
		} }
	public IBlueprint blueprint { get; private set; }
	/// <summary>Modules excluding system. Needed since tiles spawn pre-module ction.</summary>
	public List<IModule_Mediator> parts { get; private set; }

	public override bool hasBlueprint { get {return blueprint != null; } }
	public override bool hasParts { get { return parts != null; } }

	private Signal<UIInteractable, IBlueprint, List<IModule_Mediator>> _onCraftClick = 
		new Signal<UIInteractable, IBlueprint, List<IModule_Mediator>>();
	public Signal<UIInteractable, IBlueprint, List<IModule_Mediator>> onCraftClick { get { return _onCraftClick; } }
	private Signal<UIInteractable, IBlueprint, List<IModule_Mediator>> _onCraftSelect = 
		new Signal<UIInteractable, IBlueprint, List<IModule_Mediator>>();
	public Signal<UIInteractable, IBlueprint, List<IModule_Mediator>> onCraftSelect { get { return _onCraftSelect; } }

	/* SIGNAL */
	private IGuiInventory _parent;
	private CraftDummySignal __craftDummy;
	private bool craftDummy = true;

	/* INTERNAL */
	private CraftDummyParent _dummyParent;
	/// <summary>
	/// The component is added to this GameObject on first access, and its listener is attached only
	/// then, so repeated reads don't stack handlers.
	/// </summary>
	protected CraftDummyParent dummyParent { get {
			if (_dummyParent == null) {
				_dummyParent = gameObject.AddComponent<CraftDummyParent>();
				_dummyParent.onModuleRegistered.AddListener(OnDummyModuleRegistered);
			}
			return _dummyParent;
		} }

	/* INIT */
	public void Init(IBlueprint bp, List<IModule_Mediator> p) {
		blueprint = bp;
		parts = p;
		if (_craftDummy != null && craftDummy) {
			_craftDummy.Dispatch(dummyParent, parts, blueprint);
			craftDummy = false;
		}
	}

	/* AUX */
	private void OnDummyModuleRegistered(IModule_Mediator mod) {
		SetModule(mod, true);
		// Clearing first means a click only dispatches onCraftClick, and repeated module
		// registrations don't accumulate duplicate listeners.
		onBtnClick.RemoveAllListeners();
		onBtnClick.AddListener(() => onCraftClick.Dispatch(this, blueprint, parts));
	}

	/* OVERRIDE */
	protected override void PostSelect() {
		base.PostSelect();
		onCraftSelect.Dispatch(this, blueprint, parts);
	}
}
