/*
 * Unlock tile for the data category. Its info text embeds the unlocked item's name key in the
 * unlock info string.
 */
using UnityEngine;

public class UnlockDataTile : UnlockTile 
{
    [SerializeField] private LangText _info;

    protected override UnlockCat unlockCat { get { return UnlockCat.DATA; } }

    protected override void OnSetUnlockable(IUnlockable iul)
    {
        base.OnSetUnlockable(iul);
        _info.Set(kObj, LangObjs.KEY_UNLOCKINFO, new string[] {
            LangText.ToCompKey(UnlockableName(iul), LangObjs.KEY_NAME) 
        });
    }
}
