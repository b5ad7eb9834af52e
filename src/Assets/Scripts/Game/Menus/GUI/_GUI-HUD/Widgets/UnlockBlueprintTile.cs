/*
 * Fills an unlock tile for a blueprint, naming it by the blueprint's result and then filling the
 * optional parts and info labels after the base label. The unlockable must be an IBlueprint.
 */
using System.Linq;
using UnityEngine;

public class UnlockBlueprintTile : UnlockTile
{
    [SerializeField] private LangText _parts;
    [SerializeField] private LangText _info;
    [SerializeField] private Transform _viewMount;

    protected override UnlockCat unlockCat { get { return UnlockCat.BLUEPRINT; } }

    protected override string UnlockableName(IUnlockable iul)
    {
        return (iul as IBlueprint).resultName;
    }

    protected override void OnSetUnlockable(IUnlockable iul)
    {
        base.OnSetUnlockable(iul);
        IBlueprint bp = iul as IBlueprint;
        if(_parts) _parts.Set(kObj, "parts", bp.parts.ToArray());
        if(_info) _info.Set(UnlockableName(iul), LangObjs.KEY_SHORTINFO);
    }
}
