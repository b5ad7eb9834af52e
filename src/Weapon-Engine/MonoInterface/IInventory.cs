/*
 * Declares a chassis inventory that registers, equips, dequips and drops modules addressed by
 * ModuleType and id. It exposes the active hull, engine, primary and secondary, along with
 * capacity and occupancy, and it handles usable items and health. Signals report equips and
 * dequips per category, updates to modules, craftables, items and slots, and item use or failure.
 * Inject takes an injection binder, and SetupHardpoints takes a hull.
 */
using UnityEngine;
using System.Collections.Generic;
using strange.extensions.injector.api;
using strange.extensions.command.api;
using strange.extensions.command.impl;
using strange.extensions.signal.impl;
using System.Collections.ObjectModel;

public interface IInventory
{
    /// <summary>
    /// There are sixteen equip signals: on and post variants of equip and dequip, for each of
    /// engine, hull, primary and secondary.
    /// </summary>
    EquipModuleSignal onEquipEngine {get;}
    EquipModuleSignal onEquipHull {get;}
    EquipModuleSignal onEquipPrimary {get;}
    EquipModuleSignal onEquipSecondary {get;}
    EquipModuleSignal onDequipEngine {get;}
    EquipModuleSignal onDequipHull {get;}
    EquipModuleSignal onDequipPrimary {get;}
    EquipModuleSignal onDequipSecondary {get;}

    EquipModuleSignal postEquipEngine {get;}
    EquipModuleSignal postEquipHull {get;}
    EquipModuleSignal postEquipPrimary {get;}
    EquipModuleSignal postEquipSecondary {get;}
    EquipModuleSignal postDequipEngine {get;}
    EquipModuleSignal postDequipHull {get;}
    EquipModuleSignal postDequipPrimary {get;}
    EquipModuleSignal postDequipSecondary {get;}

    InventorySignal onUpdateModule {get;} // I: INV, GUI
    UpdateCraftablesSignal onUpdateCraftables {get;}

    Signal<List<IModuleItem_Mediator>, int, UpdateItemMode> onUpdateItems {get;}
    Signal<IModuleItem_Mediator> onUseItem {get;}
    Signal<IModuleItem_Mediator> onItemUseFail {get;}
    Signal<IntEvent> onUpdateSlots {get;}
	List<IModule_Mediator> modules {get;}
	IModuleHull_Mediator activeHull {get;}
    IModuleEngine_Mediator activeEngine {get;}
    IModuleWeapon_Mediator activePrimary {get;}
    IModuleWeapon_Mediator activeSecondary {get;}
	GameObject gameObject {get;}
	IChassis_Mediator chassis { get; }
    int capacity { get; }
    int occupied { get; }


    bool CanAddModule (IModule_View module, List<IModule_Mediator> craftParts = null);
    bool CanAddModule (IModule_Mediator module, List<IModule_Mediator> craftParts = null);
	bool CanDequipModule(IModule_Mediator module);

	void Inject (IInjectionBinder ib);
    void SetupHardpoints (IModuleHull_Mediator h);
    void SetupCapacity (int cap);
	/// <summary>
	/// Returns a bool, unlike the void RegisterModule on the chassis mediator and model.
	/// </summary>
	bool RegisterModule (IModule_Mediator module);
    /// <summary>
    /// slot defaults to -1 and hullActivating to false. DequipModule and DropModule take no slot,
    /// only ModuleType and id.
    /// </summary>
    void EquipModule (ModuleType mt, int id, int slot = -1, bool hullActivating = false);
	void DequipModule (ModuleType mt, int id, bool hullActivating = false);
    void DropModule (ModuleType mt, int id);
    void DropModules (List<IModule_Mediator> modules);
    void ClearModules ();
    void Reactivate ();
    void NextItem ();
    void PrevItem ();
    void UseItem ();
    void UseItem (IModuleItem_Mediator item);
    void UseHealth ();
	void DropHealth ();

    /// <summary>
    /// These take the same module, slot and hull flag as IHardpoint's OnEquipModule and
    /// OnDequipModule.
    /// </summary>
    void ModuleEquipped (IModule_Mediator mod, int slot, bool hullActivating);
    void ModuleDequipped (IModule_Mediator mod, int slot, bool hullDeactivating);

    void PollInventory();

    /// <summary>
    /// moduleType defaults to 0, and the results are grouped into read-only lists per ModuleType.
    /// </summary>
    Dictionary<ModuleType, ReadOnlyCollection<IModule_Mediator> > GetModules (ModuleType moduleType = 0);

    void RemovePostCraft (List<IModule_Mediator> parts);
}
