/*
 * An item module with update and expiry signals, a health flag, and Use on a chassis.
 */
using strange.extensions.signal.api;
using strange.extensions.signal.impl;

public interface IModuleItem_Mediator : ICraftable, IActor_Mediator, IModule_Mediator
{
    Signal<IModuleItem_Mediator,FloatEvent> onUpdate {get;}
    Signal<IModuleItem_Mediator> onExpire {get;}
	bool isHealth {get;}
    void Use (IChassis_Mediator chassis);
}
