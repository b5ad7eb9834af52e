/*
 * Chassis view holding a chassis type set in the inspector, a settable health maximum, and zero
 * drop force.
 */
using UnityEngine;

public class Chassis_View : Actor_View, IChassis_View
{
    [SerializeField]
    private ChassisType _chassisType;

    public ChassisType chassisType { get { return _chassisType; } }

    public float maxHealth
    {
        protected get; set;
    }

    public virtual Vector3 dropForce { get { return Vector3.zero; } }
}
