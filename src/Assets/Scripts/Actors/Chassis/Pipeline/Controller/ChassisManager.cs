/*
 * Chassis-family actor manager that loads actors from the "Chassis/" path and cleans stored model
 * JSON as IChassis_Model.
 */
using UnityEngine;

public abstract class ChassisManager : ActorManager, IChassisManager
{
    protected override string ACTORS_PATH { get { return "Chassis/"; } }
    public abstract ChassisType chassisType { get; }

    protected override string CallCleanupModel(string json)
    {
        return this.CleanupModel<IChassis_Model>(json);
    }
}
