/*
 * Unlock tile for perks that shows the perk's own short info text alongside the base label.
 */
using UnityEngine;

public class UnlockPerkTile : UnlockTile 
{
    [SerializeField] private LangText _info;

    protected override UnlockCat unlockCat { get { return UnlockCat.PERK; } }

    protected override void OnSetUnlockable(IUnlockable iul)
    {
        base.OnSetUnlockable(iul);
        _info.Set(UnlockableName(iul), LangObjs.KEY_SHORTINFO);
    }
}
