/*
 * Model contract for a module, holding its chassis link, factor table and stun values, with two
 * setup paths: ApplyFactors or SetupWithoutFactors.
 */
using UnityEngine;
using System.Collections.Generic;

public interface IModule_Model : IActor_Model {
	string kModuleNameFull { get; }
    IChassis_Model chassisModel  { get; set; }
    Dictionary<ModuleFactor, ModuleFactorData> factors { get; }
	float stunChance { get; }
	float stunTimeMin { get; }
	float stunTimeMax { get; }
	void ApplyFactors (Dictionary<ModuleFactor, float> inputFactors);
	void SetupWithoutFactors ();
}
