/*
 * Serves the crafting blueprints found at Data/Blueprints, the resource path it gives its base
 * class, and looks up crafting costs. GetBlueprints returns each blueprint whose parts list the
 * module's actor name, and the explicit interface members forward to the base lookups.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using UnityEngine;

// The crafting blueprints (Resources/Data/Blueprints) and the nanite cost of crafting per result type and tier
// (Resources/Data/CraftCosts: one cost per tier, from tier 1).
public class BlueprintManager : NonActorUnlockMgrBase<Blueprint>, IBlueprintManager
{
    private Dictionary<ModuleType, List<float>> _costs;

    protected override string resourcesJsonPath { get { return "Data/Blueprints"; } }

    public List<IBlueprint> GetBlueprints(IModule_Mediator mod)
    {
        List<IBlueprint> ret = new List<IBlueprint>();
        foreach (IUnlockable u in unlockables)
        {
            IBlueprint bp = (IBlueprint)u;
            if (bp.parts.Contains(mod.actorName)) ret.Add(bp);
        }
        return ret;
    }

    public float GetCraftCost(ModuleType mt, int tier)
    {
        if (_costs == null)
        {
            _costs = JsonConvert.DeserializeTextAsset<Dictionary<ModuleType, List<float>>>("Data/CraftCosts");
        }
        List<float> c;
        if (!_costs.TryGetValue(mt, out c) || c.Count == 0) return 0f;
        // The cost table loads on the first call. The tier is clamped to the list: with costs [10,
        // 20, 30], tier 2 gives 20, tier 0 gives 10 and tier 5 gives 30. An unknown type or an
        // empty list costs 0.
        return c[Mathf.Clamp(tier - 1, 0, c.Count - 1)];
    }

    IUnlockable IUnlockablesMgr.GetUnlockable(string guid)
    {
        return GetUnlockable(guid);
    }

    ReadOnlyCollection<IUnlockable> IUnlockablesMgr.unlockables { get { return unlockables; } }
}
