/*
 * Spawns a module and places it in a player's inventory. The manager comes from a binding named by
 * the module type. The spawned object is parented to the inventory at the inventory's position and
 * rotation. Optional flags tell the module's view to equip it at once into a given slot.
 */
using UnityEngine;
using strange.extensions.command.impl;
using strange.extensions.context.api;

// responsible for setting up module and adding it to module mediator list
public class AddModuleCmd : Command
{
    [Inject]
    public IPickerUp mediator { get; set; }

    [Inject]
    public ModuleData modData { get; set; }

    public IModuleManager manager { get; set; }

    public override void Execute()
    {
        manager = injectionBinder.GetInstance<IModuleManager>(modData.mT);

        GameObject module = manager.Spawn(modData.name);

        module.transform.parent = mediator.inventory.gameObject.transform;        
        module.transform.position = mediator.inventory.gameObject.transform.position;        
        module.transform.rotation = mediator.inventory.gameObject.transform.rotation;

        if(modData.equip)
        {
            IModule_View v = module.GetInterface<IModule_View>();
            v.equipImmediately = true;
            v.equipSlot = modData.slot;            
        }

        if(modData.factors != null)
        {
            IModuleFactors fac = module.GetInterfaceInChildren<IModuleFactors>();
            if(fac != null)
            {
                // When saved factors are passed in, they replace the module's own: the passed-in
                // object moves beside the default factors, and the default ModuleFactors component
                // is destroyed.
                modData.factors.transform.parent = fac.gameObject.transform.parent;
                GameObject.Destroy(fac as ModuleFactors);
            }
        }
    }
}
