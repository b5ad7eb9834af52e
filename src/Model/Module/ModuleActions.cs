/*
 * Declares the StrangeIoC signal types for module ammo, health, hardpoint setup, crafting and
 * player input. Each class only fixes the payload types that Dispatch carries and that listeners
 * receive.
 */
using UnityEngine;
using strange.extensions.signal.impl;

public class UpdateAmmoSignal : Signal<AmmoEvent, PlayerID, IModule_Mediator> { }
public class UpdateHealthSignal : Signal<FloatEvent, PlayerID> { }
public class DropAmmoSignal : Signal<AmmoType, float> { }
public class SetupHardpointsSignal : Signal<IHardpointController, IInventory> { }
public class CraftSignal : Signal<IInventory, System.Collections.Generic.List<IModule_Mediator>, IBlueprint> { }
public class CraftDummySignal : Signal<CraftDummyParent, System.Collections.Generic.List<IModule_Mediator>, IBlueprint> { }
public class UpdateCraftablesSignal : Signal<System.Collections.Generic.Dictionary<IBlueprint, System.Collections.Generic.List<System.Collections.Generic.List<IModule_Mediator>>>, bool> { }

public class InputSignal : Signal<InputEvent> { }
public class InputSignalFloat : Signal<float, InputEvent> { }
public class InputSignalBool : Signal<bool, InputEvent> { }
public class InputSignalThrust : Signal<InputThrust> { }
public class InputSignalRotate : Signal<InputRotate> { }
/// <summary>
/// Carries no payload, so its listeners take no arguments.
/// </summary>
public class InputSignalEnd : Signal { }

public class InputReaderSignal : Signal<IInputReader> { }
