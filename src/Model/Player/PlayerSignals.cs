/*
 * Declares the StrangeIoC signals for registering and unregistering actors, modules, hulls and
 * chassis, and for menu, inventory, equip and collision-layer events. Each class only fixes its
 * payload types.
 */
using UnityEngine;
using strange.extensions.signal.impl;

public class RegisterActorSignal : Signal<IActor_Mediator> { }
public class RegisterModuleSignal : Signal<IModule_Mediator> { }
public class RegisterHullSignal : Signal<IModuleHull_Mediator> { }
public class RegisterChassisSignal : Signal<IChassis_Mediator> { }

public class UnregisterModuleSignal : Signal<IModule_Mediator> { }
public class UnregisterChassisSignal : Signal<IChassis_Mediator> { }

public class MenuToggleSignal : Signal<bool> { }
public class HardpointsSetupSignal : Signal<HardpointSetupList> { }
public class AddModuleSignal : Signal<IPickerUp, ModuleData> { }
/// <summary>
/// The payload is the player, saved modules keyed first by string and then by int, and a list of
/// strings.
/// </summary>
public class PopulateChassisSignal : Signal<IPlayer_Mediator, System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<int, SavedModule>>, System.Collections.Generic.List<string>> { }
public class EquipModuleSignal : Signal<IModule_Mediator, int, bool> { }
/// <summary>
/// It inherits the module, int and bool payload, but as a separate type it can be bound to its own
/// listeners apart from EquipModuleSignal.
/// </summary>
public class EquipHullSignal : EquipModuleSignal { }
public class UseItemSignal : Signal<IModuleItem_Mediator> { }
public class UpdateInventorySignal : Signal<IInventory, ModuleType, System.Collections.Generic.Dictionary<ModuleType, System.Collections.ObjectModel.ReadOnlyCollection<IModule_Mediator>>, bool> { }
public class InventorySignal : Signal<IModule_Mediator, bool> { }
public class ModuleRegisteredSignal : Signal<IModule_Mediator> { }
public class ShuntCollisionLayerSignal : Signal<bool> { }
