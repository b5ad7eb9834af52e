public interface IItemHealth_Mediator : ICraftable, IActor_Mediator, IModule_Mediator, IModuleItem_Mediator
{
	// add/repair hull to full
	float health {get;}
}
