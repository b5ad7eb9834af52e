/*
 * Registers a module with the manager for its type, then attaches it to a holder. A
 * CraftDummyParent on its direct parent comes first, then the nearest inventory above it. Failing
 * both, it must sit under a Pickup or a MissingComponentException is thrown.
 */
using System;

using UnityEngine;

using strange.extensions.command.impl;

using strange.extensions.injector.api;

public class RegisterModuleCmd : Command
{
    [Inject]
    public IModule_Mediator med { get; set; }

    public IModuleManager manager { get; set; }

    public override void Execute()
    {
        manager = injectionBinder.GetInstance<IModuleManager>(med.moduleType);
        manager.RegisterActor(med);

        var craft = med.gameObject.transform.parent.GetComponent<CraftDummyParent>();
        if (craft != null)
        {
            craft.Subscribe(med);
        }
        else
        {
            var inv = med.gameObject.GetInterfaceInParent<IInventory>();
            if (inv != null)
            {
                if (inv.RegisterModule(med))
                {
                    // A module the inventory accepts but leaves without a slot (negative index) is
                    // deactivated.
                    if (med.currentSlot < 0)
                    {
                        med.gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                var pickup = med.gameObject.GetComponentInParent<Pickup>();
                if (pickup == null)
                {
                    throw new MissingComponentException("Module " + med.moduleType + " must be added to Inventory, Pickup or CraftDummyParent!");
                }
            }
        }
    }
}
