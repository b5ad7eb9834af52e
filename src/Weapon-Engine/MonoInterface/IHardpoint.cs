/*
 * A hardpoint contract covering inventory setup, equip and dequip notices per slot, module and
 * slot queries, module input toggling, fire mode switching and input wiring.
 */
using UnityEngine;
using strange.extensions.view.api;

public interface IHardpoint
{
	GameObject gameObject {get;}
	void Setup (IInventory inventory);
	void OnEquipModule (IModule_Mediator module, int slotID, bool hullActivating = false);
	void OnDequipModule (IModule_Mediator module, int slotID, bool hullDeactivating = false);
	bool hasModule {get;}
	int numSlots {get;}
	IModule_Mediator ToggleModuleInput (bool on);
	FireMode SwitchFireMode ();
	// event triggered to main input reader
	void SetInput (IInputReader ir, MenuToggleSignal omt);
}
