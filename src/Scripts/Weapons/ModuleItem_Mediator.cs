/*
 * Base mediator for consumable items. It offers onUpdate and onExpire signals for items whose
 * effect runs over time, marks itself as non-healing, and plays the view's use sound on Use.
 * Subclasses such as the health item override Use and isHealth. factorInfos returns the inherited
 * list without filling it, so plain items report no stats.
 */
using UnityEngine;
using strange.extensions.signal.impl;
using strange.extensions.injector.api;
using InControl;
using RSG;

public class ModuleItem_Mediator : Module_Mediator<IModuleItem_Model, ModuleItem_View>, ICraftable, IActor_Mediator, IModule_Mediator, IModuleItem_Mediator
{
    private Signal<IModuleItem_Mediator, FloatEvent> _onUpdate = new Signal<IModuleItem_Mediator, FloatEvent>();
    public Signal<IModuleItem_Mediator, FloatEvent> onUpdate { get { return _onUpdate; } }

    private Signal<IModuleItem_Mediator> _onExpire = new Signal<IModuleItem_Mediator>();
    public Signal<IModuleItem_Mediator> onExpire { get { return _onExpire; } }

    protected override string kIconKey { get { return " "; } }

    public override ModuleType moduleType { get { return ModuleType.ITEM; } }

    public virtual bool isHealth
    {
        get
        {
            return false;
        }
    }

    public override System.Collections.Generic.List<FactorInfo> factorInfos
    {
        get { return _factorInfos; }
    }

    public virtual void Use(IChassis_Mediator chassis)
    {
        view.PlayUseSound();
    }

}
