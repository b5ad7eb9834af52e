/*
 * Combines unlockables management and actor management for one ModuleType.
 */
using strange.extensions.injector.api;

public interface IModuleManager : IUnlockablesMgr, IActorManager
{
	ModuleType moduleType {get;}
}
