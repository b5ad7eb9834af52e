/*
 * Equips a hull, always without hull activation. It then rebuilds the chassis around the hull in
 * order: collision layer, hull setup, hardpoints, inventory reactivation, then capacity.
 */
using UnityEngine;

using strange.extensions.context.api;

public class EquipHullCmd : EquipModuleCmd
{
    public override void Execute()
    {
        hullActivating = false;
        IModuleHull_Mediator hull = med as IModuleHull_Mediator;

        IChassis_Mediator chassis = hull.gameObject.GetInterfaceInParent<IChassis_Mediator>();

        base.Execute();

        hull.SetCollisionLayer(chassis.gameObject.layer);
        chassis.SetupHull(hull);
        chassis.inventory.SetupHardpoints(hull);
        chassis.inventory.Reactivate();
        chassis.inventory.SetupCapacity(hull.capacity);
    }
}
