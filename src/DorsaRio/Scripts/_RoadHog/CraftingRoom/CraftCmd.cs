/*
 * Crafts from a player's inventory. Check pays the blueprint's nanite cost from the chassis that
 * owns the inventory. Parent moves the result into that inventory and removes the inputs.
 * PostCraft records crafting stats for human players. Payment happens in Check, before the result
 * is spawned.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

using strange.extensions.context.api;

public class CraftCmd : CraftBaseCmd
{
    [Inject]
    public IInventory inv { get; set; }

    [Inject]
    public IStatsMgr statsMgr { get; set; }

    [Inject]
    public IBlueprintManager bpMgr { get; set; }

    protected override bool Check()
    {
        // The inventory must sit under a chassis; without one this throws rather than returning
        // false.
        IChassis_Mediator med = inv.gameObject.GetInterfaceInParent<IChassis_Mediator>();
        if(med == null)
        {
            throw new MissingComponentException("Inventory must be parented to chassis");
        }
        else
        {
            float costOfCrafting = bpMgr.GetCraftCost(blueprint.resultType, blueprint.tier);
            // confirm that we can craft using the blueprint

            if(!med.chassisModel.CanExpendAmmo(AmmoType.NANITES, costOfCrafting))
            {
                // Not enough nanites: the craft is refused, and nothing is spawned or spent.
                return false;
            }

            // The cost is spent as a one-entry nanite dictionary, and only after the affordability
            // check has passed.
            med.chassisModel.ExpendAmmo(new Dictionary<AmmoType, float> { { AmmoType.NANITES, costOfCrafting } }, null);
        }
        return true;
    }

    protected override void Parent(UnityEngine.GameObject go)
    {
        base.Parent(go);

        // check for passed in existing hull, if it's a hull type and it's equipped
        foreach(IModule_Mediator m in modules)
        {
            // An input hull with currentSlot above -1 was equipped, so the crafted result is told
            // to equip at once into slot 0 in its place. Only the first such hull matters.
            if(m.moduleType == ModuleType.HULL && m.currentSlot > -1)
            {
                go.GetComponent<IModule_View>().equipImmediately = true;
                go.GetComponent<IModule_View>().equipSlot = 0;
                break;
            }
        }


        // remove all these modules from our inventory
        inv.RemovePostCraft(modules);
        
        // make sure it's a child of our current chassis
        
        go.transform.position = inv.gameObject.transform.position;
        go.transform.rotation = inv.gameObject.transform.rotation;
        // Position and rotation are copied before parent is set; assigning transform.parent keeps
        // the world pose just matched to the inventory.
        go.transform.parent = inv.gameObject.transform;
    }

    protected override void PostCraft()
    {
        base.PostCraft();

        // AI and unowned chassis craft without recording stats.
        if(inv.chassis.playerID == PlayerID.AI || inv.chassis.playerID == PlayerID.NONE)
        {
            return;
        }


        // Each stat below is tagged with a key built from the result name, under the module
        // category.
        Dictionary<StatCat, string> statCat = new Dictionary<StatCat, string>()
        {
            { StatCat.MODULE, LangText.ToCompKey(blueprint.resultName, LangObjs.KEY_NAME) }
        };

        // Per-type counts: each listed type adds its own crafted count, plus a tier-specific count
        // for tier 2 or 3. Other types add nothing here.
        switch(blueprint.resultType)
        {
            case ModuleType.ENGINE:        
                statsMgr.AddStat(StatName.ENGINES_CRAFTED, 1.0f, inv.chassis.playerID, statCat);
                if(blueprint.tier == 2)
                {
                    statsMgr.AddStat(StatName.ENGINES_CRAFTED_T2, 1.0f, inv.chassis.playerID, statCat);
                }
                else if(blueprint.tier == 3)
                {
                    statsMgr.AddStat(StatName.ENGINES_CRAFTED_T3, 1.0f, inv.chassis.playerID, statCat);
                }
            break;

            case ModuleType.HULL:
                statsMgr.AddStat(StatName.HULLS_CRAFTED, 1.0f, inv.chassis.playerID, statCat);
                if(blueprint.tier == 2)
                {
                    statsMgr.AddStat(StatName.HULLS_CRAFTED_T2, 1.0f, inv.chassis.playerID, statCat);
                }
                else if(blueprint.tier == 3)
                {
                    statsMgr.AddStat(StatName.HULLS_CRAFTED_T3, 1.0f, inv.chassis.playerID, statCat);
                }
            break;

            case ModuleType.ITEM:
                statsMgr.AddStat(StatName.ITEMS_CRAFTED, 1.0f, inv.chassis.playerID, statCat);
                if(blueprint.tier == 2)
                {
                    statsMgr.AddStat(StatName.ITEMS_CRAFTED_T2, 1.0f, inv.chassis.playerID, statCat);
                }
                else if(blueprint.tier == 3)
                {
                    statsMgr.AddStat(StatName.ITEMS_CRAFTED_T3, 1.0f, inv.chassis.playerID, statCat);
                }
            break;

            case ModuleType.PRIMARY:
                statsMgr.AddStat(StatName.PRIMARIES_CRAFTED, 1.0f, inv.chassis.playerID, statCat);
                if(blueprint.tier == 2)
                {
                    statsMgr.AddStat(StatName.PRIMARIES_CRAFTED_T2, 1.0f, inv.chassis.playerID, statCat);
                }
                else if(blueprint.tier == 3)
                {
                    statsMgr.AddStat(StatName.PRIMARIES_CRAFTED_T3, 1.0f, inv.chassis.playerID, statCat);
                }
            break;

            case ModuleType.SECONDARY:
                statsMgr.AddStat(StatName.SECONDARIES_CRAFTED, 1.0f, inv.chassis.playerID, statCat);
                if(blueprint.tier == 2)
                {
                    statsMgr.AddStat(StatName.SECONDARIES_CRAFTED_T2, 1.0f, inv.chassis.playerID, statCat);
                }
                else if(blueprint.tier == 3)
                {
                    statsMgr.AddStat(StatName.SECONDARIES_CRAFTED_T3, 1.0f, inv.chassis.playerID, statCat);
                }
            break;

        }

        // Totals across types. A tier 3 hull adds one each to HULLS_CRAFTED, HULLS_CRAFTED_T3,
        // MODULES_CRAFTED_T3 and MODULES_CRAFTED; a tier 1 hull adds only the first and last.
        if(blueprint.tier == 2)
        {
            statsMgr.AddStat(StatName.MODULES_CRAFTED_T2, 1.0f, inv.chassis.playerID, statCat);
        }
        else if(blueprint.tier == 3)
        {
            statsMgr.AddStat(StatName.MODULES_CRAFTED_T3, 1.0f, inv.chassis.playerID, statCat);
        }
        statsMgr.AddStat(StatName.MODULES_CRAFTED, 1.0f, inv.chassis.playerID, statCat);

        
    }

}
