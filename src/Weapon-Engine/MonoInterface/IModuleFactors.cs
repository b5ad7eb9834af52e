using System.Collections.Generic;
using UnityEngine;
/* 
 * Accessor: Modules with Module_Mediator
 * Settings Changers (ItemMods)
 * IModuleFactors made up of a num of factor interfaces - which have ModuleFactorType getters (var name equals that) and single factor setters
*/
public interface IModuleFactors
{
    Dictionary<ModuleFactor,float> factors {get;}

	GameObject gameObject {get;}
    bool hasFactors {get;}
    bool hasVariablePrj {get;}

    Dictionary<ModuleFactor,float> ApplyFactors (IModule_Model model);

    void Craft (List<IModuleFactors> inputFactors);
	void Clone (SavedModule savedModule);
}
