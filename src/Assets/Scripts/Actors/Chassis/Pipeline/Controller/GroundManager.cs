/*
 * Chassis manager for ground actors: reports GROUND as its chassis type, uses the "Ground"
 * sub-path, and files unlocks under the MOB category.
 */
using UnityEngine;
using strange.extensions.signal.impl;

public class GroundManager : ChassisManager
{
    public GroundManager() { }
    public override ChassisType chassisType
    {
        get { return ChassisType.GROUND; }
    }

    protected override string SUB_PATH
    {
        get { return "Ground"; }
    }

    protected override UnlockCat _unlockCategory
    {
        get { return UnlockCat.MOB; }
    }
}
