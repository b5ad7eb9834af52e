/*
 * Specializes ChassisManager with fixed values: chassis type TURRET and SUB_PATH "Turrets".
 */
using UnityEngine;
using strange.extensions.signal.impl;

public class TurretManager : ChassisManager
{
    public TurretManager() { }
    public override ChassisType chassisType
    {
        get { return ChassisType.TURRET; }
    }

    protected override string SUB_PATH
    {
        get { return "Turrets"; }
    }

    /// <summary>
    /// Same MOB category as ShipManager, so only chassis type and SUB_PATH differ between the two.
    /// </summary>
    protected override UnlockCat _unlockCategory
    {
        get { return UnlockCat.MOB; }
    }
}
