/*
 * Unlock tile for mobs that chooses its info text key from the tier: tier 2 uses "elite", tier 3
 * uses "shield", and any other tier throws after the base label has already been set.
 */
using System;
using UnityEngine;

public class UnlockMobTile : UnlockTile
{
    [SerializeField] private LangText _info;

    protected override UnlockCat unlockCat { get { return UnlockCat.MOB; } }

    protected override void OnSetUnlockable(IUnlockable iul)
    {
        base.OnSetUnlockable(iul);
        string elite = string.Empty;
        if(iul.tier == 2) {
            elite = "elite";
        } else if(iul.tier == 3) {
            elite = "shield";
        } else {
            throw new Exception("Mob unlocks MUST be tier 2 (elite) or tier 3 (shield)!");
        }
        _info.Set(kObj, elite, new string[] {
            LangText.ToCompKey(UnlockableName(iul), LangObjs.KEY_NAME)
        });
    }
}
