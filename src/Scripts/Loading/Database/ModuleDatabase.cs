/*
 * Five concrete managers each pin down one module kind by supplying its ModuleType, its sub-folder
 * name and the model interface that CleanupModel is parameterised with, so the shared ActorManager
 * loading logic can process engines, hulls, items and both weapon classes alike. ModuleManager
 * adds the parts common to all modules: the "Modules/" actors path and the MODULE unlock category.
 * Each subclass differs only in those three overrides, so a new module kind needs a matching type
 * value, folder and model interface. ModuleMesh declares no members of its own.
 */
using UnityEngine;
using Newtonsoft.Json;

public class EngineManager : ModuleManager
{
    public override ModuleType moduleType
    {
        get { return ModuleType.ENGINE; }
    }

    protected override string SUB_PATH
    {
        get { return "Engines"; }
    }

    /// <summary>
    /// Dispatches the JSON to the generic CleanupModel with the engine model interface, letting the
    /// base class clean up data without knowing the concrete module type.
    /// </summary>
    protected override string CallCleanupModel(string json)
    {
        return CleanupModel<IModuleEngine_Model>(json);
    }
}

public class HullManager : ModuleManager
{
    public override ModuleType moduleType
    {
        get { return ModuleType.HULL; }
    }

    protected override string SUB_PATH
    {
        get { return "Hulls"; }
    }

    protected override string CallCleanupModel(string json)
    {
        return CleanupModel<IModuleHull_Model>(json);
    }
}

public class ItemManager : ModuleManager
{
    public override ModuleType moduleType
    {
        get { return ModuleType.ITEM; }
    }

    protected override string SUB_PATH
    {
        get { return "Items"; }
    }

    protected override string CallCleanupModel(string json)
    {
        return CleanupModel<IModuleItem_Model>(json);
    }
}

/// <summary>
/// Abstract, because moduleType and the SUB_PATH and CallCleanupModel overrides must come from each
/// concrete module manager.
/// </summary>
public abstract class ModuleManager : ActorManager, IUnlockablesMgr, IActorManager, IModuleManager
{
    public abstract ModuleType moduleType
    {
        get;
    }

    protected override string ACTORS_PATH
    {
        get { return "Modules/"; }
    }

    protected override UnlockCat _unlockCategory
    {
        get
        {
            return UnlockCat.MODULE;
        }
    }
}

public class PrimaryManager : ModuleManager
{
    public override ModuleType moduleType
    {
        get { return ModuleType.PRIMARY; }
    }

    protected override string SUB_PATH
    {
        get { return "PrimaryWeapons"; }
    }

    protected override string CallCleanupModel(string json)
    {
        return CleanupModel<IWeaponPrimary_Model>(json);
    }
}

public class SecondaryManager : ModuleManager
{
    public override ModuleType moduleType
    {
        get { return ModuleType.SECONDARY; }
    }

    protected override string SUB_PATH
    {
        get { return "SecondaryWeapons"; }
    }

    protected override string CallCleanupModel(string json)
    {
        return CleanupModel<IWeaponSecondary_Model>(json);
    }
}

public class ModuleMesh : MonoBehaviour
{
}
