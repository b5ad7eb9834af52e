/*
 * Rebuilds a player's chassis from saved data, keyed by module name, then by an int key within
 * that name. The inventory is cleared and one hull is added first, preferring an equipped one.
 * Every other saved module follows. Each saved perk is dispatched after the post-populate and
 * pre-perk hooks.
 */
using UnityEngine;
using System.Collections.Generic;

using strange.extensions.command.impl;
using strange.extensions.context.api;

public class PopulateChassisCmd : Command
{
    [Inject]
    public IPlayer_Mediator chassis { get; set; }

    [Inject]
    public Dictionary<string, Dictionary<int, SavedModule>> modules { get; set; }

    [Inject]
    public List<string> perkIDs { get; set; }

    [Inject]
    public AddModuleSignal addModule { get; set; }

    [Inject]
    public AddPerkSignal addPerk { get; set; }

    public override void Execute()
    {
        chassis.inventory.ClearModules();

        // Always add the hull first
        int hullModKey = -1;
        string hullModName = string.Empty;
        bool hullFound = false;
        // Breaking the inner loop only leaves that name's entries; hullFound then breaks the outer
        // loop.
        foreach(KeyValuePair<string, Dictionary<int, SavedModule>> kv in modules)
        {
            foreach( KeyValuePair<int, SavedModule> v in kv.Value)
            {
                if(v.Value.type == ModuleType.HULL)
                {
                    if(v.Value.slot > -1)
                    {
                        // Don't break our mod list incase the first hull found is unequipped
                        AddModule(v.Value, kv.Key);
                        hullModKey = v.Key;
                        hullModName = kv.Key;
                        hullFound = true;

                        break;
                    }                
                }
            }

            if(hullFound)
            {
                break;
            }
        }

        // Couldn't find an equipped hull, look for an unequipped one
        if(hullModKey < 0)
        {
            // Any hull qualifies in this pass.
            hullFound = false;
            foreach(KeyValuePair<string, Dictionary<int, SavedModule>> kv in modules)
            {
                foreach( KeyValuePair<int, SavedModule> v in kv.Value)
                {
                    if(v.Value.type == ModuleType.HULL)
                    {
                        AddModule(v.Value, kv.Key);
                        hullModKey = v.Key;
                        hullModName = kv.Key;
                        hullFound = true;

                        break;
                    }                
                }

                if(hullFound)
                {
                    break;
                }
            }
        }

        // If we still didn't find it, we're going to have to crash
        if(hullModKey < 0)
        {
            throw new MissingReferenceException("Trying to load player model without a hull!");
        }        

        // Now the rest
        foreach(KeyValuePair<string, Dictionary<int, SavedModule>> kv in modules)
        {
            foreach( KeyValuePair<int, SavedModule> v in kv.Value)
            {
                // The hull is matched by both name and key, so only that one entry is skipped.
                // With the hull at "HullA" key 2, "HullA" key 3 and "Engine" key 2 are still
                // added.
                if(v.Key != hullModKey || string.Compare(kv.Key, hullModName) != 0)
                {
                    AddModule(v.Value, kv.Key);
                }
            }
        }


        // do the same for perks        
        List<string> perks = new List<string>();
        foreach(string p in perkIDs)
        {
            perks.Add(p);
        }

        // These hooks run after every module dispatch and before any perk dispatch.
        chassis.PostPopulateModules();
        chassis.PrePopulatePerks();

        foreach(string p in perks)
        {
            addPerk.Dispatch(p, chassis);
        }
    }

    private void AddModule(SavedModule mod, string name)
    {
        // Each saved module gets a fresh object holding ModuleFactors cloned from the save.
        // AddModuleCmd later swaps it in for the spawned module's own factors.
        GameObject fac = new GameObject();
        ModuleFactors factors = fac.AddComponent<ModuleFactors>();
        factors.Clone(mod);

        ModuleData info;
        info.mT = mod.type;
        info.factors = factors.gameObject;
        info.name = name;
        // A slot above -1 means the module was equipped, so it is equipped again in that slot.
        info.equip = mod.slot > -1;
        info.slot = mod.slot;
        
        addModule.Dispatch(chassis, info);
    }
}
