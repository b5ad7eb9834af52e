/*
 * Template for crafting. Check gates the whole run. The result is spawned from the manager bound
 * to the blueprint's result type and given the input modules' factors. Parent then places it and
 * PostCraft finishes. Subclasses override these three hooks; the base versions accept and do
 * nothing.
 */
using UnityEngine;
using System.Collections.Generic;

using strange.extensions.command.impl;
using strange.extensions.context.api;

public class CraftBaseCmd : Command
{
    [Inject]
    public List<IModule_Mediator> modules { get; set; }

    [Inject]
    public IBlueprint blueprint { get; set; }

    public override void Execute()
    {
        if(Check())
        {
            IModuleManager mfgMgr = injectionBinder.GetInstance<IModuleManager>(blueprint.resultType);
            GameObject result = mfgMgr.Spawn(blueprint.resultName);

            IModuleFactors resultFactors = result.GetInterfaceInChildren<IModuleFactors>();
            if(resultFactors != null)
            {
                List<IModuleFactors> facs = new List<IModuleFactors>();
                foreach(IModule_Mediator m in modules)
                {
                    IModuleFactors fac = m.gameObject.GetInterfaceInChildren<IModuleFactors>();
                    if(fac != null)
                    {
                        facs.Add(fac);
                    }
                }

                // Craft is called only when the result has factors and at least one input module
                // has them; inputs without factors are skipped.
                if(facs.Count > 0)
                {
                    resultFactors.Craft(facs);
                }
            }

            Parent(result);

            PostCraft();
        }    
    }

    protected virtual bool Check()
    {
        return true;
    }

    protected virtual void Parent(GameObject go)
    {
    }

    protected virtual void PostCraft()
    {
    }
}
