/*
 * Equips a module into a slot of the chassis it sits under; without a chassis parent, this throws.
 */
using UnityEngine;
using System.Collections.Generic;

using strange.extensions.command.impl;
using strange.extensions.context.api;

public class EquipModuleCmd : Command
{
    [Inject]
    public IModule_Mediator med { get; set; }

    [Inject]
    public int slotID { get; set; }

    [Inject]
    public bool hullActivating { get; set; }

    [Inject(GApp.bMENU)]
    public ISetting<Dictionary<PlayerID, bool>> inMenu { get; set; }

    public override void Execute()
    {        
        IChassis_Mediator chassis = med.gameObject.GetInterfaceInParent<IChassis_Mediator>();

        if(chassis == null)
        {
            throw new MissingReferenceException("Chassis not found as parent of module");
        }


        // A module not yet in any slot is first bound to its chassis, model, player and input. It
        // starts paused if that player is in a menu.
        if(med.currentSlot < 0)
        {
            med.chassis = chassis;
            med.chassisModel = chassis.chassisModel;
            med.playerID = chassis.playerID;
            med.SetInput(chassis.input);

            if(inMenu.val != null && inMenu.val.ContainsKey(chassis.playerID) && inMenu.val[chassis.playerID])
            {
                med.PauseInput(true);
            }
        }

        // reset equip immediately
        med.equipImmediately = false;
        // The flag is cleared before the inventory call, so it does not stay set after this equip.
        chassis.inventory.EquipModule(med.moduleType, med.id, slotID, hullActivating);  
    }
}
