/*
 * Base for tiles that show one unlockable: assigning ul stores it and immediately refreshes the
 * tile through OnSetUnlockable, which subclasses extend after calling the base. The text keys are
 * grouped under kObj, which is built from the unlock category. The name comes from UnlockableName,
 * which subclasses may replace.
 */
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.mediation.impl;
using strange.extensions.injector.api;

public abstract class UnlockTile : View
{
    protected abstract UnlockCat unlockCat { get; }

    [SerializeField] private LangText _label;
    [SerializeField] private Text _tier;
    [SerializeField] private bool _fancyText = true;
    [Inject] public IInjectionBinder _injectionBinder { get; set; }

    private IUnlockable _ul;

    protected bool fancyText { get { return _fancyText; } }

    public string kObj { 
        get {
            return string.Format(LangObjs.UNLOCKS_FMT, unlockCat.ToString());
        } 
    }
    protected LangText label { get { return _label; } }
    public IUnlockable ul {
        get { return _ul; }
        set {
            _ul = value;
            OnSetUnlockable(value);
        }
    }

    protected virtual void OnSetUnlockable(IUnlockable iul)
    {
        // Fancy text wraps the name key inside the category's label string; otherwise the name
        // text is shown directly.
        if(_fancyText) {
            label.Set(kObj, "label", new string[] { LangText.ToCompKey(UnlockableName(iul), LangObjs.KEY_NAME) });
        } else {
            label.Set(UnlockableName(iul), LangObjs.KEY_NAME);
        }
        if(_tier) {
            _tier.text = iul.tier.ToString();
        }
    }

    protected virtual string UnlockableName(IUnlockable iul) { 
        return iul.name;
    }
}
