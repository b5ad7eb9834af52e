/*
 * Mediator contract for a module: it links a module to its chassis and chassis model, exposes
 * localized text keys, factor data and slot state, and forwards activation and input control.
 */
using UnityEngine;
using System.Collections.Generic;

public interface IModule_Mediator : ICraftable, IActor_Mediator {
	strange.extensions.signal.impl.Signal<IModule_Mediator> onRegistered { get; }
	LangKeyData moduleName { get; }
	LangKeyData moduleNameModifier { get; }
	LangKeyData moduleIcon { get; }
	LangKeyData moduleInfo { get; }
	
	IChassis_Mediator chassis { get ; set ; }
	IChassis_Model chassisModel { get ; set ; }
	ModuleType moduleType { get ; }
	bool switchTo { get; }
	bool equipImmediately { get ; set ; }
	int equipSlot { get ; set ; }
	GameObject mesh { get; }
	SaveMode serializeMode { get; }
	Dictionary<ModuleFactor, ModuleFactorData> factors { get; }
	List<FactorInfo> factorInfos { get; }
	int currentSlot { get; }
	int size { get; }
	bool isVariable { get; }
	/// <summary>
	/// hullActivating defaults to false, so callers need pass only hardpoints and slotID.
	/// </summary>
	void MakeActive (Transform[] hardpoints, int slotID, bool hullActivating = false);
	void MakeInactive ();
	void SetInput (IInputReader ir);
	void ToggleInput (bool on);
	void PauseInput (bool pause);
}
