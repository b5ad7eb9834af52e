/*
 * Unlock tile for modules. Its info line is the short info text, with the module's name key passed
 * in as a field.
 */
using UnityEngine;

public class UnlockModuleTile : UnlockTile
{
    [SerializeField] private LangText _info;

    protected override UnlockCat unlockCat { get { return UnlockCat.MODULE; } }

    protected override void OnSetUnlockable(IUnlockable iul)
    {
        base.OnSetUnlockable(iul);
        _info.Set(kObj, LangObjs.KEY_SHORTINFO,
        new string[] {
            LangText.ToCompKey(UnlockableName(iul), LangObjs.KEY_NAME)
        });
    }
}
