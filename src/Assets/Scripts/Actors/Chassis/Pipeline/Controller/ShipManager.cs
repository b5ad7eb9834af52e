/*
 * Specializes ChassisManager by overriding three properties with fixed values: chassis type SHIP,
 * SUB_PATH "Ships" and unlock category MOB.
 */
using UnityEngine;
using strange.extensions.signal.impl;

public class ShipManager : ChassisManager
{
    public ShipManager() { }
    public override ChassisType chassisType
    {
        get { return ChassisType.SHIP; }
    }

    protected override string SUB_PATH
    {
        get { return "Ships"; }
    }

    protected override UnlockCat _unlockCategory
    {
        get { return UnlockCat.MOB; }
    }
}
