/*
 * Manages a group of child hardpoints of one module type, with one child marked active to receive
 * input unless the switch is linked. Input events from the reader either cycle the active slot or
 * cycle every child's fire mode. Inventory equip and dequip events place modules into children and
 * keep a filled slot active. Each successful switch or fire-mode change plays an optional sound
 * and dispatches a signal carrying the new module or mode, for listeners such as behaviour trees.
 */
using UnityEngine;
using System;

public class HardpointSwitch:Hardpoint {
	private bool linked=false;
	protected int numEquipped=0;
	
	//Sound Events
	[FMODUnity.EventRef][SerializeField] private string _switchSound = null; //Different slot	
	[SerializeField][FMODUnity.EventRef] private string _switchFireModeSound = null; //Switch

	//Signals for behaviour trees
	private strange.extensions.signal.impl.Signal<IModule_Mediator> _onSwitch = new strange.extensions.signal.impl.Signal<IModule_Mediator>();
	private strange.extensions.signal.impl.Signal<FireMode> _onSwitchFireMode = new strange.extensions.signal.impl.Signal<FireMode>();
	
	public strange.extensions.signal.impl.Signal<IModule_Mediator> onSwitch { get { return _onSwitch; }}
	public strange.extensions.signal.impl.Signal<FireMode> onSwitchFireMode { get { return _onSwitchFireMode; }}

	/// <summary>
	/// Index into children of the slot whose module takes input; it starts at 0 and changes only
	/// through SwitchTo.
	/// </summary>
	public int activeChild{ get; private set; }
	
	public override int numSlots { get { return children.Count; } }
	
	
	//Cycle through child hardpoints to select the next active weapon
	private void OnSwitch(InputEvent evt) {
		// Ignored when there are no slots or when the switch is linked, since then all children
		// are active together.
		if(numSlots>0 && !linked) {
			if(Switch()) if(_switchSound!=null) 
					{
						Sound.PlayLocal(_switchSound, transform);
					}
		}
	}
	
	private bool Switch() {
		int newSlot = activeChild;
		int count = 0;
		// Steps forward from the active slot, wrapping to 0, until it reaches a slot holding a
		// module or has taken numSlots steps. Example: three slots, active 1, slot 2 empty and
		// slot 0 filled: it tries 2, then 0, and stops. If no slot is filled, the loop ends back
		// on activeChild and SwitchTo returns false.
		do{
			newSlot++;
			if(newSlot>=children.Count) newSlot=0;
			count++;
		}
		while (count<numSlots && !children[newSlot].hasModule);
		
		return SwitchTo(newSlot);
	}
	
	protected bool SwitchTo(int newActive) {
		// Rejects the current slot and empty slots, so a failed cycle plays no sound. The old
		// child's input is turned off before the new one's is turned on.
		if(newActive!=activeChild && children[newActive].hasModule) {
			children[activeChild].ToggleModuleInput(false);
			
			activeChild = newActive;
			IModule_Mediator newModule = children[activeChild].ToggleModuleInput(true);
			// Listeners are told only when the child returns a module.
			if(newModule!=null) _onSwitch.Dispatch(newModule);
			
			return true;
		}
		return false;
	}
	
	//Cycle through firemodes
	protected void OnSwitchFireMode(InputEvent evt) {
		FireMode mode = FireMode.NONE;
		// Every child is switched, but mode keeps only the last child's result, and that result
		// decides the sound and the signal.
		foreach (IHardpoint child in children) {
			mode = child.SwitchFireMode();
		}
		if(mode!=FireMode.NONE) {
			if(_switchFireModeSound!=null) {
					Sound.PlayLocal(_switchFireModeSound, transform);
			}
			onSwitchFireMode.Dispatch(mode);
		}
	}
	
	
	protected override void SubscribeTo (IInputReader ir) {
		base.SubscribeTo (ir);
		// Only primary switches get fire-mode cycling; secondary ones get slot switching alone.
		if(moduleType==ModuleType.PRIMARY) {
			ir.onSwitch1.AddListener(OnSwitch);
			ir.onFireMode1.AddListener(OnSwitchFireMode);
		}
		if(moduleType==ModuleType.SECONDARY) ir.onSwitch2.AddListener(OnSwitch);
		
	}
	
	protected override void UnsubscribeTo (IInputReader ir) {
		base.UnsubscribeTo (ir);
		if(moduleType==ModuleType.PRIMARY) {
			ir.onSwitch1.RemoveListener(OnSwitch);	
			ir.onFireMode1.RemoveListener(OnSwitchFireMode);
		}
		if(moduleType==ModuleType.SECONDARY) ir.onSwitch2.RemoveListener(OnSwitch);
			
	}
	
	protected override void SubscribeTo (IInventory inventory) {
		switch(moduleType){
		case ModuleType.ENGINE:
			inventory.onEquipEngine.AddListener(OnEquipModule);
			inventory.onDequipEngine.AddListener(OnDequipModule);
			break;
		case ModuleType.PRIMARY:
			inventory.onEquipPrimary.AddListener(OnEquipModule);
			inventory.onDequipPrimary.AddListener(OnDequipModule);
			break;
		case ModuleType.SECONDARY:
			inventory.onEquipSecondary.AddListener(OnEquipModule);
			inventory.onDequipSecondary.AddListener(OnDequipModule);
			break;
		}	
	}
	
	protected override void UnsubscribeTo (IInventory inventory) {
		base.UnsubscribeTo (inventory);
		switch(moduleType){
		case ModuleType.ENGINE:
			inventory.onEquipEngine.RemoveListener(OnEquipModule);
			inventory.onDequipEngine.RemoveListener(OnDequipModule);
			break;
		case ModuleType.PRIMARY:
			inventory.onEquipPrimary.RemoveListener(OnEquipModule);
			inventory.onDequipPrimary.RemoveListener(OnDequipModule);
			break;
		case ModuleType.SECONDARY:
			inventory.onEquipSecondary.RemoveListener(OnEquipModule);
			inventory.onDequipSecondary.RemoveListener(OnDequipModule);
			break;
		}	
	}
	
	public override void OnEquipModule (IModule_Mediator module, int slotID, bool hullActivating) {
		//Behaviour of equipping modules for switches (always equip first free slot, if linked, always all)
		if(slotID>=0) { //Is specific slotID with target
			if(slotID>=children.Count) throw new ArgumentOutOfRangeException("SlotID ("+slotID+") higher than maximum slot ("+(children.Count-1)+") for "+moduleType);
			children[slotID].OnEquipModule(module, slotID, false);
			bool isActive = slotID==activeChild||linked;
			children[slotID].ToggleModuleInput(isActive);
			
		}
		else {
			//Find next free slot
			bool found = false;
			if(!children[activeChild].hasModule) {
				children[activeChild].OnEquipModule(module, activeChild, false);
				found=true;
			}
			
			if(!found) for(int i=0;i<children.Count;i++) {
				if(!children[i].hasModule) {
					children[i].OnEquipModule(module, i, false);
					// A slot that is not active gets input only when the switch is linked.
					children[i].ToggleModuleInput(linked);
					found = true;
					break;
				}
			}
			//If none found - equip in current slot (replacing previous module)
			if(!found) {
				children[activeChild].OnEquipModule(module, activeChild, false);
			}
		}
		// Modules flagged switchTo become active in the slot they report. SwitchTo does nothing if
		// that slot is already active or empty.
		if(module.switchTo) SwitchTo(module.currentSlot);
	}
	
	public override void OnDequipModule (IModule_Mediator mod, int slotID, bool hullDeactivating) {
		if(slotID<0) throw new System.Exception("Trying to remove non-equipped module from hardpoint (slotID<0)");
		if(slotID>=children.Count) throw new IndexOutOfRangeException("Trying to remove module "+slotID+" from switch with "+children.Count+" hardpoints");
		
		//Deactivate module / clear slot
		children[slotID].OnDequipModule(mod, slotID, false);
		
		//If not empty - try switching.
		if(numSlots>1 && !children[activeChild].hasModule) Switch();
	}
	
	protected void OnDequipSecondary(IModule_Mediator module, int slotID, bool hullDeactivating) {
		OnDequipModule(module, 0, hullDeactivating);
	}

	protected override void Awake() {
		// Fails at startup for the types that the inventory subscriptions above do not handle.
		if(moduleType==ModuleType.NONE || moduleType==ModuleType.HULL) throw new System.Exception("Hardpoint Switch must be type ENGINE, PRIMARY or SECONDARY");
	}
}
